/*
 * Converts KVS bit-output, timer, counter and counter-update units into ladder units. The
 * bit-output remaps apply a mask to the target address. A constant bit count becomes a fixed mask
 * operand, while a register count borrows a temporary reserved in GetContext and chains extra
 * units through Next to fill it: a shift, plus an inverse for KVSBOUBRemap. The timer, counter and
 * OUTC remaps force a code onto a clone of Args[0] before remapping it. KVSCRemap splits its
 * output between an inverted reset unit from ToUnit and a load-and-copy network from ToNextOut.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    using SolmeLin.Utility.Files.KVS;
    using System;
    using System.Linq;

    //BOUT多线圈输出
    public class KVSBOUTRemap : KVSUnitRemap
    {
        /// <summary>
        /// Local temporary that holds the computed mask when the bit count is not constant.
        /// </summary>
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.Temporary,
            IsLocal = true,
            IsTemporary = true,
        };
        /// <summary>
        /// Shift templates chained after the main unit; suffix 2 or 3 selects the D form, and each
        /// use takes a clone.
        /// </summary>
        protected static readonly KVSConvertUnit SHL = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.ShiftLeft,
        };
        protected static readonly KVSConvertUnit SHLD = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.ShiftLeftD,
        };
        /// <summary>
        /// A constant count needs no temporary, so no context is created, and ToUnit's constant
        /// branch never looks one up.
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            if (unit.Args[1].IsConst)
                return null;
            KVSUnitRemapContext _context = new KVSUnitRemapContext(unit);
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, Temporary));
            return _context;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte suffix = (byte)(unit.Row & 7);
            var res = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix)?.TargetUnit?.Clone();
            if (res == null)
            {
                res = target?.Clone();
            }
            var ccu = res;
            var LFormat = LadderUnitModel.Formats[(int)ccu.InstType];
            KVSUnitRemapContext _context = null;
            string _dst = null;
            string _mask = null;

            // The target is remapped against operand slot 2. It appears as both the first and the
            // third operand, with the mask in the middle.
            if (!project.Remap(unit.Args[0], LFormat.Formats[2], out _dst))
                return ToUnitA(unit);
            if (unit.Args[1].IsConst)
            {
                // For a constant count, the mask text comes from GetOneMask applied to OffsetBase,
                // and no further units are chained.
                _mask = GetOneMask((int)unit.Args[1].OffsetBase);
                ccu.Args.Add(_dst);
                ccu.Args.Add(_mask);
                ccu.Args.Add(_dst);
            }
            else
            {
                string _shiftCount = null;
                if (!project.RemapContexts.TryGetValue(unit, out _context))
                    return ToUnitA(unit);
                _mask = _context.UsedValues[0].Value;
                ccu.Args.Add(_dst);
                ccu.Args.Add(_mask);
                ccu.Args.Add(_dst);
                // A shift unit is hung on Next with RelateY -1. It takes K1, the remapped Args[1]
                // count and the temporary, the same temporary the main unit holds as its mask. A
                // failed count remap returns ToUnitA, and the partly built chain is discarded.
                KVSConvertUnit _next = ccu;
                _next.Next = (suffix == 3 || suffix == 2) ? SHLD?.Clone() : SHL?.Clone();
                _next = _next.Next;
                if (!project.Remap(unit.Args[1], _next.Format.Formats[1], out _shiftCount))
                    return ToUnitA(unit);
                _next.RelateY = -1;
                _next.Args.Add("K1");
                _next.Args.Add(_shiftCount);
                _next.Args.Add(_context.UsedValues[0].Value);
            }
            return ccu;
        }
    }
    //BOUT多线圈输出-置1
    public class KVSBSETRemap : KVSBOUTRemap { }

    //BOUB多线圈输出-反转
    public class KVSBOUBRemap : KVSUnitRemap
    {
        /// <summary>
        /// Local temporary for the mask when the bit count is not constant, as in KVSBOUTRemap.
        /// </summary>
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.Temporary,
            IsLocal = true,
            IsTemporary = true,
        };
        protected static readonly KVSConvertUnit SHL = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.ShiftLeft,
        };
        protected static readonly KVSConvertUnit SHLD = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.ShiftLeftD,
        };
        /// <summary>
        /// Inverse templates for the extra step of the non-constant case; suffix 2 or 3 selects
        /// INVD, matching the shift choice.
        /// </summary>
        protected static readonly KVSConvertUnit INV = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.Inverse,
        };
        protected static readonly KVSConvertUnit INVD = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.InverseD,
        };
        /// <summary>
        /// Same rule as KVSBOUTRemap: a constant count gets no context.
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            if (unit.Args[1].IsConst)
                return null;
            KVSUnitRemapContext _context = new KVSUnitRemapContext(unit);
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, Temporary));
            return _context;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte suffix = (byte)(unit.Row & 7);
            var res = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix)?.TargetUnit?.Clone();
            if (res == null)
            {
                res = target?.Clone();
            }
            var ccu = res;
            var LFormat = LadderUnitModel.Formats[(int)ccu.InstType];
            KVSUnitRemapContext _context = null;
            string _dst = null;
            string _mask = null;

            if (!project.Remap(unit.Args[0], LFormat.Formats[2], out _dst))
                return ToUnitA(unit);
            if (unit.Args[1].IsConst)
            {
                // A constant count uses GetInvMask in place of GetOneMask, and no inverse unit is
                // chained in this case.
                _mask = GetInvMask((int)unit.Args[1].OffsetBase);
                ccu.Args.Add(_dst);
                ccu.Args.Add(_mask);
                ccu.Args.Add(_dst);
            }
            else
            {
                string _shiftCount = null;
                if (!project.RemapContexts.TryGetValue(unit, out _context))
                    return ToUnitA(unit);
                _mask = _context.UsedValues[0].Value;
                ccu.Args.Add(_dst);
                ccu.Args.Add(_mask);
                ccu.Args.Add(_dst);
                // The chain runs main unit, then the shift at RelateY -2, then the inverse at
                // RelateY -1. The inverse takes the temporary as both of its operands, so it works
                // on the same mask value the shift wrote and the main unit reads.
                KVSConvertUnit _next = ccu;
                _next.Next = (suffix == 3 || suffix == 2) ? SHLD?.Clone() : SHL?.Clone();
                _next = _next.Next;
                if (!project.Remap(unit.Args[1], _next.Format.Formats[1], out _shiftCount))
                    return ToUnitA(unit);
                _next.RelateY = -2;
                _next.Args.Add("K1");
                _next.Args.Add(_shiftCount);
                _next.Args.Add(_context.UsedValues[0].Value);
                _next.Next = (suffix == 3 || suffix == 2) ? INVD?.Clone() : INV?.Clone();
                _next = _next.Next;
                _next.RelateY = -1;
                _next.Args.Add(_context.UsedValues[0].Value);
                _next.Args.Add(_context.UsedValues[0].Value);
            }
            return ccu;
        }
    }
    //BOUB多线圈输出-复位
    public class KVSBRSTRemap : KVSBOUBRemap { }

    //定时器
    public class KVSTMRRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte suffix = (byte)(unit.Row & 7);
            var res = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix)?.TargetUnit?.Clone();
            if (res == null)
            {
                res = target?.Clone();
            }
            var ccu = res;
            var LFormat = LadderUnitModel.Formats[(int)ccu.InstType];
            string _dst = null;
            // Args[0] is cloned and its code forced to 2, so the operand text comes from that code
            // rather than the unit's own. Args[1] is then remapped with the same Formats[0] and
            // becomes the second operand.
            KVSArg _darg = unit.Args[0].Clone();
            _darg.Code = 2;
            if (!project.Remap(_darg, LFormat.Formats[0], out _dst))
                return ToUnitA(unit);
            ccu.Args.Add(_dst);
            if (!project.Remap(unit.Args[1], LFormat.Formats[0], out _dst))
                return ToUnitA(unit);
            ccu.Args.Add(_dst);
            return ccu;
        }
    }

    //C计数器
    public class KVSCRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte suffix = (byte)(unit.Row & 7);
            var res = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix)?.TargetUnit?.Clone();
            if (res == null)
            {
                res = target?.Clone();
            }
            var ccu = res;
            var LFormat = LadderUnitModel.Formats[(int)ccu.InstType];
            string _dst = null;
            KVSArg _darg = unit.Args[0].Clone();
            // Same re-coding as KVSTMRRemap but with code 3. The format is read from the
            // suffix-chosen instruction before InstType is replaced, so that instruction only
            // decides how the counter address is remapped.
            _darg.Code = 3;
            if (!project.Remap(_darg, ccu.Format.Formats[0], out _dst))
                return ToUnitA(unit);
            ccu.InstType = LadderUnitModel.Types.ResetCoil;
            ccu.IsInvert = true;
            ccu.Args.Add(_dst);
            ccu.Args.Add("K1");
            return ccu;
        }
        /// <summary>
        /// Builds a one-row network: a contact on Args[2] at RelateX -1 feeds a Copy at RelateX 0.
        /// Its operands are Args[1] first, then the code-3 counter address. Any failed remap
        /// returns null.
        /// </summary>
        public override KVSConvertNetwork ToNextOut(KVSConvertProject project, KVSUnit unit)
        {
            KVSConvertNetwork _ccn = new KVSConvertNetwork();
            KVSConvertUnit ccu = null;
            KVSArg _darg = unit.Args[0].Clone();
            string _dst = null;
            string _srcL = null;
            string _srcR = null;
            _darg.Code = 3;
            ccu = new KVSConvertUnit() { InstType = LadderUnitModel.Types.LoadOpen, RelateX = -1, RelateY = 0 };
            if (!project.Remap(unit.Args[2], ccu.Format.Formats[0], out _dst))
                return null;
            ccu.Args.Add(_dst);
            _ccn.Items.Add(ccu);
            ccu = new KVSConvertUnit() { InstType = LadderUnitModel.Types.Copy, RelateX = 0, RelateY = 0 };
            if (!project.Remap(_darg, ccu.Format.Formats[0], out _srcL))
                return null;
            if (!project.Remap(unit.Args[1], ccu.Format.Formats[1], out _srcR))
                return null;
            ccu.Args.Add(_srcR);
            ccu.Args.Add(_srcL);
            _ccn.Items.Add(ccu);
            _ccn.RowCount = 1;
            _ccn.ColCount = 2;
            return _ccn;
        }
    }

    //BOUT多线圈输出-取反状态输出
    public class KVSOUTCRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte suffix = (byte)(unit.Row & 7);
            var res = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix)?.TargetUnit?.Clone();
            if (res == null)
            {
                res = target?.Clone();
            }
            var ccu = res;
            var LFormat = LadderUnitModel.Formats[(int)ccu.InstType];
            string _dst = null;
            // Same shape as KVSTMRRemap: the Args[0] clone is forced to code 3, and both operands
            // use Formats[0].
            KVSArg _darg = unit.Args[0].Clone();
            _darg.Code = 3;
            if (!project.Remap(_darg, LFormat.Formats[0], out _dst))
                return ToUnitA(unit);
            ccu.Args.Add(_dst);
            if (!project.Remap(unit.Args[1], LFormat.Formats[0], out _dst))
                return ToUnitA(unit);
            ccu.Args.Add(_dst);
            return ccu;
        }
    }

    //状态激活指令
    public class KVSUDCRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte suffix = (byte)(unit.Row & 7);
            var res = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            var ccu = new KVSConvertUnit();
            string _dst = null;
            string _dst2 = null;
            KVSArg _darg = unit.Args[0].Clone();
            _darg.Code = 3;
            // Dispatches on the high nibble of Row, always using the code-3 clone of Args[0]. 0x10
            // copies, with the counter and then Args[1] as operands. 0x20 increments, with the
            // counter followed by K0. 0x30 decrements, with K0 before the counter, so the counter
            // is remapped against Formats[1] to match that slot. Any other nibble falls back to
            // ToUnitA; for example, Row 0x25 gives 0x20 and an Inc.
            switch (unit.Row & 0xF0)
            {
                case 0x10: //0001 Copy
                    ccu.InstType = LadderUnitModel.Types.Copy;
                    if (!project.Remap(_darg, ccu.Format.Formats[0], out _dst))
                        return ToUnitA(unit);
                    if (!project.Remap(unit.Args[1], ccu.Format.Formats[1], out _dst2))
                        return ToUnitA(unit);
                    ccu.Args.Add(_dst);
                    ccu.Args.Add(_dst2);
                    break;
                case 0x20: //0010 ++
                    ccu.InstType = LadderUnitModel.Types.Inc;
                    if (!project.Remap(_darg, ccu.Format.Formats[0], out _dst))
                        return ToUnitA(unit);
                    ccu.Args.Add(_dst);
                    ccu.Args.Add("K0");
                    break;
                case 0x30: //0011 --
                    ccu.InstType = LadderUnitModel.Types.Dec;
                    if (!project.Remap(_darg, ccu.Format.Formats[1], out _dst))
                        return ToUnitA(unit);
                    ccu.Args.Add("K0");
                    ccu.Args.Add(_dst);
                    break;
                default:
                    return ToUnitA(unit);
            }
            return ccu;
        }
    }
}
