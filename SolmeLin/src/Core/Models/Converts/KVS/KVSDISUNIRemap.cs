/*
 * Runs the base ToUnit and then adjusts the third operand according to the suffix. If the unit has
 * fewer than three operands, a constant is appended, and codes 0xE221 and 0xE222 get twice the
 * usual constant. For suffixes other than 0 and 1, a constant third operand is doubled. A
 * non-constant one is replaced by a temporary, which a following MUL fills from the original value
 * times K2. The four empty subclasses reuse all of this unchanged.
 */
using System;
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSDISUNIRemap : KVSUnitRemap
    {
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.BoolLw,
        };

        protected static readonly KVSConvertUnit MUL = new KVSConvertUnit() { InstType = LadderUnitModel.Types.MUL };

        /// <summary>
        /// A temporary is requested only when there is a non-constant third operand. Suffix is not
        /// checked here, so a context may exist that ToUnit never reads.
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            if (unit.Args.Count() < 3)
                return null;
            if (unit.Args[2].IsConst)
                return null;

            var _context = new KVSUnitRemapContext(unit);
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, Temporary));
            return _context;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte suffix = (byte)(unit.Row & 0x07);
            KVSConvertUnit unit0 = base.ToUnit(project, unit);
            if (unit0.Args.Count() < 3)
            {
                // For example, suffix 0 with code 0xE221 appends K4, while suffix 2 with any other
                // code also appends K4.
                if (suffix == 1 || suffix == 0)
                {
                    unit0.Args.Add(unit.Code == 0xE221 || unit.Code == 0xE222 ? "K4" : "K2");
                }
                else
                {
                    unit0.Args.Add(unit.Code == 0xE221 || unit.Code == 0xE222 ? "K8" : "K4");
                }
            }
            else if (suffix != 1 && suffix != 0)
            {
                if (unit.Args[2].IsConst)
                {
                    // For example, a constant third operand of 3 becomes K6.
                    unit0.Args[2] = $"K{unit.Args[2].OffsetBase * 2}";
                }
                else
                {
                    KVSUnitRemapContext context = null;
                    KVSConvertUnit unit1 = MUL.Clone();
                    // If no context was prepared for this unit, the whole instruction falls back
                    // to ToUnitA.
                    if (!project.RemapContexts.TryGetValue(unit, out context)) return ToUnitA(unit);
                    string value = unit0.Args[2];
                    unit0.Args[2] = context.UsedValues[0].Value;
                    // The MUL is chained after the main unit, with the original third operand, K2
                    // and the temporary as its operands.
                    unit0.Next = unit1;
                    unit1.RelateY = -1;
                    unit1.Args.Add(value);
                    unit1.Args.Add("K2");
                    unit1.Args.Add(context.UsedValues[0].Value);
                }
            }
            return unit0;
        }
    }
    public class KVSDISNRemap : KVSDISUNIRemap { }
    public class KVSUNINRemap : KVSDISUNIRemap { }
    public class KVSDISBRemap : KVSDISUNIRemap { }
    public class KVSUNIBRemap : KVSDISUNIRemap { }
}
