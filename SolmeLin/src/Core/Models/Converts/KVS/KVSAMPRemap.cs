/*
 * Converts one source instruction into the selected target instruction followed by a MOV or WTOD.
 * The operands are remapped through the project, and any operand that fails to remap sends the
 * whole instruction to ToUnitA. An extra operand is derived by stepping operand 3 back one or two
 * words, and both units of the chain use it.
 */
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSAMPRemap : KVSUnitRemap
    {
        protected static readonly KVSConvertUnit MOV = new KVSConvertUnit() { InstType = LadderUnitModel.Types.MOV };
        protected static readonly KVSConvertUnit WTOD = new KVSConvertUnit() { InstType = LadderUnitModel.Types.WTOD };

        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            // The low three bits of the row give a suffix from 0 to 7. Here suffixes 0 and 1 take
            // the one-word step and MOV; every other suffix takes the two-word step and WTOD.
            byte suffix = (byte)(unit.Row & 0x07);
            var suffixRemap = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            // A suffix-specific target is preferred over the class-level target, and either one is
            // cloned so the shared template never receives operands.
            KVSConvertUnit unit1 = suffixRemap?.TargetUnit?.Clone() ?? target?.Clone(), firstUnit = unit1;
            LadderUnitFormat format = LadderUnitModel.Formats[(int)unit1.InstType];
            if (format == null)
                return ToUnitA(unit);

            string arg1 = null, arg2 = null, arg3 = null, arg4 = null, arg5 = null;
            if (!project.Remap(unit.Args[0], format.Formats[0], out arg1)) return ToUnitA(unit);
            if (!project.Remap(unit.Args[1], format.Formats[2], out arg2)) return ToUnitA(unit);
            if (!project.Remap(unit.Args[2], format.Formats[1], out arg4)) return ToUnitA(unit);
            if (!project.Remap(unit.Args[3], format.Formats[1], out arg3)) return ToUnitA(unit);

            KVSArg newArg3 = unit.Args[3].Clone();
            // For example, operand 3 at offset 20 with suffix 2 gives arg5 at offset 18.
            newArg3.Offset -= (uint)(suffix == 1 || suffix == 0 ? 1 : 2);
            if (!project.Remap(newArg3, format.Formats[1], out arg5))
                return ToUnitA(unit);
            unit1.Args.Add(arg1);
            unit1.Args.Add(arg5);
            unit1.Args.Add(arg2);

            unit1 = unit1.Next = (suffix == 1 || suffix == 0 ? MOV : WTOD).Clone();
            unit1.RelateY = -1;
            unit1.Args.Add(arg4);
            unit1.Args.Add(arg5);
            // The head of the chain is returned, so callers reach the MOV or WTOD unit through
            // Next.
            return firstUnit;
        }
    }
}
