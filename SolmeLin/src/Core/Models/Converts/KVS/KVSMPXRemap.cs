/*
 * Converts an instruction that sits between an optional load lda and an optional store sta.
 * GetContext always reserves a temporary word for every unit, and ToUnitIn looks it up again
 * through project.RemapContexts. When sta is present, the target writes straight to sta's
 * destination. When sta is absent, the target writes into bit 0 of the temporary, and a MOV then
 * copies the temporary to the default output. Failed remaps or a missing context fall back to
 * ToUnitAIn.
 */
using System;
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSMPXRemap : KVSUnitRemap
    {
        /// <summary>
        /// The temporary is BoolLw and temporary but, unlike the formats in the other remaps, not
        /// marked local.
        /// </summary>
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.BoolLw,
            IsTemporary = true,
        };
        protected static readonly KVSConvertUnit MOV = new KVSConvertUnit() { InstType = LadderUnitModel.Types.MOV };

        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            var context = new KVSUnitRemapContext(unit);
            context.UsedValues.Add(new KVSUnitRemapUsedValue(context, Temporary));
            return context;
        }
        public override KVSConvertUnit ToUnitIn(KVSConvertProject project, KVSUnit unit, KVSUnit lda, KVSUnit sta)
        {
            byte suffix = (byte)(unit.Row & 0x07);
            var suffixRemap = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            KVSConvertUnit unit1 = suffixRemap?.TargetUnit?.Clone() ?? target?.Clone(), firstUnit = unit1;
            LadderUnitFormat format = LadderUnitModel.Formats[(int)unit1.InstType];
            KVSUnitRemapContext context = null;
            // arg4 and arg5 default to the TempIn and TempOut names (suffix, then class, then
            // "LW_T") and are replaced only when lda or sta is present.
            string arg1 = null, arg2 = null, arg3 = null, arg4 = suffixRemap?.TempIn ?? TempIn ?? "LW_T", arg5 = suffixRemap?.TempOut ?? TempOut ?? "LW_T";
            if (lda != null)
            {
                if (!project.Remap(lda.Args[0], format.Formats[0], out arg4))
                    return ToUnitAIn(unit, lda.Args[0].ToString(), sta?.Args[0]?.ToString() ?? arg5);
            }
            if (sta != null)
            {
                if (!project.Remap(sta.Args[0], format.Formats[1], out arg5))
                    return ToUnitAIn(unit, arg4, sta.Args[0].ToString());
            }

            // When the first operand does not map, the instruction falls back to ToUnitAIn.
            if (!project.Remap(unit.Args[0], format.Formats[2], out arg1))
            {
                return ToUnitAIn(unit, arg4, arg5);
            }
            // The context is normally present because GetContext always creates one. If it was not
            // registered for this unit, the instruction falls back.
            if (!project.RemapContexts.TryGetValue(unit, out context))
                return ToUnitAIn(unit, arg4, arg5);

            if (sta == null)
            {
                unit1.Args.Add(arg4);
                // ".0" is appended to address bit 0 of the temporary word, for example "T.0" for a
                // temporary named "T".
                unit1.Args.Add(context.UsedValues[0].Value + ".0");
                unit1.Args.Add(arg1);

                // The MOV follows the target with the whole temporary word as source and the
                // default output as the second operand.
                KVSConvertUnit unit2 = MOV.Clone();
                unit1.Next = unit2;
                unit2.RelateY = 1;
                unit2.Args.Add(context.UsedValues[0].Value);
                unit2.Args.Add(arg5);
            }
            else
            {
                unit1.Args.Add(arg4);
                unit1.Args.Add(arg5);
                unit1.Args.Add(arg1);
            }
            return unit1;
        }
    }
}
