/*
 * Holds the conversion bookkeeping for one KVS instruction. This covers the source instruction,
 * the variables, timers and counters it needs, and whether it needs a UNIT FUNC or FUNC MACRO,
 * with the level and numbers involved. Each used value, timer and counter keeps a reference to the
 * context that owns it, and its Unit property follows that link to the source instruction.
 * KVSUnitRemapUsedValueFormat describes a variable's type, scope flags, name and description, and
 * KVSUnitRemapUsedValue pairs such a format with a concrete name and value. Remaps such as
 * KVSUnitFuncRemap create the context in GetContext and set the flags they need.
 */
using System;
using System.Collections.Generic;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSUnitRemapContext
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_parent"></param>
        public KVSUnitRemapContext(Utility.Files.KVS.KVSUnit _parent)
        {
            // Starts with empty lists and both UNIT FUNC flags cleared; the level, the numbers,
            // UnitFunc and the FUNC MACRO flag keep their defaults of zero, null and false.
            parent = _parent;
            usedvalues = new List<KVSUnitRemapUsedValue>();
            usedtimers = new List<KVSUnitRemapUsedTimer>();
            usedcounters = new List<KVSUnitRemapUsedCounter>();
            isneedunitfunc = false;
            isneedunitfuncunique = false;
        }

        /// <summary>
        /// 父代码
        /// </summary>
        private Utility.Files.KVS.KVSUnit parent;

        public Utility.Files.KVS.KVSUnit Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// 使用的变量列表
        /// </summary>
        private List<KVSUnitRemapUsedValue> usedvalues;

        public List<KVSUnitRemapUsedValue> UsedValues
        {
            get { return usedvalues; }
            // The setter replaces the list reference itself, so code still holding the previous
            // list no longer sees what is added here, and a null makes later reads return null.
            set { usedvalues = value; }
        }

        /// <summary>
        /// 使用的定时器列表
        /// </summary>
        private List<KVSUnitRemapUsedTimer> usedtimers;

        public List<KVSUnitRemapUsedTimer> UsedTimers
        {
            get { return usedtimers; }
            set { usedtimers = value; }
        }

        /// <summary>
        /// 使用的计数器列表
        /// </summary>
        private List<KVSUnitRemapUsedCounter> usedcounters;

        public List<KVSUnitRemapUsedCounter> UsedCounters
        {
            get { return usedcounters; }
            set { usedcounters = value; }
        }

        /// <summary>
        /// 使用UNIT FUNC的标志位
        /// </summary>
        private bool isneedunitfunc;

        public bool IsNeedUnitFunc
        {
            // KVSUnitFuncRemap sets this flag in its GetContext.
            get { return isneedunitfunc; }
            set { isneedunitfunc = value; }
        }

        /// <summary>
        /// 使用UNIT FUNC的唯一性标志位
        /// </summary>
        private bool isneedunitfuncunique;

        public bool IsNeedUnitFuncUnique
        {
            get { return isneedunitfuncunique; }
            set { isneedunitfuncunique = value; }
        }

        /// <summary>
        /// UNIT FUNC深度
        /// </summary>
        private ushort unitfunclevel;

        public ushort UnitFuncLevel
        {
            get { return unitfunclevel; }
            set { unitfunclevel = value; }
        }

        /// <summary>
        /// UNIT FUNC使用特定的序号
        /// </summary>
        private uint unitfuncflag;

        public uint UnitFuncFlag
        {
            get { return unitfuncflag; }
            set { unitfuncflag = value; }
        }

        /// <summary>
        /// 使用的UNIT FUNC
        /// </summary>
        private KVSConvertUnitFunc unitfunc;

        public KVSConvertUnitFunc UnitFunc
        {
            get { return unitfunc; }
            set { unitfunc = value; }
        }

        /// <summary>
        /// 使用FUNC MACRO的标志位
        /// </summary>
        private bool isneedfuncmacro;

        public bool IsNeedFuncMacro
        {
            // KVSFuncMacroRemap sets this flag in its GetContext.
            get { return isneedfuncmacro; }
            set { isneedfuncmacro = value; }
        }

        /// <summary>
        /// FUNC MACRO 所用序号
        /// </summary>
        private uint funcmacroflag;

        public uint FuncMacroFlag
        {
            get { return funcmacroflag; }
            set { funcmacroflag = value; }
        }
    }

    /// <summary>
    /// Describes a variable that a remap needs: its value type, the IsTemporary, IsLocal and
    /// IsSequence flags, and a default name and description.
    /// </summary>
    public class KVSUnitRemapUsedValueFormat
    {
        /// <summary>
        /// 值类型
        /// </summary>
        private ValueModel.Types valuetype;

        public ValueModel.Types ValueType
        {
            get { return valuetype; }
            set { valuetype = value; }
        }

        /// <summary>
        /// 是否为临时变量
        /// </summary>
        private bool istemporary;

        public bool IsTemporary
        {
            get { return istemporary; }
            set { istemporary = value; }
        }

        /// <summary>
        /// 是否为局部变量
        /// </summary>
        private bool islocal;

        public bool IsLocal
        {
            get { return islocal; }
            set { islocal = value; }
        }

        /// <summary>
        /// 是否为顶序变量
        /// </summary>
        private bool issequence;

        public bool IsSequence
        {
            get { return issequence; }
            set { issequence = value; }
        }

        /// <summary>
        /// 变量名
        /// </summary>
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 变量描述
        /// </summary>
        private string description;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }
    }

    /// <summary>
    /// A variable used by one context, pairing its format with the name and value chosen for it.
    /// </summary>
    public class KVSUnitRemapUsedValue
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_format"></param>
        public KVSUnitRemapUsedValue(KVSUnitRemapContext _parent, KVSUnitRemapUsedValueFormat _format)
        {
            // Both references are fixed here, since Format and Parent have no setters.
            parent = _parent;
            format = _format;
        }

        /// <summary>
        /// 格式
        /// </summary>
        private KVSUnitRemapUsedValueFormat format;

        public KVSUnitRemapUsedValueFormat Format
        {
            get { return format; }
        }

        /// <summary>
        /// 所属上下文
        /// </summary>
        private KVSUnitRemapContext parent;

        public KVSUnitRemapContext Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// 变量名
        /// </summary>
        private string name;

        public string Name
        {
            // An explicitly assigned name wins; otherwise the format's name is used, and the
            // result is null when neither exists.
            get { return name ?? format?.Name; }
            set { name = value; }
        }

        /// <summary>
        /// 变量值
        /// </summary>
        private string value;

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// 所属代码
        /// </summary>
        public Utility.Files.KVS.KVSUnit Unit
        {
            // Follows the owning context to its source instruction, and returns null when there is
            // no context.
            get { return parent?.Parent; }
        }
    }

    /// <summary>
    /// A timer needed by one context, with its type, the value assigned to it and the name of its
    /// done bit.
    /// </summary>
    public class KVSUnitRemapUsedTimer
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_type"></param>
        public KVSUnitRemapUsedTimer(KVSUnitRemapContext _parent, KVSUnitRemapUsedTimerType _type)
        {
            // Parent and Type are fixed at construction; Value and Bit stay null until assigned.
            parent = _parent;
            type = _type;
        }

        /// <summary>
        /// 父上下文
        /// </summary>
        private KVSUnitRemapContext parent;

        public KVSUnitRemapContext Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// 计时器类型
        /// </summary>
        private KVSUnitRemapUsedTimerType type;

        public KVSUnitRemapUsedTimerType Type
        {
            get { return type; }
        }

        /// <summary>
        /// 定时器的值
        /// </summary>
        private string value;

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// 定时器完成的位置量名
        /// </summary>
        private string bit;

        public string Bit
        {
            get { return bit; }
            set { bit = value; }
        }

        /// <summary>
        /// 所属代码
        /// </summary>
        public Utility.Files.KVS.KVSUnit Unit
        {
            get { return parent?.Parent; }
        }
    }

    /// <summary>
    /// Counter counterpart of KVSUnitRemapUsedTimer, with the same fixed parent and type and the
    /// same assignable value and bit names.
    /// </summary>
    public class KVSUnitRemapUsedCounter
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_type"></param>
        public KVSUnitRemapUsedCounter(KVSUnitRemapContext _parent, KVSUnitRemapUsedCounterType _type)
        {
            parent = _parent;
            type = _type;
        }

        /// <summary>
        /// 父上下文
        /// </summary>
        private KVSUnitRemapContext parent;

        public KVSUnitRemapContext Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// 计数器类型
        /// </summary>
        private KVSUnitRemapUsedCounterType type;

        public KVSUnitRemapUsedCounterType Type
        {
            get { return type; }
        }

        /// <summary>
        /// 计数器的值
        /// </summary>
        private string value;

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// 计数器完成的位置量名
        /// </summary>
        private string bit;

        public string Bit
        {
            get { return bit; }
            set { bit = value; }
        }

        /// <summary>
        /// 所属代码
        /// </summary>
        public Utility.Files.KVS.KVSUnit Unit
        {
            get { return parent?.Parent; }
        }
    }
}
