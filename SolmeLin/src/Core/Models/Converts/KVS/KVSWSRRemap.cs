/*
 * Converts a source instruction into the target instruction followed by an FMOV or FMOVD chain.
 * GetContext asks for a local temporary unless operands 1 and 2 are both constants. In ToUnit, the
 * presence of that context picks between two paths. With a context, the chain works through the
 * V0-indexed form of operand 0 plus ADD and MOV steps on V0 that use the temporary. Without one,
 * the copy source and fill target are computed from constant offsets. Suffixes 0 and 1 use
 * one-word steps and FMOV, and other suffixes use two-word steps and FMOVD.
 */
using System;
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSWSRRemap : KVSUnitRemap
    {
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.BoolLw,
            IsLocal = true,
            IsTemporary = true,
        };

        protected static readonly KVSConvertUnit MOV = new KVSConvertUnit() { InstType = LadderUnitModel.Types.MOV };
        protected static readonly KVSConvertUnit ADD = new KVSConvertUnit() { InstType = LadderUnitModel.Types.ADD };
        protected static readonly KVSConvertUnit FMOV = new KVSConvertUnit() { InstType = LadderUnitModel.Types.FMOV };
        protected static readonly KVSConvertUnit FMOVD = new KVSConvertUnit() { InstType = LadderUnitModel.Types.FMOVD };

        /// <summary>
        /// A temporary is needed as soon as either operand 1 or operand 2 is not a constant.
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            if (unit.Args[1].IsConst && unit.Args[2].IsConst)
                return null;

            var _context = new KVSUnitRemapContext(unit);
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, Temporary));
            return _context;
        }

        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte suffix = (byte)(unit.Row & 0x07);
            var suffixRemap = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            KVSConvertUnit unit1 = suffixRemap?.TargetUnit?.Clone() ?? target?.Clone(), firstUnit = unit1;
            LadderUnitFormat format = LadderUnitModel.Formats[(int)unit1.InstType];
            KVSUnitRemapContext context = null;
            string arg1 = null, arg1Copy = null, arg2 = null, arg3 = null;
            // Operands 1 and 2 both remap through format slot 2, and operand 0 remaps through slot
            // 0.
            if (!project.Remap(unit.Args[0], format.Formats[0], out arg1)) return ToUnitA(unit);
            if (!project.Remap(unit.Args[1], format.Formats[2], out arg2)) return ToUnitA(unit);
            if (!project.Remap(unit.Args[2], format.Formats[2], out arg3)) return ToUnitA(unit);

            // The result of TryGetValue is ignored, and whether context is null alone selects the
            // indexed path or the static path.
            project.RemapContexts.TryGetValue(unit, out context);
            if (context != null)
            {
                // On the indexed path the copy source is arg1 with "V0" appended, so the offset is
                // resolved at run time instead of during conversion.
                arg1Copy = arg1 + "V0";
            }
            else
            {
                KVSArg newArg1 = unit.Args[0].Clone();
                // On the constant path the copy source is moved back by the shift amount, two words
                // per element for double forms. For example, a single-word operand offset of 10
                // with a shift of 3 reads from offset 7.
                newArg1.Offset -= (uint)(unit.Args[2].OffsetBase * (suffix == 1 || suffix == 0 ? 1 : 2));
                if (!project.Remap(newArg1, format.Formats[1], out arg1Copy))
                    return ToUnitA(unit);
            }
            unit1.Args.Add(arg1);
            unit1.Args.Add(arg1Copy);
            unit1.Args.Add(arg2);

            // The static template is cloned before use so its operand list stays empty for later
            // conversions.
            KVSConvertUnit unit2 = suffix == 1 || suffix == 0 ? FMOV : FMOVD;
            unit2 = unit2.Clone();
            unit1.Next = unit2;
            if (context != null)
            {
                // Indexed chain: FMOV or FMOVD with K0, the V0-indexed operand and arg3. Then an
                // ADD with V0, arg2 and V0. Then three MOVs with the operand pairs (V0,
                // temporary), (arg3, V0) and (temporary, V0). Each step gets its own RelateY.
                unit2.RelateY = 2;
                unit2.Args.Add("K0");
                unit2.Args.Add(arg1 + "V0");
                unit2.Args.Add(arg3);

                unit2 = unit2.Next = ADD.Clone();
                unit2.RelateY = 1;
                unit2.Args.Add("V0");
                unit2.Args.Add(arg2);
                unit2.Args.Add("V0");
                unit2 = unit2.Next = MOV.Clone();
                unit2.RelateY = -2;
                unit2.Args.Add("V0");
                unit2.Args.Add(context.UsedValues[0].Value);
                unit2 = unit2.Next = MOV.Clone();
                unit2.RelateY = -1;
                unit2.Args.Add(arg3);
                unit2.Args.Add("V0");
                unit2 = unit2.Next = MOV.Clone();
                unit2.RelateY = 3;
                unit2.Args.Add(context.UsedValues[0].Value);
                unit2.Args.Add("V0");
            }
            else
            {
                KVSArg shiftArg = unit.Args[0].Clone();
                // Static fill target: operand 0 moved by (operand 1 constant minus operand 2
                // constant) times the word width. For example, offset 10 with constants 8 and 3
                // and suffix 0 gives offset 15, and with suffix 2 gives 20.
                shiftArg.Offset += (uint)((int)(unit.Args[1].OffsetBase - unit.Args[2].OffsetBase) * (suffix == 1 || suffix == 0 ? 1 : 2));
                // arg1 is reused here to hold the shifted fill address. The target unit has
                // already received the original arg1, so that unit is not changed.
                if (!project.Remap(shiftArg, format.Formats[1], out arg1))
                    return ToUnitA(unit);
                unit2.RelateY = 1;
                // The static path ends with a single FMOV or FMOVD whose operands are K0, the
                // shifted address and arg3.
                unit2.Args.Add("K0");
                unit2.Args.Add(arg1);
                unit2.Args.Add(arg3);
            }
            return unit1;
        }
    }
}
