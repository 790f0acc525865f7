/*
 * Converts a source instruction into the target instruction, then an optional ADD, then an RST.
 * GetContext and ToUnit work together through project.RemapContexts. If operand 1 or 2 is not
 * constant, GetContext asks for a local temporary word, and ToUnit then uses that temporary as the
 * copy operand and fills it through the ADD. If both operands are constant, the copy operand comes
 * from shifting operand 1 by operand 2's constant instead. Any failed remap falls back to ToUnitA.
 */
using System;
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSBSLRemap : KVSUnitRemap
    {
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.BoolLw,
            IsLocal = true,
            IsTemporary = true,
        };

        protected static readonly KVSConvertUnit ADD = new KVSConvertUnit() { InstType = LadderUnitModel.Types.ADD };
        protected static readonly KVSConvertUnit RST = new KVSConvertUnit() { InstType = LadderUnitModel.Types.RST };

        /// <summary>
        /// Null means no temporary is needed, which is the case only when operands 1 and 2 are both
        /// constants.
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            if (!unit.Args[1].IsConst || !unit.Args[2].IsConst)
            {
                var context = new KVSUnitRemapContext(unit);
                context.UsedValues.Add(new KVSUnitRemapUsedValue(context, Temporary));
                return context;
            }
            return null;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte suffix = (byte)(unit.Row & 0x07);
            var suffixRemap = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            KVSConvertUnit unit1 = suffixRemap?.TargetUnit?.Clone() ?? target?.Clone(), firstUnit = unit1, currentUnit = unit1;
            LadderUnitFormat format = LadderUnitModel.Formats[(int)unit1.InstType];
            KVSUnitRemapContext context = null;
            string arg1 = null, arg2 = null, arg3 = null, arg3Code = null, arg3Copy = null;
            // A context is present only when GetContext made one for this exact unit, and only
            // then is the temporary used as arg3Copy.
            if (project.RemapContexts.TryGetValue(unit, out context))
            {
                arg3Copy = context.UsedValues[0].Value;
            }
            if (!project.Remap(unit.Args[0], format.Formats[0], out arg1)) return ToUnitA(unit);
            if (!project.Remap(unit.Args[1], format.Formats[2], out arg2)) return ToUnitA(unit);
            if (!project.Remap(unit.Args[2], format.Formats[3], out arg3)) return ToUnitA(unit);

            if (arg3Copy == null)
            {
                // Static path: the copy operand is operand 1 moved forward by operand 2's
                // constant. For example, offset 100 with a constant of 5 remaps offset 105.
                KVSArg newArg2 = unit.Args[1].Clone();
                newArg2.Offset += unit.Args[2].OffsetBase;
                if (!project.Remap(newArg2, format.Formats[2], out arg3Copy))
                    return ToUnitA(unit);
            }

            unit1.Args.Add(arg1);
            // arg1 is placed twice, as the first and second operands of the target instruction.
            unit1.Args.Add(arg1);
            unit1.Args.Add(arg3Copy);
            unit1.Args.Add(arg3);
            // The ADD is emitted only on the temporary path, with arg2, arg3 and the temporary as
            // operands.
            if (context != null)
            {
                currentUnit.Next = ADD.Clone();
                currentUnit = currentUnit.Next;
                currentUnit.RelateY = -1;
                currentUnit.Args.Add(arg2);
                currentUnit.Args.Add(arg3);
                currentUnit.Args.Add(context.UsedValues[0].Value);
            }
            // The RST is always emitted last, after the ADD when there is one, and takes arg1 and
            // arg3.
            currentUnit.Next = RST.Clone();
            currentUnit = currentUnit.Next;
            currentUnit.RelateY = 1;
            currentUnit.Args.Add(arg1);
            currentUnit.Args.Add(arg3);
            return unit1;
        }
    }
}
