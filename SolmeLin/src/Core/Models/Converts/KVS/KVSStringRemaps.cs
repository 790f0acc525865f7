/*
 * Remaps KVS string instructions into ladder units. Each ToUnit picks the main unit by suffix (the
 * low three bits of Row), falling back to the remap's target. It remaps each KVS argument with a
 * format slot of that unit's type. It then links helper units after the main one through Next,
 * each given a RelateY row offset. The temporary words reserved in GetContext are looked up again
 * through project.RemapContexts. A missing context or any failed Remap hands the whole unit to
 * ToUnitA.
 */
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    #region KVSDASCRemap 处理类
    /// <summary>
    /// Main unit takes the first temporary word, then _a and _b; two block moves first load a
    /// suffix-chosen constant into that word and K0 into the second word.
    /// </summary>
    public class KVSDASCRemap:KVSUnitRemap{

        #region Data
        /// <summary>
        /// Format shared by both temporary words reserved in GetContext: word type, temporary,
        /// marked as a sequence.
        /// </summary>
        protected static readonly KVSUnitRemapUsedValueFormat Argument 
            = new KVSUnitRemapUsedValueFormat(){ ValueType = ValueModel.Types.W, IsTemporary = true, IsSequence = true };
        /// <summary>
        /// Template only: ToUnit always clones it before adding arguments, since adding to the
        /// static instance would change it for every later conversion.
        /// </summary>
        protected static readonly KVSConvertUnit MOV
            = new KVSConvertUnit(){ InstType = LadderUnitModel.Types.BlockTransfer16 };
        #endregion
        

        #region Methods
        /// <summary>
        /// Reserves two temporary words in this order; ToUnit reads them as UsedValues[0] and
        /// UsedValues[1].
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project,KVSUnit unit)
        {
            KVSUnitRemapContext _context = new KVSUnitRemapContext(unit);
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context,Argument));
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context,Argument));
            return _context;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project,KVSUnit unit)
        {
            // 获取后缀
            byte _sr = (byte)(unit.Row & 0x07);
            // 获取实例指令
            KVSConvertUnit _unit = Suffixs.FirstOrDefault(_sr_ => _sr_.Code == _sr)?.TargetUnit?.Clone()?? target?.Clone();
            KVSConvertUnit _ret = _unit;
            // The formats follow the chosen unit's type, so the suffix can change how the KVS
            // arguments are remapped.
            LadderUnitFormat _lf = LadderUnitModel.Formats[(int)_unit.InstType];
            // 获取上下文
            KVSUnitRemapContext _context;
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return ToUnitA(unit); // 找不到 交由更高层架处理
            // 真实之所在
            string _a;
            string _b;
            // KVS argument 0 uses format slot 1 and argument 1 slot 2, matching where _a and _b
            // land in the main unit, whose slot 0 holds the temporary word.
            if (!project.Remap(unit.Args[0],_lf.Formats[1],out _a))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[1],_lf.Formats[2],out _b))
                return ToUnitA(unit);
            _unit.Args.Add(_context.UsedValues[0].Value);
            _unit.Args.Add(_a);
            _unit.Args.Add(_b);
            // The first helper move writes the suffix-chosen constant into the first temporary
            // word.
            _ret.Next = MOV.Clone();
            _ret = _ret.Next;
            // Suffixes 0 to 3 give K6, K7, K11 and K12; any of 4 to 7 gives K15, e.g. low bits 2
            // load K11.
            switch (_sr)
            {
                case 0:
                    _ret.Args.Add("K6");
                    break;
                case 1:
                    _ret.Args.Add("K7");
                    break;
                case 2:
                    _ret.Args.Add("K11");
                    break;
                case 3:
                    _ret.Args.Add("K12");
                    break;
                default:
                    _ret.Args.Add("K15");
                    break;
            }
            // Per the row convention noted in KVSRHASCRemap, this move sits two rows above the
            // main unit and the next one a row above, so both run before it.
            _ret.RelateY = -2;
            _ret.Args.Add(_context.UsedValues[0].Value);
            _ret.Next = MOV.Clone();
            _ret = _ret.Next;
            _ret.RelateY = -1;
            _ret.Args.Add("K0");
            _ret.Args.Add(_context.UsedValues[1].Value);
            // Returns the head of the chain, not _ret, so the caller gets the main unit with the
            // helpers reachable through Next.
            return _unit;
        }
        #endregion
    }
    #endregion
    #region KVSRDASCRemap 处理类
    /// <summary>
    /// Reserves the same two temporary words as KVSDASCRemap but builds no helper units; the main
    /// unit takes _a, the first temporary word, then _b.
    /// </summary>
    public class KVSRDASCRemap:KVSUnitRemap{

        #region Data
        protected static readonly KVSUnitRemapUsedValueFormat Argument 
            = new KVSUnitRemapUsedValueFormat(){ ValueType = ValueModel.Types.W, IsTemporary = true, IsSequence = true };
        #endregion


        #region Methods
        public override KVSUnitRemapContext GetContext(KVSConvertProject project,KVSUnit unit)
        {
            KVSUnitRemapContext _context = new KVSUnitRemapContext(unit);
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context,Argument));
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context,Argument));
            return _context;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project,KVSUnit unit)
        {
            // 获取后缀
            byte _sr = (byte)(unit.Row & 0x07);
            // 获取实例指令
            KVSConvertUnit _unit = Suffixs.FirstOrDefault(_sr_ => _sr_.Code == _sr)?.TargetUnit?.Clone() ?? target?.Clone();
            LadderUnitFormat _lf = LadderUnitModel.Formats[(int)_unit.InstType];
            // 获取上下文
            KVSUnitRemapContext _context;
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return ToUnitA(unit); // 找不到 交由更高层架处理
            // 真实之所在
            string _a;
            string _b;
            // Argument 0 uses slot 0 and argument 1 slot 2 because the temporary word takes the
            // main unit's slot 1.
            if (!project.Remap(unit.Args[0], _lf.Formats[0], out _a))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[1], _lf.Formats[2], out _b))
                return ToUnitA(unit);
            _unit.Args.Add(_a);
            _unit.Args.Add(_context.UsedValues[0].Value);
            _unit.Args.Add(_b);
            return _unit;
        }
        #endregion
    }
    #endregion
    #region KVSRHASCRemap 处理类
    /// <summary>
    /// Main unit takes source, destination and a length word; a string-length unit computes that
    /// length from the source before the main unit runs.
    /// </summary>
    public class KVSRHASCRemap:KVSUnitRemap{

        #region Data
        /// <summary>
        /// A single temporary word, marked local instead of sequence, holding the computed length.
        /// </summary>
        protected static readonly KVSUnitRemapUsedValueFormat Length
            = new KVSUnitRemapUsedValueFormat() { ValueType = ValueModel.Types.W, IsTemporary = true,IsLocal = true };
        protected static readonly KVSConvertUnit STRLEN
            = new KVSConvertUnit() { InstType = LadderUnitModel.Types.StringLength };
        #endregion

        #region Methods
        public override KVSUnitRemapContext GetContext(KVSConvertProject project,KVSUnit unit)
        {
            KVSUnitRemapContext _context = new KVSUnitRemapContext(unit);
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, Length));
            return _context;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            // 获取后缀
            byte _sr = (byte)(unit.Row & 0x07);
            // 获取实例指令
            KVSConvertUnit _unit = Suffixs.FirstOrDefault(_sr_ => _sr_.Code == _sr)?.TargetUnit?.Clone() ?? target?.Clone();
            KVSConvertUnit _ret = _unit;
            LadderUnitFormat _lf = LadderUnitModel.Formats[(int)_unit.InstType];
            // 获取上下文
            KVSUnitRemapContext _context;
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return ToUnitA(unit); // 找不到 交由更高层架处理
            // 真实之所在
            string _s;
            string _d;
            // The source string is remapped with Formats[0] and the destination with Formats[1],
            // following the argument order of the target format.
            if (!project.Remap(unit.Args[0], _lf.Formats[0], out _s))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[1], _lf.Formats[1], out _d))
                return ToUnitA(unit);
            _unit.Args.Add(_s);
            _unit.Args.Add(_d);
            _unit.Args.Add(_context.UsedValues[0].Value);
            // The string-length step, a row above, reads the source string _s before the main
            // instruction and stores its length in the temporary word.
            _ret.Next = STRLEN.Clone();
            _ret = _ret.Next;
            _ret.RelateY = -1;
            _ret.Args.Add(_s);
            _ret.Args.Add(_context.UsedValues[0].Value);
            return _unit;
        }
        #endregion
    }
    #endregion
    #region KVSSMID 处理类
    /// <summary>
    /// Takes destination, source and two further KVS arguments; the latter two are copied into the
    /// two temporary words by block moves above the main unit, which gets the first word as its
    /// third argument.
    /// </summary>
    public class KVSSMIDRemap:KVSUnitRemap{

        #region Data
        protected static readonly KVSUnitRemapUsedValueFormat Argument
            = new KVSUnitRemapUsedValueFormat() { ValueType = ValueModel.Types.W, IsTemporary = true, IsSequence = true };
        protected static readonly KVSConvertUnit MOV
            = new KVSConvertUnit() { InstType = LadderUnitModel.Types.BlockTransfer16 };
        #endregion


        #region Methods
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext _context = new KVSUnitRemapContext(unit);
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, Argument));
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, Argument));
            return _context;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte _sr = (byte)(unit.Row & 0x07);
            KVSConvertUnit _unit = Suffixs.FirstOrDefault(_sr_ => _sr_.Code == _sr)?.TargetUnit?.Clone() ?? target?.Clone();
            KVSConvertUnit _ret = _unit;
            LadderUnitFormat _lf = LadderUnitModel.Formats[(int)_unit.InstType];
            // 获取上下文
            KVSUnitRemapContext _context;
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return ToUnitA(unit); // 找不到 交由更高层架处理
            // 真实之所在
            string _d;
            string _s;
            string _p;
            string _n;
            if (!project.Remap(unit.Args[0], _lf.Formats[0], out _d))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[1], _lf.Formats[1], out _s))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[2], _lf.Formats[2], out _p))
                return ToUnitA(unit);
            // Both _p and _n use format slot 2, the slot of the temporary word that replaces them
            // in the main unit.
            if (!project.Remap(unit.Args[3], _lf.Formats[2], out _n))
                return ToUnitA(unit);
            _unit.Args.Add(_d);
            _unit.Args.Add(_s);
            _unit.Args.Add(_context.UsedValues[0].Value);
            // _p is copied into UsedValues[0] two rows up and _n into UsedValues[1] one row up.
            _ret.Next = MOV.Clone();
            _ret = _ret.Next;
            _ret.RelateY = -2;
            _ret.Args.Add(_p);
            _ret.Args.Add(_context.UsedValues[0].Value);
            _ret.Next = MOV.Clone();
            _ret = _ret.Next;
            _ret.RelateY = -1;
            _ret.Args.Add(_n);
            _ret.Args.Add(_context.UsedValues[1].Value);
            return _unit;
        }
        #endregion
    }
    #endregion
    #region KVSSRPLCRemap 处理类
    /// <summary>
    /// Main unit takes _a, _p and the first temporary word; _n and _l are moved into the two
    /// temporary words above it, then a string move on the same row follows with _d and _p.
    /// </summary>
    public class KVSSRPLCRemap:KVSUnitRemap{

        #region Data
        protected static readonly KVSUnitRemapUsedValueFormat Argument
            = new KVSUnitRemapUsedValueFormat() { ValueType = ValueModel.Types.W, IsTemporary = true, IsSequence = true };
        protected static readonly KVSConvertUnit STRMOV
            = new KVSConvertUnit() { InstType = LadderUnitModel.Types.StringMove };
        protected static readonly KVSConvertUnit MOV
            = new KVSConvertUnit() { InstType = LadderUnitModel.Types.BlockTransfer16 };
        #endregion

        #region Methods
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext _context = new KVSUnitRemapContext(unit);
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, Argument));
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, Argument));
            return _context;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte _sr = (byte)(unit.Row & 0x07);
            KVSConvertUnit _unit = Suffixs.FirstOrDefault(_sr_ => _sr_.Code == _sr)?.TargetUnit?.Clone() ?? target?.Clone();
            KVSConvertUnit _ret = _unit;
            LadderUnitFormat _lf = LadderUnitModel.Formats[(int)_unit.InstType];
            KVSUnitRemapContext _context;
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return ToUnitA(unit);
            // 真实之所在
            string _d;
            string _a;
            string _p;
            string _n;
            string _l;
            if (!project.Remap(unit.Args[0], _lf.Formats[0], out _d))
                return ToUnitA(unit);
            // _d and _a both use format slot 0; _d is not given to the main unit but to the
            // closing string move.
            if (!project.Remap(unit.Args[1], _lf.Formats[0], out _a))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[2], _lf.Formats[1], out _p))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[3], _lf.Formats[2], out _n))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[4], _lf.Formats[2], out _l))
                return ToUnitA(unit);
            _unit.Args.Add(_a); // 源地址
            _unit.Args.Add(_p); // 偏移地址
            _unit.Args.Add(_context.UsedValues[0].Value); // 临时值
            _ret.Next = MOV.Clone();
            _ret = _ret.Next;
            _ret.RelateY = -2;
            _ret.Args.Add(_n);
            _ret.Args.Add(_context.UsedValues[0].Value);
            _ret.Next = MOV.Clone();
            _ret = _ret.Next;
            _ret.RelateY = -1;
            _ret.Args.Add(_l);
            _ret.Args.Add(_context.UsedValues[1].Value);
            // RelateY 0 puts the string move on the main unit's row, after the two moves above it.
            _ret.Next = STRMOV.Clone();
            _ret = _ret.Next;
            _ret.RelateY = 0;
            _ret.Args.Add(_d);
            _ret.Args.Add(_p);
            return _unit;
        }
        #endregion
    }
    #endregion
    #region KVSSINSRemap 处理类
    /// <summary>
    /// Overrides no GetContext, so no temporary words are reserved and ToUnit never looks up a
    /// context; only a failed Remap sends the unit to ToUnitA.
    /// </summary>
    public class KVSSINSRemap:KVSUnitRemap{

        #region Data
        protected static readonly KVSConvertUnit STRMOV 
            = new KVSConvertUnit() { InstType = LadderUnitModel.Types.StringMove };
        #endregion

        #region Methods
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte _sr = (byte)(unit.Row & 0x07);
            KVSConvertUnit _unit = Suffixs.FirstOrDefault(_sr_ => _sr_.Code == _sr)?.TargetUnit?.Clone() ?? target?.Clone();
            KVSConvertUnit _ret = _unit;
            LadderUnitFormat _lf = LadderUnitModel.Formats[(int)_unit.InstType];
            // 真实之所在
            string _d;
            string _s;
            string _a;
            string _n;
            if (!project.Remap(unit.Args[0], _lf.Formats[0], out _d))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[1], _lf.Formats[0], out _s))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[2], _lf.Formats[1], out _a))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[3], _lf.Formats[2], out _n))
                return ToUnitA(unit);
            _unit.Args.Add(_s); // 源地址1
            _unit.Args.Add(_a); // 源地址2
            _unit.Args.Add(_n); // 字符数量
            // One row above the main unit, a string move takes _d then _a.
            _ret.Next = STRMOV.Clone();
            _ret = _ret.Next;
            _ret.RelateY = -1;
            _ret.Args.Add(_d);
            _ret.Args.Add(_a);
            return _unit;
        }
        #endregion
    }
    #endregion
    #region KVSSDELRemap 处理类
    /// <summary>
    /// Main unit takes _d and the first temporary word only; _p and _n go to the two temporary
    /// words above it, and a same-row string move takes _d and _s.
    /// </summary>
    public class KVSSDELRemap:KVSUnitRemap{

        #region Data
        protected static readonly KVSUnitRemapUsedValueFormat Argument
            = new KVSUnitRemapUsedValueFormat() { ValueType = ValueModel.Types.W, IsTemporary = true, IsSequence = true };
        protected static readonly KVSConvertUnit STRMOV 
            = new KVSConvertUnit() { InstType = LadderUnitModel.Types.StringMove };
        protected static readonly KVSConvertUnit MOV
            = new KVSConvertUnit() { InstType = LadderUnitModel.Types.BlockTransfer16 };
        #endregion

        #region Methods
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext _context = new KVSUnitRemapContext(unit);
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, Argument));
            _context.UsedValues.Add(new KVSUnitRemapUsedValue(_context, Argument));
            return _context;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            byte _sr = (byte)(unit.Row & 0x07);
            KVSConvertUnit _unit = Suffixs.FirstOrDefault(_sr_ => _sr_.Code == _sr)?.TargetUnit?.Clone() ?? target?.Clone();
            KVSConvertUnit _ret = _unit;
            LadderUnitFormat _lf = LadderUnitModel.Formats[(int)_unit.InstType];
            // 获取上下文
            KVSUnitRemapContext _context;
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return ToUnitA(unit); // 找不到 交由更高层架处理
            // 真实之所在
            string _d;
            string _s;
            string _p;
            string _n;
            if (!project.Remap(unit.Args[0], _lf.Formats[0], out _d))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[1], _lf.Formats[0], out _s))
                return ToUnitA(unit);
            if (!project.Remap(unit.Args[2], _lf.Formats[1], out _p))
                return ToUnitA(unit);
            // _p and _n both use format slot 1.
            if (!project.Remap(unit.Args[3], _lf.Formats[1], out _n))
                return ToUnitA(unit);
            _unit.Args.Add(_d); // 源地址
            _unit.Args.Add(_context.UsedValues[0].Value); // 偏移地址
            _ret.Next = MOV.Clone();
            _ret = _ret.Next;
            _ret.RelateY = -2;
            _ret.Args.Add(_p);
            _ret.Args.Add(_context.UsedValues[0].Value);
            _ret.Next = MOV.Clone();
            _ret = _ret.Next;
            _ret.RelateY = -1;
            _ret.Args.Add(_n);
            _ret.Args.Add(_context.UsedValues[1].Value);
            _ret.Next = STRMOV.Clone();
            _ret = _ret.Next;
            _ret.RelateY = 0;
            _ret.Args.Add(_d);
            _ret.Args.Add(_s);
            return _unit;
        }
        #endregion
    }
    #endregion

}
