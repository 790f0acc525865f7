/*
 * Converts a load-type instruction, together with the store unit sta that follows it, into a
 * single target unit. The three operands are the instruction's operand 0, sta's destination and
 * operand 1. If a remap fails, ToUnitAIn receives the best names known so far.
 */
using System.Linq;
using System.Text;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSENCORemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnitLD(KVSConvertProject project, KVSUnit unit, KVSUnit sta)
        {
            byte suffix = (byte)(unit.Row & 0x07);
            var suffixRemap = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            KVSConvertUnit unit1 = suffixRemap?.TargetUnit?.Clone() ?? target?.Clone(), firstUnit = unit1;

            StringBuilder builder = new StringBuilder();
            LadderUnitFormat format = LadderUnitModel.Formats[(int)unit1.InstType];
            // arg4 starts as a default output name: the suffix TempOut, then the class TempOut,
            // then "LW_T". It keeps this default only when sta is null.
            string arg1 = null, arg2 = null, arg3 = suffixRemap?.TempIn ?? TempIn ?? "LW_T", arg4 = suffixRemap?.TempOut ?? TempOut ?? "LW_T";
            if (!project.Remap(unit.Args[0], format.Formats[0], out arg3))
                return ToUnitAIn(unit, unit.Args[0].ToString(), sta?.Args[0]?.ToString() ?? arg4);
            if (sta != null)
            {
                if (!project.Remap(sta.Args[0], format.Formats[1], out arg4))
                    return ToUnitAIn(unit, arg3, sta.Args[0].ToString());
            }
            if (!project.Remap(unit.Args[1], format.Formats[2], out arg1))
                return ToUnitAIn(unit, arg3, arg4);
            unit1.Args.Add(arg3);
            unit1.Args.Add(arg4);
            // Operand order is operand 0 (format slot 0), sta destination (slot 1), then operand 1
            // (slot 2).
            unit1.Args.Add(arg1);
            return unit1;
        }
    }
}
