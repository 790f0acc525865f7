/*
 * Converts a data read into a target instruction with three arguments: a remapped source, a bit
 * mask and a destination. The destination comes from the paired unit sta when one is given,
 * otherwise from a temporary name. When Args[1] is constant the mask is a literal from GetMask.
 * Otherwise GetContext reserves one local mask temporary, word or double word by suffix, and
 * ToUnitLD chains a shift and an inversion that build the mask at run time. Failed remaps fall
 * back to ToUnitAIn with the operand texts at hand.
 */
using System;
using System.Linq;

using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// 数据读取
    /// </summary>
    public class KVSPLDARemap : KVSUnitRemap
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
            // Suffix 2 or 3 gets a 32-bit mask temporary, matching the DSHL/DINV path in ToUnitLD;
            // every other suffix gets a 16-bit one.
            var masktype = (suffix == 2 || suffix == 3) ? MaskD : MaskW;

            var retn = new KVSUnitRemapContext(unit);
            retn.UsedValues.Add(new KVSUnitRemapUsedValue(retn, masktype));

            // A constant Args[1] yields null, since ToUnitLD then uses a literal mask and returns
            // before reading any context.
            if (unit.Args[1].IsConst) { return null; }
            return retn;
        }

        public override KVSConvertUnit ToUnitLD
            (KVSConvertProject project, KVSUnit unit, KVSUnit sta)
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
            // Defaults apply in the order suffix entry, class, then "LW_T"; statempout keeps this
            // default when sta is null.
            string offsetIn = suffixmap?.TempIn ?? TempIn ?? "LW_T";
            string statempout = suffixmap?.TempOut ?? TempOut ?? "LW_T";

            // The input is checked against the target's first format and the stored destination
            // against its last; on failure ToUnitAIn gets the raw operand text instead.
            if (!project.Remap(unit.Args[0], descformat.Formats.FirstOrDefault(), out offsetIn)) { return ToUnitAIn(unit, unit.Args[0].ToString(), sta?.Args[0]?.ToString() ?? statempout); }
            if (sta != null && !project.Remap(sta.Args[0], descformat.Formats.LastOrDefault(), out statempout)) { return ToUnitAIn(unit, offsetIn, sta.Args[0].ToString()); }

            if (unit.Args[1].IsConst)
            {
                destunit.Args.Add(offsetIn);
                destunit.Args.Add(GetMask((int)unit.Args[1].OffsetBase));
                destunit.Args.Add(statempout);
                return destunit;
            }
            // Reaching this point needs a context, which GetContext returns only for a
            // non-constant Args[1].
            if (!project.RemapContexts.TryGetValue(unit, out context)) { return ToUnitAIn(unit, offsetIn, statempout); }

            if (!project.Remap(unit.Args[1], descformat.Formats[1], out val)) { return ToUnitAIn(unit, offsetIn, statempout); }

            destunit.Args.Add(offsetIn);
            destunit.Args.Add(context.UsedValues[0].Value);
            destunit.Args.Add(statempout);

            // The mask is NOT(all ones shifted left by val), so its low val bits are set. Double
            // word with val 8: HFFFFFFFF << 8 = HFFFFFF00, inverted H000000FF. Word with val 4:
            // HFFFF << 4 = HFFF0, inverted H000F.
            if (suffix == 2 || suffix == 3)
            {
                var shld = SHLD.Clone();
                destunit.Next = shld;
                shld.Args.Add("HFFFFFFFF");//0
                shld.Args.Add(val);//1
                shld.Args.Add(context.UsedValues[0].Value);//2

                shld.Next = INVD.Clone();
                shld = shld.Next;
                // The inversion writes back into the same temporary, so it is both source and
                // destination.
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

                shlw.Next = INV.Clone();
                shlw = shlw.Next;
                shlw.Args.Add(context.UsedValues[0].Value);//0
                shlw.Args.Add(context.UsedValues[0].Value);//1
            }

            return destunit;
        }
    }

}
