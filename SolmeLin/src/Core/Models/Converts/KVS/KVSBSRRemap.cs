/*
 * Turns one KVS unit into a chain of ladder units linked through Next and placed by RelateY,
 * starting with a main instruction from the suffix target or the class default. GetContext asks
 * for two temporaries only when the second or third operand is not constant. ToUnit looks that
 * context up in the project. With a context, it builds a run-time sequence that borrows V0 as an
 * index. Without one, it folds the offset in at conversion time.
 */
using System;
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSBSRRemap : KVSUnitRemap
    {
        /// <summary>
        /// GetContext adds two used values of this format, and ToUnit reads them by index 0 and 1.
        /// </summary>
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.BoolLw,
            IsLocal = true,
            IsTemporary = true,
        };

        /// <summary>
        /// These shared prototypes are always cloned before use, so no chain ever links or fills
        /// the static instances.
        /// </summary>
        protected static readonly KVSConvertUnit ADD = new KVSConvertUnit() { InstType = LadderUnitModel.Types.ADD };
        protected static readonly KVSConvertUnit RST = new KVSConvertUnit() { InstType = LadderUnitModel.Types.RST };
        protected static readonly KVSConvertUnit MOV = new KVSConvertUnit() { InstType = LadderUnitModel.Types.MOV };

        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            // If either operand is variable, the offset cannot be folded at conversion time.
            if (!unit.Args[1].IsConst || !unit.Args[2].IsConst)
            {
                var context = new KVSUnitRemapContext(unit);
                context.UsedValues.Add(new KVSUnitRemapUsedValue(context, Temporary));
                // The second temporary preserves V0 while the reset below is indexed through it.
                context.UsedValues.Add(new KVSUnitRemapUsedValue(context, Temporary));
                return context;
            }
            // Returning null leaves ToUnit without a context, so arg3Copy stays null and the
            // constant path is taken.
            return null;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            // The low three bits of Row pick a suffix remap; when none matches, the class target
            // is used.
            byte suffix = (byte)(unit.Row & 0x07);
            var suffixRemap = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            KVSConvertUnit unit1 = suffixRemap?.TargetUnit?.Clone() ?? target?.Clone(), firstUnit = unit1, currentUnit = unit1;
            LadderUnitFormat format = LadderUnitModel.Formats[(int)unit1.InstType];
            KVSUnitRemapContext context = null;
            string arg1 = null, arg2 = null, arg3 = null, arg3Code = null, arg3Copy = null;
            if (project.RemapContexts.TryGetValue(unit, out context))
            {
                // On the variable path, the first temporary receives arg2 + arg3 from the ADD
                // below.
                arg3Copy = context.UsedValues[0].Value;
            }
            // Format slot 1 is skipped, and operands map to slots 0, 2 and 3. Any failure sends
            // the whole unit to ToUnitA.
            if (!project.Remap(unit.Args[0], format.Formats[0], out arg1)) return ToUnitA(unit);
            if (!project.Remap(unit.Args[1], format.Formats[2], out arg2)) return ToUnitA(unit);
            if (!project.Remap(unit.Args[2], format.Formats[3], out arg3)) return ToUnitA(unit);

            if (arg3Copy == null)
            {
                // On the constant path, arg3Copy is the second operand moved forward by the third
                // operand's constant. For example, offset 5 with K3 gives offset 8.
                KVSArg newArg2 = unit.Args[1].Clone();
                newArg2.Offset += unit.Args[2].OffsetBase;
                if (!project.Remap(newArg2, format.Formats[2], out arg3Copy))
                    return ToUnitA(unit);
            }

            // The main unit takes arg1 twice, then the computed copy operand, then arg3.
            unit1.Args.Add(arg1);
            unit1.Args.Add(arg1);
            unit1.Args.Add(arg3Copy);
            unit1.Args.Add(arg3);
            if (context != null)
            {
                // This ADD is placed one row above the main unit, so the sum exists before the
                // main unit reads it.
                currentUnit.Next = ADD.Clone();
                currentUnit = currentUnit.Next;
                currentUnit.RelateY = -1;
                currentUnit.Args.Add(arg2);
                currentUnit.Args.Add(arg3);
                currentUnit.Args.Add(arg3Copy);
                currentUnit.Next = MOV.Clone();
                currentUnit = currentUnit.Next;
                currentUnit.RelateY = 1;
                // V0 is saved before it is loaded with arg2, and it is restored by the final MOV.
                currentUnit.Args.Add("V0");
                currentUnit.Args.Add(context.UsedValues[1].Value);
                currentUnit.Next = MOV.Clone();
                currentUnit = currentUnit.Next;
                currentUnit.RelateY = 2;
                currentUnit.Args.Add(arg2);
                currentUnit.Args.Add("V0");
                currentUnit.Next = RST.Clone();
                currentUnit = currentUnit.Next;
                currentUnit.RelateY = 3;
                // The reset starts at arg1 indexed by V0, an address that is only known at run
                // time.
                currentUnit.Args.Add(arg1 + "V0");
                currentUnit.Args.Add(arg3);
                currentUnit.Next = MOV.Clone();
                currentUnit = currentUnit.Next;
                currentUnit.RelateY = 4;
                currentUnit.Args.Add(context.UsedValues[1].Value);
                currentUnit.Args.Add("V0");
            }
            else
            {
                // On the constant path, one RST below the main unit is enough, because nothing
                // needs V0.
                currentUnit.Next = RST.Clone();
                currentUnit = currentUnit.Next;
                currentUnit.RelateY = 1;
                currentUnit.Args.Add(arg1);
                currentUnit.Args.Add(arg3);
            }
            return firstUnit;
        }
    }
}
