/*
 * Maps one KVS instruction code to a ladder instruction template and turns each source instruction
 * into a KVSConvertUnit. The low three bits of the instruction's row select an optional suffix
 * remap, whose template and transit names replace the defaults. The chosen template is cloned, and
 * each source argument is remapped through the project against the matching slot of the target's
 * argument format. ToUnitIn, ToUnitLD and ToUnitST also add transit values before or after the
 * arguments, taken from a preceding load or a following store instruction. When the format is
 * missing or too short, or a remap fails, the instruction becomes a generic KVSA unit carrying its
 * raw text.
 */
using SolmeLin.Utility.Files.KVS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSUnitRemap
    {
        /// <summary>
        /// KVS的指令编号
        /// </summary>
        private ushort origin;

        public ushort Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        /// <summary>
        /// 目标指令
        /// </summary>
        protected KVSConvertUnit target = new KVSConvertUnit();

        /// <summary>
        /// 目标指令类型
        /// </summary>
        public LadderUnitModel.Types Target
        {
            // Target and the three flags below only forward to the template unit; the conversions
            // in this class clone that template rather than filling it.
            get { return target.InstType; }
            set { target.InstType = value; }
        }

        /// <summary>
        /// 目标指令是否为上升沿脉冲
        /// </summary>
        public bool IsPulselize
        {
            get { return target.IsPulselize; }
            set { target.IsPulselize = value; }
        }

        /// <summary>
        /// 目标指令是否为下降沿脉冲
        /// </summary>
        public bool IsInvert
        {
            get { return target.IsInvert; }
            set { target.IsInvert = value; }
        }

        /// <summary>
        /// 目标指令是否为无符号
        /// </summary>
        public bool IsUnsigned
        {
            get { return target.IsUnsigned; }
            set { target.IsUnsigned = value; }
        }

        /// <summary>
        /// 旧代码转新代码前的中转变量名
        /// </summary>
        private string tempin;

        /// <summary>
        /// ToUnitIn, ToUnitLD and ToUnitST use this when the matching suffix remap gives none; if
        /// both are null, the name "LW_T" is used.
        /// </summary>
        public string TempIn
        {
            get { return tempin; }
            set { tempin = value; }
        }

        /// <summary>
        /// 旧代码转新代码后的中转变量名
        /// </summary>
        private string tempout;

        public string TempOut
        {
            get { return tempout; }
            set { tempout = value; }
        }

        /// <summary>
        /// 该映射支持的所有后缀定义
        /// </summary>
        private List<KVSUnitSuffixRemap> suffixs = new List<KVSUnitSuffixRemap>();

        /// <summary>
        /// Searched in order: the first entry whose Code equals the row's low three bits wins.
        /// </summary>
        public IList<KVSUnitSuffixRemap> Suffixs
        {
            get { return suffixs; }
        }

        /// <summary>
        /// 获取遮罩值
        /// </summary>
        /// <param name="bit"></param>
        /// <returns></returns>
        protected string GetMask(int bit)
        {
            // Mask of the lowest bit bits, written as H plus hex, with four digits up to 16 bits
            // and eight above: bit 4 gives "H000F" and bit 20 gives "H000FFFFF".
            return string.Format((bit <= 16 ? "H{0:X4}" : "H{0:X8}"), (1ul << bit) - 1);
        }

        /// <summary>
        /// 获取单位遮罩值
        /// </summary>
        /// <param name="bit"></param>
        /// <returns></returns>
        protected string GetOneMask(int bit)
        {
            // Single-bit mask: bit 3 gives "H0008".
            return string.Format((bit <= 16 ? "H{0:X4}" : "H{0:X8}"), (1ul << bit));
        }

        /// <summary>
        /// 获取反向遮罩值
        /// </summary>
        /// <param name="bit"></param>
        /// <returns></returns>
        protected string GetInvMask(int bit)
        {
            // Every bit but one within a 16- or 32-bit width: bit 3 gives "HFFF7" and bit 20 gives
            // "HFFEFFFFF".
            return string.Format((bit <= 16 ? "H{0:X4}" : "H{0:X8}"), ~(1ul << bit) & (bit <= 16 ? 0xFFFFul : 0xFFFFFFFFul));
        }

        /// <summary>
        /// 无法转换时使用的默认流程
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected virtual KVSConvertUnit ToUnitA(KVSUnit unit)
        {
            KVSConvertUnit _cunit = new KVSConvertUnit();
            _cunit.InstType = LadderUnitModel.Types.KVSA;
            // The source instruction name comes first when known, followed by the text of every
            // argument, so the raw instruction is kept as text.
            if (unit.Format != null && unit.Format.Name != null)
                _cunit.Args.Add(unit.Format.Name);
            foreach (KVSArg _arg in unit.Args)
                _cunit.Args.Add(_arg.ToString());
            return _cunit;
        }

        /// <summary>
        /// 无法转换时使用的默认输入流程
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected virtual KVSConvertUnit ToUnitAIn(KVSUnit unit, string ain, string aout)
        {
            KVSConvertUnit _cunit = new KVSConvertUnit();
            _cunit.InstType = LadderUnitModel.Types.KVSA;
            if (unit.Format != null && unit.Format.Name != null)
                _cunit.Args.Add(unit.Format.Name);
            // Transit names wrap the raw arguments, with ain before them and aout after; each is
            // added only when not null.
            if (ain != null)
                _cunit.Args.Add(ain);
            foreach (KVSArg _arg in unit.Args)
                _cunit.Args.Add(_arg.ToString());
            if (aout != null)
                _cunit.Args.Add(aout);
            return _cunit;
        }

        /// <summary>
        /// 转换单个指令
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public virtual KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            // The suffix is the row's low three bits, 0 to 7; row 0x0A gives suffix 2.
            byte _suffix = (byte)(unit.Row & 0x7);
            // A matching suffix template overrides the default template, and either one is cloned
            // so that arguments are added to the copy.
            KVSConvertUnit _cunit = suffixs.FirstOrDefault(_sr => _sr.Code == _suffix)?.TargetUnit?.Clone() ?? target?.Clone();
            LadderUnitFormat _format = LadderUnitModel.Formats[(int)_cunit.InstType];
            string _value;
            // The target format needs a slot for every source argument. Extra slots are allowed,
            // but fewer sends the whole instruction to the KVSA fallback.
            if (_format == null || _format.Formats.Count() < unit.Args.Count())
                return ToUnitA(unit);
            for(int i=0;i<unit.Args.Count(); ++i)
            {
                // Argument i is remapped against format slot i; a single failure discards the
                // partial result and falls back.
                if(!project.Remap(unit.Args[i],_format.Formats[i],out _value))
                    return ToUnitA(unit);
                _cunit.Args.Add(_value);
            }
            return _cunit;
        }

        /// <summary>
        /// 转换输入指令
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="lda">旧输入指令</param>
        /// <param name="sta">旧输出指令</param>
        /// <returns></returns>
        public virtual KVSConvertUnit ToUnitIn(KVSConvertProject project, KVSUnit unit, KVSUnit lda = null, KVSUnit sta = null)
        {
            byte _suffix = (byte)(unit.Row & 0x7);
            KVSUnitSuffixRemap _sr = suffixs.FirstOrDefault(_srr => _srr.Code == _suffix);
            KVSConvertUnit _cunit = _sr?.TargetUnit?.Clone() ?? target?.Clone();
            LadderUnitFormat _format = LadderUnitModel.Formats[(int)_cunit.InstType];
            string _value;
            // Transit names come from the suffix remap first, then from this remap, then default
            // to "LW_T".
            string _tempin = _sr?.TempIn ?? tempin ?? "LW_T";
            string _tempout = _sr?.TempOut ?? tempout ?? "LW_T";
            // The layout is transit-in, then the arguments, then transit-out, so two extra slots
            // are needed: two arguments need at least four slots.
            if (_format == null || _format.Formats.Count() < unit.Args.Count() + 2)
                return ToUnitAIn(unit, lda?.Args[0]?.ToString() ?? _tempin, sta?.Args[0]?.ToString() ?? _tempout);
            // The load instruction's first argument replaces the transit-in name and is remapped
            // against the first slot; if that remap fails, the result is the KVSA fallback.
            if (lda != null && !project.Remap(lda.Args[0], _format.Formats.FirstOrDefault(), out _tempin))
                return ToUnitAIn(unit, _tempin, sta?.Args[0]?.ToString() ?? _tempout);
            // Likewise, the store instruction's first argument becomes transit-out and is remapped
            // against the last slot.
            if (sta != null && !project.Remap(sta.Args[0], _format.Formats.LastOrDefault(), out _tempout))
                return ToUnitAIn(unit, _tempin, _tempout);
            _cunit.Args.Add(_tempin);
            for (int i = 0; i < unit.Args.Count(); ++i)
            {
                // Arguments shift by one slot because slot 0 holds transit-in; a failure here
                // falls back through ToUnitA, which adds no transit names.
                if (!project.Remap(unit.Args[i], _format.Formats[i+1], out _value))
                    return ToUnitA(unit);
                _cunit.Args.Add(_value);
            }
            _cunit.Args.Add(_tempout);
            return _cunit;
        }

        /// <summary>
        /// 转换LD指令
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="sta">旧输出指令</param>
        /// <returns></returns>
        public virtual KVSConvertUnit ToUnitLD(KVSConvertProject project, KVSUnit unit, KVSUnit sta = null)
        {
            byte _suffix = (byte)(unit.Row & 0x7);
            KVSUnitSuffixRemap _sr = suffixs.FirstOrDefault(_srr => _srr.Code == _suffix);
            KVSConvertUnit _cunit = _sr?.TargetUnit?.Clone() ?? target?.Clone();
            LadderUnitFormat _format = LadderUnitModel.Formats[(int)_cunit.InstType];
            string _value;
            string _tempin = _sr?.TempIn ?? tempin ?? "LW_T";
            string _tempout = _sr?.TempOut ?? tempout ?? "LW_T";
            // The LD layout is the arguments, then transit-out, so one extra slot is needed and
            // each argument keeps its own slot index.
            if (_format == null || _format.Formats.Count() < unit.Args.Count() + 1)
                return ToUnitAIn(unit, _tempin, sta?.Args[0]?.ToString() ?? _tempout);
            // The store's first argument is remapped against the last slot; on failure, its raw
            // text is passed to the fallback as transit-out.
            if (sta != null && !project.Remap(sta.Args[0], _format.Formats.LastOrDefault(), out _tempout))
                return ToUnitAIn(unit, _tempin, sta.Args[0].ToString());
            for (int i = 0; i < unit.Args.Count(); ++i)
            {
                if (!project.Remap(unit.Args[i], _format.Formats[i], out _value))
                    return ToUnitAIn(unit, _tempin, _tempout);
                _cunit.Args.Add(_value);
            }
            _cunit.Args.Add(_tempout);
            return _cunit;
        }

        /// <summary>
        /// 转换ST指令
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="lda">旧输入指令</param>
        /// <returns></returns>
        public virtual KVSConvertUnit ToUnitST(KVSConvertProject project, KVSUnit unit, KVSUnit lda = null)
        {
            byte _suffix = (byte)(unit.Row & 0x7);
            KVSUnitSuffixRemap _sr = suffixs.FirstOrDefault(_srr => _srr.Code == _suffix);
            KVSConvertUnit _cunit = _sr?.TargetUnit?.Clone() ?? target?.Clone();
            LadderUnitFormat _format = LadderUnitModel.Formats[(int)_cunit.InstType];
            string _value;
            string _tempin = _sr?.TempIn ?? tempin ?? "LW_T";
            string _tempout = _sr?.TempOut ?? tempout ?? "LW_T";
            // The ST layout is transit-in, then the arguments, with no transit-out, so one extra
            // slot is needed.
            if (_format == null || _format.Formats.Count() < unit.Args.Count() + 1)
                return ToUnitAIn(unit, lda?.Args[0]?.ToString() ?? _tempin, _tempout);
            // On failure, the load instruction's raw first argument is passed to the fallback as
            // transit-in.
            if (lda != null && !project.Remap(lda.Args[0], _format.Formats.FirstOrDefault(), out _tempin))
                return ToUnitAIn(unit, lda.Args[0].ToString(), _tempout);
            _cunit.Args.Add(_tempin);
            for (int i = 0; i < unit.Args.Count(); ++i)
            {
                // Argument i goes to slot i + 1, after transit-in.
                if (!project.Remap(unit.Args[i], _format.Formats[i + 1], out _value))
                    return ToUnitAIn(unit, _tempin, _tempout);
                _cunit.Args.Add(_value);
            }
            return _cunit;
        }

        /// <summary>
        /// 转换输出前置修饰指令
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public virtual KVSConvertNetwork ToPrevOut(KVSConvertProject project, KVSUnit unit)
        {
            // The four modifier hooks and ToMain return no network in this base class.
            return null;
        }

        /// <summary>
        /// 转换输入前置修饰指令
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public virtual KVSConvertNetwork ToPrevIn(KVSConvertProject project, KVSUnit unit)
        {
            return null;
        }

        /// <summary>
        /// 转换输出后置修饰指令
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public virtual KVSConvertNetwork ToNextOut(KVSConvertProject project, KVSUnit unit)
        {
            return null;
        }

        /// <summary>
        /// 转换输入后置修饰指令
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public virtual KVSConvertNetwork ToNextIn(KVSConvertProject project, KVSUnit unit)
        {
            return null;
        }

        /// <summary>
        /// 转换主体指令
        /// </summary>
        /// <returns></returns>
        public virtual KVSConvertNetwork ToMain(KVSConvertProject project, KVSUnit unit)
        {
            return null;
        }

        /// <summary>
        /// 获取指令列的上下文
        /// </summary>
        /// <param name="project"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public virtual KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            // The base remap creates no context; KVSFuncMacroRemap and KVSUnitFuncRemap override
            // this to return a context flagged for their needs.
            return null;
        }
    }
}
