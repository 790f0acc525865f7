/*
 * Converts several KVS unit kinds into ladder units: state-addressing loads or calls, coil set and
 * reset units with a K1 count, and pulse units backed by a reserved timer. A remap that needs
 * extra resources reserves them in GetContext (a unit function, a timer, a held bit). ToUnit,
 * ToNextIn or ToNextOut then look that context up again in project.RemapContexts by unit. A
 * missing context sends ToUnit to ToUnitA and the network builders to null. Each argument becomes
 * operand text through project.Remap against the format of the slot it fills, and any failed remap
 * abandons the mapped form.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    using SolmeLin.Utility.Files.KVS;
    using System;
    using System.Linq;

    //状态编址指令
    //数据传送器重载指令
    public class KVSBLDRemap : KVSUnitRemap
    {
        /// <summary>
        /// Template for the plain contact load used when the source is the constant 0; it is cloned
        /// before an operand is added.
        /// </summary>
        protected static readonly KVSConvertUnit LD = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.LoadOpen,
        };

        /// <summary>
        /// Mirrors the three ToUnit cases: a constant-0 Args[0] or a constant Args[1] gets no
        /// context, because ToUnit handles those without a function; every other unit requests one.
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            if (unit.Args[0].IsConst && unit.Args[0].OffsetBase == 0)
                return null;
            //目标数据为常数则直接返回空
            if (unit.Args[1].IsConst)
                return null;
            // The suffix is the low three bits of Row. Suffix 2 or 3 raises UnitFuncLevel to 1:
            // row 0x0B gives 3 and level 1, while row 0x09 gives 1 and level 0. A constant Args[0]
            // is carried as UnitFuncFlag, so OffsetBase 3 gives flag 3; a non-constant source
            // gives 0.
            byte suffix = (byte)(unit.Row & 7);
            var conext = new KVSUnitRemapContext(unit)
            {
                IsNeedUnitFunc = true,
                UnitFuncLevel = (ushort)((suffix == 2 || suffix == 3) ? 1 : 0),
                UnitFuncFlag = (uint)(unit.Args[0].IsConst ? unit.Args[0].OffsetBase : 0),
            };
            return conext;
        }

        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte suffix = (byte)(unit.Row & 7);
            // Prefers the target unit registered for this suffix; when no suffix entry matches or
            // its TargetUnit is null, the default target is cloned.
            var res = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix)?.TargetUnit?.Clone();
            if (res == null)
            {
                res = target?.Clone();
            }
            var ccu = res;
            // LFormat is the operand layout of the chosen instruction type; only the
            // constant-Args[1] case below reads it.
            var LFormat = LadderUnitModel.Formats[(int)ccu.InstType];
            string _dst = null;
            //源数据例外情况 LD接触点M8150，其他情况使用以下映射
            if (unit.Args[0].IsConst && unit.Args[0].OffsetBase == 0)
            {
                ccu = LD.Clone();
                // KVSBLDBRemap reuses all of this class and differs only here, loading M8151 where
                // this class loads M8150.
                ccu.Args.Add(this is KVSBLDBRemap ? "M8151" : "M8150");
                return ccu;
            }
            else if (unit.Args[1].IsConst)
            {
                // A constant Args[1] is folded into the address itself. A copy of Args[0] gets
                // 2048 ORed into its code and Args[1].OffsetMask placed in the upper 32 bits of
                // its offset; OffsetMask 5, for example, adds 0x500000000. The result is remapped
                // as the single operand. The constant-0 check above runs first, so a constant-0
                // source wins even when Args[1] is constant.
                KVSArg _darg = unit.Args[0].Clone();
                _darg.Code |= 2048;
                _darg.Offset |= (ulong)unit.Args[1].OffsetMask << 32;
                if (!project.Remap(_darg, LFormat.Formats[0], out _dst))
                    return ToUnitA(unit);
                ccu.Args.Add(_dst);
            }
            else
            {
                // Only this case uses the function requested in GetContext; a missing context or a
                // null function falls back to ToUnitA.
                KVSUnitRemapContext _context = null;
                if (!project.RemapContexts.TryGetValue(unit, out _context))
                    return ToUnitA(unit);
                KVSConvertUnitFunc _func = (_context?.UnitFunc);
                if (_func == null)
                    return ToUnitA(unit);
                // With a constant source, only Args[1] becomes an operand, matched to the
                // function's first parameter, because GetContext already put the constant into
                // UnitFuncFlag. Otherwise both arguments are passed, and the function must declare
                // at least two parameters.
                if (unit.Args[0].IsConst)
                {
                    if (_func.Args.Count() < 1)
                        return ToUnitA(unit);
                    if (!project.Remap(unit.Args[1], _func.Args[0].Format, out _dst))
                        return ToUnitA(unit);
                    ccu.Args.Add(_dst);
                }
                else
                {
                    if (_func.Args.Count() < 2)
                        return ToUnitA(unit);
                    if (!project.Remap(unit.Args[0], _func.Args[0].Format, out _dst))
                        return ToUnitA(unit);
                    ccu.Args.Add(_dst);
                    if (!project.Remap(unit.Args[1], _func.Args[1].Format, out _dst))
                        return ToUnitA(unit);
                    ccu.Args.Add(_dst);
                }
            }
            return ccu;
        }
    }

    //状态编址指令-置0
    public class KVSBLDBRemap : KVSBLDRemap { }

    //数据传送器符合指令
    public class KVSSETRemap : KVSUnitRemap
    {
        /// <summary>
        /// Appends K1 after whatever the base mapping produced; KVSRSTRemap inherits this
        /// unchanged.
        /// </summary>
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            var ccu = base.ToUnit(project, unit);
            //默认使能
            ccu.Args.Add("K1");
            return ccu;
        }
    }

    //数据传送器符合指令-复位
    public class KVSRSTRemap : KVSSETRemap { }


    //状态直接指令
    public class KVSKEEPRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSConvertUnit _ccu = new KVSConvertUnit();
            string _dst = null;
            // Dispatches on the high nibble of Row. 0x10 becomes SetCoil and 0x30 becomes
            // ResetCoil, each with the remapped Args[0] and a K1 count. Any other nibble returns
            // the new unit with no type or operands set. For example, Row 0x35 gives 0x30 and a
            // ResetCoil.
            switch (unit.Row & 0xF0)
            {
                case 0x10: //0001
                    _ccu.InstType = LadderUnitModel.Types.SetCoil;
                    if (!project.Remap(unit.Args[0], _ccu.Format.Formats[0], out _dst))
                        return ToUnitA(unit);
                    _ccu.Args.Add(_dst);
                    _ccu.Args.Add("K1");
                    break;
                case 0x30: //0011
                    _ccu.InstType = LadderUnitModel.Types.ResetCoil;
                    if (!project.Remap(unit.Args[0], _ccu.Format.Formats[0], out _dst))
                        return ToUnitA(unit);
                    _ccu.Args.Add(_dst);
                    _ccu.Args.Add("K1");
                    break;
                default:
                    break;
            }
            return _ccu;
        }
    }

    //单脉冲指令-上升
    public class KVSONDLRemap : KVSUnitRemap
    {
        /// <summary>
        /// Reserves one ms10 timer per unit. ToUnit and ToNextIn both read it as UsedTimers[0], so
        /// it must stay the first timer added.
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext _context = new KVSUnitRemapContext(unit);
            _context.UsedTimers.Add(new KVSUnitRemapUsedTimer(_context, KVSUnitRemapUsedTimerType.ms10));
            return _context;
        }
        /// <summary>
        /// The timer (its current value) and the delay go to the target clone built here.
        /// </summary>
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
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return ToUnitA(unit);
            // Args[0] fills the second operand slot, so it is remapped against Formats[1], while
            // the first slot takes the timer value.
            if (!project.Remap(unit.Args[0], LFormat.Formats[1], out _dst))
                return ToUnitA(unit);
            ccu.Args.Add(_context.UsedTimers[0].Value);
            ccu.Args.Add(_dst);
            return ccu;
        }
        /// <summary>
        /// Builds the follow-on network: a contact on the reserved timer's bit at RelateX -1 drives
        /// an OutLink to Args[1] at RelateX 0. It returns null without a context or when Args[1]
        /// fails to remap. KVSOFDLRemap inherits this and ToUnit unchanged.
        /// </summary>
        public override KVSConvertNetwork ToNextIn(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext _context = null;
            KVSConvertNetwork _ccn = new KVSConvertNetwork();
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return null;
            KVSConvertUnit ccu = null;
            string _dst = null;
            ccu = new KVSConvertUnit() { InstType = LadderUnitModel.Types.LoadOpen, RelateX = -1, RelateY = 0 };
            ccu.Args.Add(_context.UsedTimers[0].Bit);
            _ccn.Items.Add(ccu);
            ccu = new KVSConvertUnit() { InstType = LadderUnitModel.Types.OutLink, RelateX = 0, RelateY = 0 };
            if (!project.Remap(unit.Args[1], ccu.Format.Formats[0], out _dst))
                return null;
            ccu.Args.Add(_dst);
            _ccn.Items.Add(ccu);
            return _ccn;
        }
    }
    //单脉冲指令-下降
    public class KVSOFDLRemap : KVSONDLRemap { }

    //SHOT脉冲
    public class KVSSHOTRemap : KVSUnitRemap
    {
        /// <summary>
        /// Describes a bit used to hold the rising state; GetContext reserves it with the timer.
        /// </summary>
        protected static readonly KVSUnitRemapUsedValueFormat RisingHold = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.InputLink,
            Name = "上升沿保持",
            Description = "保持SHOT指令的上升沿状态",
        };
        /// <summary>
        /// Reserves an ms10 timer and one RisingHold bit. ToNextOut reads them as UsedTimers[0] and
        /// UsedValues[0], which depends on each being the first entry in its list.
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext _context = new KVSUnitRemapContext(unit);
            _context.UsedTimers.Add(new KVSUnitRemapUsedTimer(_context, KVSUnitRemapUsedTimerType.ms10));
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, RisingHold));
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
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return ToUnitA(unit);
            // ToUnit sets only Args[1], with a K1 count; Args[0] is consumed by the compare that
            // ToNextOut builds.
            if (!project.Remap(unit.Args[1], LFormat.Formats[0], out _dst))
                return ToUnitA(unit);
            ccu.Args.Add(_dst);
            ccu.Args.Add("K1");
            return ccu;
        }
        /// <summary>
        /// Builds a two-row network. Row 0 loads the held bit and compares the timer's value with
        /// the remapped Args[0]. Row 1 takes the rising edge of the timer's bit and resets Args[1]
        /// with count K1. A missing context or any failed remap returns null.
        /// </summary>
        public override KVSConvertNetwork ToNextOut(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext _context = null;
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return null;
            KVSConvertNetwork _ccn = new KVSConvertNetwork();
            KVSConvertUnit ccu = null;
            string _dst = null;
            ccu = new KVSConvertUnit() { InstType = LadderUnitModel.Types.LoadOpen, RelateX = -1, RelateY = 0 };
            ccu.Args.Add(_context.UsedValues[0].Value);
            _ccn.Items.Add(ccu);
            ccu = new KVSConvertUnit() { InstType = LadderUnitModel.Types.Compare, RelateX = 0, RelateY = 0 };
            if (!project.Remap(unit.Args[0], ccu.Format.Formats[1], out _dst))
                return null;
            ccu.Args.Add(_context.UsedTimers[0].Value);
            ccu.Args.Add(_dst);
            _ccn.Items.Add(ccu);
            ccu = new KVSConvertUnit() { InstType = LadderUnitModel.Types.LoadRising, RelateX = -1, RelateY = 1 };
            ccu.Args.Add(_context.UsedTimers[0].Bit);
            _ccn.Items.Add(ccu);
            ccu = new KVSConvertUnit() { InstType = LadderUnitModel.Types.ResetCoil, RelateX = 0, RelateY = 1 };
            if (!project.Remap(unit.Args[1], ccu.Format.Formats[0], out _dst))
                return null;
            ccu.Args.Add(_dst);
            ccu.Args.Add("K1");
            _ccn.Items.Add(ccu);
            // RowCount 2 and ColCount 2 cover the RelateY rows 0 and 1 and the RelateX positions
            // -1 and 0 used above.
            _ccn.RowCount = 2;
            _ccn.ColCount = 2;
            return _ccn;
        }
    }

    //闪烁指令
    public class KVSFLIKRemap : KVSUnitRemap { }
}
