/*
 * Handles only suffixes 2 and 3 itself. Every other suffix goes straight to the base ToUnitIn. For
 * the handled suffixes, the target unit gets the load source, the constant K16 and the store
 * destination, each taken from lda and sta when present or from the TempIn and TempOut defaults.
 */
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSSWAPRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnitIn(KVSConvertProject project, KVSUnit unit, KVSUnit lda, KVSUnit sta)
        {
            byte suffix = (byte)(unit.Row & 0x07);
            if (suffix != 2 && suffix != 3)
                return base.ToUnitIn(project, unit, lda, sta);
            var suffixRemap = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            KVSConvertUnit unit1 = suffixRemap?.TargetUnit?.Clone() ?? target?.Clone(), firstUnit = unit1;
            LadderUnitFormat format = LadderUnitModel.Formats[(int)unit1.InstType];
            string arg1 = null, arg2 = null, arg3 = null, arg4 = suffixRemap?.TempIn ?? TempIn ?? "LW_T", arg5 = suffixRemap?.TempOut ?? TempOut ?? "LW_T";
            if (lda != null)
            {
                // The first and last format slots are used for source and destination, whatever
                // the number of slots the target instruction has.
                if (!project.Remap(lda.Args[0], format.Formats.FirstOrDefault(), out arg4))
                    return ToUnitAIn(unit, lda.Args[0].ToString(), sta?.Args[0]?.ToString() ?? arg5);
            }
            if (sta != null)
            {
                if (!project.Remap(sta.Args[0], format.Formats.LastOrDefault(), out arg5))
                    return ToUnitAIn(unit, arg4, sta.Args[0].ToString());
            }

            unit1.Args.Add(arg4);
            // K16 is always the fixed middle operand, and none of the instruction's own operands
            // are remapped on this path.
            unit1.Args.Add("K16");
            unit1.Args.Add(arg5);
            return unit1;
        }
    }
}
