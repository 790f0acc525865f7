/*
 * Turns a KVS unit with five word operands into a converted unit that calls a unit function,
 * followed by a chain of three MOV units. GetContext reserves three temporary word values and asks
 * for a unit function. ToUnit needs that context stored in project.RemapContexts for the unit, and
 * the function stored in project.UnitFuncs. Whenever a lookup or an operand remap fails, ToUnit
 * returns the raw form from ToUnitA instead.
 */
using System;
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSBVLMOVRemap : KVSUnitRemap
    {
        /// <summary>
        /// Used for all three reserved values, so each of them is a temporary word in a sequence.
        /// </summary>
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat
        {
            ValueType = ValueModel.Types.Word,
            IsTemporary = true,
            IsSequence = true,
        };
        /// <summary>
        /// Passed to every operand remap in ToUnit, so all five operands are remapped as words.
        /// </summary>
        protected static readonly ValueFormat WORD = new ValueFormat("W", ValueModel.Types.Word, true, true, 0, new ValueRegex[0], null, null, null, null);
        protected static readonly KVSConvertUnit MOV = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.MOV,
        };
        /// <summary>
        /// ToUnit reads UsedValues[0], [1] and [2] by index, so these three entries must keep this
        /// order and count.
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext result = new KVSUnitRemapContext(unit);
            result.UsedValues.Add(new KVSUnitRemapUsedValue(result, Temporary));
            result.UsedValues.Add(new KVSUnitRemapUsedValue(result, Temporary));
            result.UsedValues.Add(new KVSUnitRemapUsedValue(result, Temporary));
            result.IsNeedUnitFunc = true;
            result.UnitFuncFlag = 0;
            return result;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            // The low three bits of Row give the suffix, 0 to 7; for Row 0x1A this is 2. A
            // matching Suffixs entry supplies the target unit, otherwise the default target is
            // cloned.
            var suffix = (byte)(unit.Row & 0x7);
            KVSConvertUnit result = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix)?.TargetUnit?.Clone() ?? target?.Clone();
            LadderUnitFormat format = LadderUnitModel.Formats[(int)result.InstType];
            KVSConvertUnitFunc func = null;
            KVSUnitRemapContext context = null;
            string src1 = null;
            string src2 = null;
            string src3 = null;
            string dist1 = null;
            string dist2 = null;
            if (!project.RemapContexts.TryGetValue(unit, out context))
            {
                return this.ToUnitA(unit);
            }
            // Unit functions are keyed by the unit code in the upper 32 bits with the lower 32
            // bits zero; code 5 looks up 0x500000000.
            if (!project.UnitFuncs.TryGetValue(((ulong)unit.Code) << 32, out func))
            {
                return this.ToUnitA(unit);
            }
            // Operands are read from Args[0] to Args[4] in the order src1, dist1, src2, dist2,
            // src3, so the unit needs at least five arguments.
            if (!project.Remap(unit.Args[0], WORD, out src1))
            {
                return this.ToUnitA(unit);
            }
            if (!project.Remap(unit.Args[1], WORD, out dist1))
            {
                return this.ToUnitA(unit);
            }
            if (!project.Remap(unit.Args[2], WORD, out src2))
            {
                return this.ToUnitA(unit);
            }
            if (!project.Remap(unit.Args[3], WORD, out dist2))
            {
                return this.ToUnitA(unit);
            }
            if (!project.Remap(unit.Args[4], WORD, out src3))
            {
                return this.ToUnitA(unit);
            }
            // The main unit takes the function name, the two sources and the first reserved value.
            result.Args.Add(func.Name);
            result.Args.Add(src1);
            result.Args.Add(src2);
            result.Args.Add(context.UsedValues[0].Value);
            {
                // Three MOV units are linked through Next with RelateY -3, -2 and -1. Each pairs
                // one operand (dist1, dist2, then src3) with the reserved value at the same
                // position.
                var mov = MOV.Clone();
                result.Next = mov;
                mov.RelateY = -3;
                mov.Args.Add(dist1);
                mov.Args.Add(context.UsedValues[0].Value);
                mov.Next = MOV.Clone();
                mov = mov.Next;
                mov.RelateY = -2;
                mov.Args.Add(dist2);
                mov.Args.Add(context.UsedValues[1].Value);
                mov.Next = MOV.Clone();
                mov = mov.Next;
                mov.RelateY = -1;
                mov.Args.Add(src3);
                mov.Args.Add(context.UsedValues[2].Value);
            }
            return result;
        }
    }
}
