/*
 * Converts a five-operand KVS unit into a call of the unit function attached to its remap context,
 * followed by three MOV units. GetContext reserves three temporary word values and requests a unit
 * function whose level depends on the suffix. ToUnit reads the context and that function back, and
 * uses the function's argument formats to remap every operand. A missing format, context or
 * function, or any failed remap, returns the raw form from ToUnitA.
 */
using System;
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSPMOVRemap : KVSUnitRemap
    {
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat
        {
            ValueType = ValueModel.Types.Word,
            IsTemporary = true,
            IsSequence = true,
            Description = "单字暂存数据",
        };
        protected static readonly KVSConvertUnit MOV = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.MOV,
        };
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            var suffix = (byte)(unit.Row & 0x7);
            KVSUnitRemapContext result = new KVSUnitRemapContext(unit);
            result.UsedValues.Add(new KVSUnitRemapUsedValue(result, Temporary));
            result.UsedValues.Add(new KVSUnitRemapUsedValue(result, Temporary));
            result.UsedValues.Add(new KVSUnitRemapUsedValue(result, Temporary));
            result.IsNeedUnitFunc = true;
            // Suffixes 2 and 3 request function level 1, and all others level 0; for Row 0x0B the
            // suffix is 3, so the level is 1.
            result.UnitFuncLevel = (ushort)((suffix == 2 || suffix == 3) ? 1 : 0);
            result.UnitFuncFlag = 0;
            return result;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            var suffix = (byte)(unit.Row & 0x7);
            KVSConvertUnit result = (Suffixs.FirstOrDefault(_sr => _sr.Code == suffix)?.TargetUnit?.Clone()) ?? target?.Clone();
            LadderUnitFormat format = LadderUnitModel.Formats[(int)result.InstType];
            KVSUnitRemapContext context = null;
            string src1;
            string src2;
            string dist1;
            string dist2;
            string dist3;
            if (format == null)
            {
                return this.ToUnitA(unit);
            }
            if (!project.RemapContexts.TryGetValue(unit, out context))
            {
                return this.ToUnitA(unit);
            }
            var func = context.UnitFunc;
            if (func == null)
            {
                return this.ToUnitA(unit);
            }
            // Args[0] and Args[2] are remapped with the function's first and second argument
            // formats, as src1 and src2. Args[1], Args[3] and Args[4] all use the third argument's
            // format, so the function needs at least three arguments.
            if (!project.Remap(unit.Args[0], func.Args[0].Format, out src1))
            {
                return this.ToUnitA(unit);
            }
            if (!project.Remap(unit.Args[2], func.Args[1].Format, out src2))
            {
                return this.ToUnitA(unit);
            }
            if (!project.Remap(unit.Args[1], func.Args[2].Format, out dist1))
            {
                return this.ToUnitA(unit);
            }
            if (!project.Remap(unit.Args[3], func.Args[2].Format, out dist2))
            {
                return this.ToUnitA(unit);
            }
            if (!project.Remap(unit.Args[4], func.Args[2].Format, out dist3))
            {
                return this.ToUnitA(unit);
            }
            // The main unit takes the function name, both sources and the first reserved value.
            result.Args.Add(func.Name);
            result.Args.Add(src1);
            result.Args.Add(src2);
            result.Args.Add(context.UsedValues[0].Value);
            {
                // The MOV chain pairs dist1, dist2 and dist3 with reserved values 0, 1 and 2, and
                // sets RelateY to -3, -2 and -1 in link order.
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
                mov.Args.Add(dist3);
                mov.Args.Add(context.UsedValues[2].Value);
            }
            return result;
        }
    }
}
