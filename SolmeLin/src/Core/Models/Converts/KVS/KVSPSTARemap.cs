/*
 * Converts a data write, the counterpart of the read remap: the instruction gets an input, a bit
 * mask and a remapped destination. The input comes from the paired unit lda when one is given,
 * otherwise from a temporary name; the destination is the unit's own first operand. When Args[1]
 * is constant the mask is a literal from GetMask. Otherwise it is a local temporary reserved by
 * GetContext and filled by a shift and then an inversion chained after the instruction. Failed
 * remaps fall back to ToUnitAIn.
 */
using System;
using System.Linq;

using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// 数据写入
    /// </summary>
    public class KVSPSTARemap : KVSUnitRemap
    {

        protected static readonly KVSUnitRemapUsedValueFormat MaskW = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.UWORD,
            IsLocal = true,
            IsTemporary = true,
            Description = "单字掩码",
        };
        protected static readonly KVSUnitRemapUsedValueFormat MaskD = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.ULONG,
            IsLocal = true,
            IsTemporary = true,
            Description = "双字掩码",
        };
        protected static readonly KVSConvertUnit SHL = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.SHL,
            RelateY = -2,
        };
        protected static readonly KVSConvertUnit SHLD = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.DSHL,
            RelateY = -2,
        };
        protected static readonly KVSConvertUnit INV = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.WINV,
            RelateY = -1,
        };
        protected static readonly KVSConvertUnit INVD = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.DINV,
            RelateY = -1,
        };

        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {

            var suffix = (byte)(unit.Row & 0x07);
            // A 32-bit mask temporary for suffix 2 or 3 and a 16-bit one otherwise; this must
            // match the DSHL/DINV versus SHL/WINV choice in ToUnitST.
            var masktype = (suffix == 2 || suffix == 3) ? MaskD : MaskW;

            var retn = new KVSUnitRemapContext(unit);
            retn.UsedValues.Add(new KVSUnitRemapUsedValue(retn, masktype));

            // No context for a constant Args[1]; ToUnitST returns before reading one.
            if (unit.Args[1].IsConst) { return null; }
            return retn;


        }
        public override KVSConvertUnit ToUnitST
            (KVSConvertProject project, KVSUnit unit, KVSUnit lda)
        {

            var suffix = (byte)(unit.Row & 0x07);
            var suffixmap = Suffixs.FirstOrDefault((sr) => sr.Code == suffix);
            var item = suffixmap?.TargetUnit?.Clone();

            if (item == null)
            {

                item = target?.Clone();
            }
            var destunit = item;

            var descformat = LadderUnitModel.Formats[(int)destunit.InstType];

            KVSUnitRemapContext context = null;
            string val = null;
            // ldatempin keeps this chain of defaults (suffix entry, class, then "LW_T") when lda
            // is null.
            string ldatempin = suffixmap?.TempIn ?? TempIn ?? "LW_T";
            string offsetOut = suffixmap?.TempOut ?? TempOut ?? "LW_T";

            // The unit's own operand is the destination, checked against the last format; lda's
            // operand is the input, checked against the first. On failure the raw text of the
            // failing operand is passed to ToUnitAIn.
            if (!project.Remap(unit.Args[0], descformat.Formats.LastOrDefault(), out offsetOut)) { return ToUnitAIn(unit, lda?.Args[0]?.ToString() ?? ldatempin, unit.Args[0].ToString()); }
            if (lda != null && !project.Remap(lda.Args[0], descformat.Formats.FirstOrDefault(), out ldatempin)) { return ToUnitAIn(unit, lda.Args[0].ToString(), offsetOut); }

            // With a constant Args[1] the mask is a literal from GetMask on its value, and no
            // shift steps are added.
            if (unit.Args[1].IsConst)
            {
                destunit.Args.Add(ldatempin);
                destunit.Args.Add(GetMask((int)unit.Args[1].OffsetBase));
                destunit.Args.Add(offsetOut);
                return destunit;
            }
            // A non-constant Args[1] needs the mask temporary from the context and Args[1]
            // remapped with the target's second format as the shift count.
            if (!project.RemapContexts.TryGetValue(unit, out context)) { return ToUnitAIn(unit,ldatempin,offsetOut); }

            if (!project.Remap(unit.Args[1], descformat.Formats[1], out val)) { return ToUnitAIn(unit, ldatempin, offsetOut); }

            destunit.Args.Add(ldatempin);
            destunit.Args.Add(context.UsedValues[0].Value);
            destunit.Args.Add(offsetOut);

            // The mask keeps the low val bits. Word form with val 12: HFFFF << 12 = HF000,
            // inverted H0FFF. Double-word form with val 16: HFFFF0000, inverted H0000FFFF.
            if (suffix == 2 || suffix == 3)
            {
                var shld = SHLD.Clone();
                destunit.Next = shld;
                shld.Args.Add("HFFFFFFFF");//0
                shld.Args.Add(val);//1
                shld.Args.Add(context.UsedValues[0].Value);//2

                shld.Next = INVD.Clone();
                shld = shld.Next;
                shld.Args.Add(context.UsedValues[0].Value);//0
                shld.Args.Add(context.UsedValues[0].Value);//1
            }
            else
            {

                var shlw = SHL.Clone();
                destunit.Next = shlw;
                shlw.Args.Add("HFFFF");//0
                shlw.Args.Add(val);//1
                shlw.Args.Add(context.UsedValues[0].Value);//2

                // The inversion is done in place on the mask temporary.
                shlw.Next = INV.Clone();
                shlw = shlw.Next;
                shlw.Args.Add(context.UsedValues[0].Value);//0
                shlw.Args.Add(context.UsedValues[0].Value);//1
            }

            return destunit;
        }


    }

}
