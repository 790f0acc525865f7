/*
 * Converts a three-operand KVS unit into a main unit followed by an FMOV or FMOVD unit. When the
 * third operand is not a constant, it also adds a chain of MOV units, and for wider suffixes a
 * MUL, on the operand "V0". GetContext reserves one local temporary word only in that non-constant
 * case. ToUnit uses the presence of a context to choose between the two shapes. Any failed remap
 * returns the raw form from ToUnitA.
 */
using SolmeLin.Utility.Files.KVS;
using System;
using System.Linq;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSWSLRemap : KVSUnitRemap
    {
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat
        {
            ValueType = ValueModel.Types.Word,
            IsLocal = true,
            IsTemporary = true,
        };
        protected static readonly KVSConvertUnit MOV = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.MOV,
        };
        protected static readonly KVSConvertUnit MUL = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.MUL,
        };
        protected static readonly KVSConvertUnit FMOV = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.FMOV,
        };
        protected static readonly KVSConvertUnit FMOVD = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.FMOVD,
        };
        /// <summary>
        /// A constant third operand yields no context, so ToUnit then computes dist1 from a fixed
        /// offset instead of using "V0".
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            if (unit.Args[2].IsConst)
            {
                return  null;
            }
            KVSUnitRemapContext result = new KVSUnitRemapContext(unit);
            result.UsedValues.Add(new KVSUnitRemapUsedValue(result, Temporary));
            return result;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            var suffix = (byte)(unit.Row & 0x7);
            KVSConvertUnit result = (Suffixs.FirstOrDefault(_sr => _sr.Code == suffix)?.TargetUnit?.Clone()) ?? target?.Clone();
            LadderUnitFormat format = LadderUnitModel.Formats[(int)result.InstType];
            KVSUnitRemapContext context = null;
            string src1 = null;
            string dist1 = null;
            string dist2 = null;
            string src2 = null;
            // Args[0] uses the first format entry as src1, while Args[1] and Args[2] both use the
            // third, as dist2 and src2.
            if (!project.Remap(unit.Args[0], format.Formats[0], out src1))
            {
                return this.ToUnitA(unit);
            }
            if (!project.Remap(unit.Args[1], format.Formats[2], out dist2))
            {
                return this.ToUnitA(unit);
            }
            if (!project.Remap(unit.Args[2], format.Formats[2], out src2))
            {
                return this.ToUnitA(unit);
            }
            // A missing context is not an error here; it selects the constant-operand path below.
            if (!project.RemapContexts.TryGetValue(unit, out context))
            {
                context = null;
            }
            if (context != null)
            {
                // dist1 is the remapped text of Args[0] with "V0" appended, so if src1 is X, dist1
                // is XV0.
                dist1 = src1 + "V0";
            }
            else
            {
                // Without a context, dist1 is Args[0] moved by the third operand's OffsetBase,
                // counted once for suffixes 0 and 1 and twice otherwise. For example, OffsetBase 5
                // adds 5 for suffix 1 and 10 for suffix 2.
                KVSArg src = unit.Args[0].Clone();
                src.Offset += (uint)((int)unit.Args[2].OffsetBase * (suffix == 1 || suffix == 0 ? 1 : 2));
                if (!project.Remap(src, format.Formats[1], out dist1))
                {
                    return this.ToUnitA(unit);
                }
            }
            result.Args.Add(src1);
            result.Args.Add(dist1);
            result.Args.Add(dist2);
            {
                // FMOV serves suffixes 0 and 1 and FMOVD the rest; it is linked first, with
                // RelateY 1, and takes "K0", src1 and src2.
                var fmov = (suffix == 1 || suffix == 0 ? FMOV : FMOVD);
                fmov = fmov.Clone();
                result.Next = fmov;
                fmov.RelateY = 1;
                fmov.Args.Add("K0");
                fmov.Args.Add(src1);
                fmov.Args.Add(src2);
                if (context != null)
                {
                    // Suffixes 0 and 1 add two MOVs at RelateY -2 and -1. Other suffixes add a
                    // third unit, a MUL on "V0" with "K2", which shifts the MOVs to -3 and -2.
                    if (suffix == 1 || suffix == 0)
                    {
                        fmov.Next = MOV.Clone();
                        fmov = fmov.Next;
                        fmov.RelateY = -2;
                        fmov.Args.Add("V0");
                        fmov.Args.Add(context.UsedValues[0].Value);

                        fmov.Next = MOV.Clone();
                        fmov = fmov.Next;
                        fmov.RelateY = -1;
                        fmov.Args.Add(src2);
                        fmov.Args.Add("V0");
                    }
                    else
                    {
                        fmov.Next = MOV.Clone();
                        fmov = fmov.Next;
                        fmov.RelateY = -3;
                        fmov.Args.Add("V0");
                        fmov.Args.Add(context.UsedValues[0].Value);

                        fmov.Next = MOV.Clone();
                        fmov = fmov.Next;
                        fmov.RelateY = -2;
                        fmov.Args.Add(src2);
                        fmov.Args.Add("V0");

                        fmov.Next = MUL.Clone();
                        fmov = fmov.Next;
                        fmov.RelateY = -1;
                        fmov.Args.Add("V0");
                        fmov.Args.Add("K2");
                        fmov.Args.Add("V0");
                    }
                    // The closing MOV at RelateY 2 takes the reserved value and "V0", which are
                    // the first MOV's operands in swapped order.
                    fmov.Next = MOV.Clone();
                    fmov = fmov.Next;
                    fmov.RelateY = 2;
                    fmov.Args.Add(context.UsedValues[0].Value);
                    fmov.Args.Add("V0");
                    
                }
            }
            return result;
        }
    }
}
