using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 指令的一个操作数：软元件地址或常数。可接受的写法（不区分大小写）：
    /// X10、D100、CV5、SM0 普通软元件，X/Y的地址为八进制（X10即第8点，Offset为8）；
    /// D100V1、K16M0Z2 经V/Z变址；K16M0、K32X0 位组合，K后是位数1~32；
    /// D10.F 字中的一位（0~F，也接受10~15），Offset为 字地址*16+位；
    /// K100、K-5、K1.5、H1F 十进制、浮点、十六进制常数。
    /// </summary>
    public class ValueModel : IValueModel
    {
        #region 枚举

        /// <summary>
        /// 软元件类型。数值是NameOfBases的下标并写入文件，不可改变；
        /// 名称即文本前缀，供Enum.ToString拼出X10等名称，所以不设别名。
        /// </summary>
        public enum Bases
        {
            /// <summary>
            /// Each value indexes NameOfBases, and Array.IndexOf on that array maps a prefix back
            /// to its value. Members and entries must therefore stay in the same order. Members
            /// with an empty entry cannot be parsed from text.
            /// </summary>
            INVALID, X, Y, M, S, C, T, D, CV, TV, AI, AO, V, Z, SD, SM,
            /// <summary>扩展站的输入/输出，没有文本写法</summary>
            XStation, YStation,
            /// <summary>常数，K为十进制（可带小数），H为十六进制</summary>
            Constant,
            /// <summary>文本无法解析的操作数，保留原文显示</summary>
            Error,
            /// <summary>模式切换，不是软元件</summary>
            ModeChange,
        }

        /// <summary>
        /// 数据类型。数值写入文件（监视曲线），不可改变。各处的不同写法是同一含义的别名：
        /// 一个switch里同时出现的写法不能是别名（ValueStory、KVSConvertProject、BitWordWriteCommand）。
        /// </summary>
        public enum Types
        {
            Invalid = 0,
            /// <summary>位</summary>
            Bit = 1,
            /// <summary>16位字</summary>
            Word = 2,
            /// <summary>16位无符号数</summary>
            UWord = 3,
            /// <summary>32位有符号双字</summary>
            DWord = 4,
            /// <summary>32位无符号双字</summary>
            UDWord = 5,
            /// <summary>16位，按十六进制显示</summary>
            Hex = 6,
            /// <summary>32位，按十六进制显示</summary>
            DHex = 7,
            /// <summary>16位BCD码</summary>
            BCD = 8,
            /// <summary>32位浮点</summary>
            Float = 9,
            /// <summary>16位有符号数（监视曲线的读法）</summary>
            SHORT = 10,
            /// <summary>32位BCD码（监视曲线的读法）</summary>
            DUINT = 11,
            /// <summary>通讯元件类别：线圈、触点、输入输出点、链接位（位）</summary>
            Coil = 12, Contact = 13, IO = 14, LinkB = 15,
            /// <summary>通讯元件类别：模拟量、常数、位使能、位寄存器、链接寄存器（字）</summary>
            Analog = 16, Constant = 17, BitEnable = 18, BitReg = 19, LinkReg = 20,

            /// <summary>
            /// Aliases share the value of their target. Enum.ToString on an aliased value may
            /// return any of its names, and Enum.Parse accepts all of them.
            /// </summary>
            BOOL = Bit, Bool = Bit, Boolean = Bit, ABIT = Bit, Discrete = Bit, InputLink = Bit,
            WORD = Word, W = Word, BoolLw = Word, Temporary = Word,
            UWORD = UWord, UINT = UWord, Unsigned = UWord,
            DWORD = DWord, DoubleWord = DWord, LONG = DWord, Long = DWord, INT = DWord,
            ULONG = UDWord, UDINT = UDWord, Double = UDWord, INT32 = UDWord,
            VSHORT = Hex,
            INT16 = BCD,
            FLOAT = Float, Proto = Float,
        }

        #endregion

        #region 静态表

        /// <summary>各软元件类型的文本前缀，以(int)Bases为下标</summary>
        public static readonly string[] NameOfBases =
        {
            "", "X", "Y", "M", "S", "C", "T", "D", "CV", "TV", "AI", "AO", "V", "Z", "SD", "SM",
            "", "", "K", "", "",
        };
        /// <summary>输入输出点，地址按八进制书写</summary>
        public static readonly HashSet<Bases> IOBases = new HashSet<Bases> { Bases.X, Bases.Y };
        /// <summary>位软元件</summary>
        public static readonly HashSet<Bases> BitBases = new HashSet<Bases> { Bases.X, Bases.Y, Bases.M, Bases.S, Bases.C, Bases.T, Bases.SM };
        /// <summary>字软元件</summary>
        public static readonly HashSet<Bases> WordBases = new HashSet<Bases> { Bases.D, Bases.CV, Bases.TV, Bases.AI, Bases.AO, Bases.V, Bases.Z, Bases.SD };
        /// <summary>可按位取用的字软元件（D10.F）</summary>
        public static readonly HashSet<Bases> WordBitBases = new HashSet<Bases> { Bases.D, Bases.AI, Bases.AO, Bases.V, Bases.Z };
        /// <summary>可组合成字的位软元件（K16M0）</summary>
        public static readonly HashSet<Bases> BitWordBases = new HashSet<Bases> { Bases.X, Bases.Y, Bases.M, Bases.S };
        /// <summary>占两个字的整数类型</summary>
        public static readonly HashSet<Types> DoubleWordTypes = new HashSet<Types> { Types.DWord, Types.UDWord, Types.DHex, Types.DUINT };
        /// <summary>浮点类型（占两个字）</summary>
        public static readonly HashSet<Types> FloatTypes = new HashSet<Types> { Types.Float };

        /// <summary>
        /// Float is last, and GetTypes drops it for bit groups.
        /// </summary>
        private static readonly Types[] wordtypes = { Types.Word, Types.UWord, Types.DWord, Types.UDWord, Types.Hex, Types.DHex, Types.BCD, Types.Float };

        /// <summary>
        /// 该类型软元件可选的读取方式：位软元件为位，可组合的再加上整数类型；
        /// 字软元件为各字类型，可按位取用的再加上位
        /// </summary>
        public static IEnumerable<Types> GetTypes(Bases bas)
        {
            // X, Y, M and S are also in BitBases, and the word-bit types are also in WordBases, so
            // the narrower sets must be tested first. M gives Bit plus seven integer types, C
            // gives only Bit, and D gives the eight word types plus Bit.
            if (BitWordBases.Contains(bas)) return new[] { Types.Bit }.Concat(wordtypes.Where(t => !FloatTypes.Contains(t)));
            if (BitBases.Contains(bas)) return new[] { Types.Bit };
            if (WordBitBases.Contains(bas)) return wordtypes.Concat(new[] { Types.Bit });
            if (WordBases.Contains(bas)) return wordtypes;
            return new Types[0];
        }

        /// <summary>位：位软元件（可变址）或字中的一位</summary>
        public static readonly ValueRegex VerifyBitRegex4 = new ValueRegex(
            @"^(?:(?:X|Y|M|SM|S|C|T)\d+(?:[VZ]\d+)?|(?:D|AI|AO|V|Z)\d+\.(?:1[0-5]|[0-9A-F]))$",
            "X/Y/M/S/C/T/SM（可加V/Z变址），或字的位如D0.F");
        /// <summary>字：字软元件（可变址）</summary>
        public static readonly ValueRegex VerifyWordRegex1 = new ValueRegex(
            @"^(?:D|CV|TV|AI|AO|V|Z|SD)\d+(?:[VZ]\d+)?$",
            "D/CV/TV/AI/AO/V/Z/SD（可加V/Z变址）");
        /// <summary>字：字软元件、K1~K16位组合（可变址），或16位常数</summary>
        public static readonly ValueRegex VerifyWordRegex4 = new ValueRegex(
            @"^(?:(?:D|CV|TV|AI|AO|V|Z|SD)\d+|K(?:1[0-6]|[1-9])(?:X|Y|M|S)\d+)(?:[VZ]\d+)?$|^(?:K[+-]?\d+|H[0-9A-F]{1,4})$",
            "D/CV/TV/AI/AO/V/Z/SD、K1~K16位组合（可加V/Z变址），或常数K/H");
        /// <summary>双字：字软元件、K1~K32位组合（可变址），或32位常数</summary>
        public static readonly ValueRegex VerifyDoubleWordRegex3 = new ValueRegex(
            @"^(?:(?:D|CV|TV|AI|AO|V|Z|SD)\d+|K(?:3[0-2]|[12]\d|[1-9])(?:X|Y|M|S)\d+)(?:[VZ]\d+)?$|^(?:K[+-]?\d+(?:\.\d+)?|H[0-9A-F]{1,8})$",
            "D/CV/TV/AI/AO/V/Z/SD、K1~K32位组合（可加V/Z变址），或常数K/H");

        /// <summary>软元件的完整语法，长的前缀在前</summary>
        private static readonly Regex addressregex = new Regex(
            @"^(?:K(?<size>\d{1,2})(?<base>X|Y|M|S)(?<ofs>\d+)|(?<base>CV|TV|AI|AO|SD|SM|X|Y|M|S|C|T|D|V|Z)(?<ofs>\d+))(?:(?<intra>[VZ])(?<iofs>\d+))?$"
            + @"|^(?<base>D|AI|AO|V|Z)(?<ofs>\d+)\.(?<bit>1[0-5]|[0-9A-F])$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// This is tried before addressregex, so K100 is a constant, while K4M0 fails here and is
        /// read as a bit group. An exponent is accepted, e.g. K1E3.
        /// </summary>
        private static readonly Regex constregex = new Regex(
            @"^(?:K(?<k>[+-]?\d+(?:\.\d+)?(?:E[+-]?\d+)?)|H(?<h>[0-9A-F]{1,8}))$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        #endregion

        #region 成员变量
        private LadderUnitModel parent;
        private ValueFormat format;
        private string text;
        private Bases bas;
        private int offset;
        /// <summary>位组合的位数，不是位组合时为0</summary>
        private int size;
        private bool iswordbit;
        private Bases intra;
        private int intraoffset;
        private ValueStore store;
        #endregion

        /// <summary>
        /// 构造，格式给出初始文本时按它解析
        /// </summary>
        /// <param name="_parent">所属指令，可为null</param>
        /// <param name="_format">格式</param>
        public ValueModel(LadderUnitModel _parent, ValueFormat _format)
        {
            parent = _parent;
            format = _format;
            // Every parse starts from a cleared state. If the default text fails, the operand
            // stays INVALID with empty text.
            Reset(Bases.INVALID, string.Empty);
            if (!string.IsNullOrEmpty(format?.DefaultText)) Assert(format.DefaultText);
        }

        #region 属性
        public LadderUnitModel Parent { get { return parent; } }
        public ValueFormat Format { get { return format; } }
        public Bases Base { get { return bas; } }
        /// <summary>地址；字的位为 字地址*16+位；常数为其整数值（浮点为IEEE位模式）</summary>
        public int Offset { get { return offset; } }
        /// <summary>变址寄存器（V/Z），不变址时为INVALID</summary>
        public Bases Intra { get { return intra; } }
        public int IntraOffset { get { return intraoffset; } }
        /// <summary>是否字中的一位，如D10.F</summary>
        public bool IsWordBit { get { return iswordbit; } }
        /// <summary>是否16位以内的位组合，如K16M0</summary>
        public bool IsBitWord { get { return size > 0 && size <= 16; } }
        /// <summary>是否超过16位的位组合，如K32M0</summary>
        public bool IsBitDoubleWord { get { return size > 16; } }
        /// <summary>X/Y的地址128（八进制200）起、AI/AO的地址100起属于扩展模块</summary>
        public bool IsExtend
        {
            get
            {
                // Offset for X and Y is already the decimal value of the octal address, so X200
                // gives 128.
                switch (bas)
                {
                    case Bases.X:
                    case Bases.Y: return offset >= 128;
                    case Bases.AI:
                    case Bases.AO: return offset >= 100;
                    default: return false;
                }
            }
        }
        /// <summary>
        /// 数据类型：位软元件和字的位为位；其它取格式的类型，格式为位或未定时为字
        /// （超过16位的位组合为双字）
        /// </summary>
        public Types Type
        {
            get
            {
                // Unparsed operands report the format's type.
                if (bas == Bases.INVALID || bas == Bases.Error) return format?.Type ?? Types.Invalid;
                if (iswordbit || (size == 0 && BitBases.Contains(bas))) return Types.Bit;
                Types t = format?.Type ?? Types.Invalid;
                // A bit group under a Bit or untyped format reads as a word. K32M0 under a Word
                // format becomes DWord.
                if (t == Types.Invalid || t == Types.Bit) t = Types.Word;
                if (IsBitDoubleWord && !DoubleWordTypes.Contains(t) && !FloatTypes.Contains(t)) t = Types.DWord;
                return t;
            }
        }
        /// <summary>占用的位数：位为1，位组合为其位数，双字和浮点为32，其它字为16</summary>
        public int Size
        {
            get
            {
                if (bas == Bases.INVALID || bas == Bases.Error) return 0;
                // A bit group reports its own width even when Type says DWord, e.g. K24M0 gives
                // 24.
                if (size > 0) return size;
                Types t = Type;
                if (t == Types.Bit) return 1;
                return DoubleWordTypes.Contains(t) || FloatTypes.Contains(t) ? 32 : 16;
            }
        }
        /// <summary>文本，设置时解析；无法解析的文本保留为Error类型</summary>
        public string Text
        {
            get { return text; }
            set
            {
                // Blank text clears the operand. Text that fails Assert is kept trimmed, but in
                // its original case, as an Error operand that replaces the previous parse. On
                // success, Assert has already set every field.
                if (string.IsNullOrWhiteSpace(value))
                    Reset(Bases.INVALID, string.Empty);
                else if (Assert(value) != null)
                    Reset(Bases.Error, value.Trim());
            }
        }
        public string ShowText { get { return text.Length > 0 ? text : "???"; } }
        /// <summary>
        /// 监视值：软元件由监视方绑定（地址改变时解除），常数为一个只带数值、不属于软元件的值
        /// </summary>
        public ValueStore Store { get { return store; } set { store = value; } }
        /// <summary>注释，来自所属工程软元件表中的基软元件（D0V0、K4M0、D10.3取D0、M0、D10的注释）</summary>
        public string Comment { get { return parent?.Parent?.Parent?.Parent?.ValueManager[ValueManager.GetName(bas, iswordbit ? offset >> 4 : offset)].Comment ?? string.Empty; } }
        #endregion

        #region 解析

        /// <summary>
        /// 校验文本：合法时按它设置本操作数并返回null，否则不作改变并返回错误信息
        /// </summary>
        public string Assert(string _text)
        {
            // Text is upper-cased before pattern matching and parsing, so format patterns need
            // only upper-case letters.
            string t = (_text ?? string.Empty).Trim().ToUpperInvariant();
            if (t.Length == 0) return "操作数为空";
            string name = format?.FullName ?? "操作数";
            // An empty pattern list skips this check. The format's own description takes
            // precedence over the patterns' descriptions.
            if (format != null && format.Regexs.Count > 0 && !format.Regexs.Any(r => r.IsMatch(t)))
                return string.Format("{0}不是有效的{1}，应为{2}", t, name, format.Description
                    ?? string.Join("；", format.Regexs.Select(r => (r as ValueRegex)?.Description ?? r.ToString())));
            Types ftype = format?.Type ?? Types.Invalid;
            bool f32 = DoubleWordTypes.Contains(ftype) || FloatTypes.Contains(ftype);
            // fint marks a non-float integer format, and f32 marks a 32-bit one. An Invalid or Bit
            // format is neither, so it accepts any 32-bit or float constant.
            bool fint = ftype != Types.Invalid && ftype != Types.Bit && !FloatTypes.Contains(ftype);

            Match m = constregex.Match(t);
            if (m.Success)
            {
                object value;
                int ofs;
                if (m.Groups["h"].Success)
                {
                    uint u = uint.Parse(m.Groups["h"].Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
                    // A 16-bit integer format accepts H0 to HFFFF. Other formats take up to eight
                    // hex digits.
                    if (fint && !f32 && u > 0xFFFF) return string.Format("{0}超出16位的范围", t);
                    value = u;
                    // Values above int.MaxValue wrap, so HFFFFFFFF is stored as offset -1.
                    ofs = unchecked((int)u);
                }
                else
                {
                    string k = m.Groups["k"].Value;
                    long l;
                    // This fails for decimals, exponents and integers too large for long, which
                    // all fall to the float branch.
                    if (long.TryParse(k, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                    {
                        // The overall range is K-2147483648 to K4294967295. A 16-bit integer
                        // format allows K-32768 to K65535, covering both signed and unsigned
                        // readings.
                        if (l < int.MinValue || l > uint.MaxValue || (fint && !f32 && (l < short.MinValue || l > ushort.MaxValue)))
                            return string.Format("{0}超出{1}的范围", t, fint && !f32 ? "16位" : "32位");
                        if (format?.Range != null && (l < format.Range.Start || l >= format.Range.End))
                            return string.Format("{0}应在K{1}~K{2}之间", t, format.Range.Start, format.Range.End - 1);
                        value = l;
                        ofs = unchecked((int)l);
                    }
                    else
                    {
                        float f;
                        // Integer formats reject any non-integer, including an integer too large
                        // for long.
                        if (fint) return string.Format("{0}需要整数常数", name);
                        if (!float.TryParse(k, NumberStyles.Float, CultureInfo.InvariantCulture, out f) || float.IsInfinity(f))
                            return string.Format("{0}超出浮点数的范围", t);
                        value = f;
                        // Offset holds the IEEE bits, e.g. K1.5 gives 0x3FC00000.
                        ofs = BitConverter.ToInt32(BitConverter.GetBytes(f), 0);
                    }
                }
                // Reset clears the store, so the new store must be assigned after it. Constants
                // keep the normalized input text, e.g. k+5 becomes K+5, not K5.
                Reset(Bases.Constant, t);
                offset = ofs;
                // Type is read after Reset, so it reflects a Constant base: the format's type, or
                // Word for an untyped or Bit format.
                store = new ValueStore(null, Type, Bases.INVALID, 0, 0) { Value = value };
                return null;
            }

            m = addressregex.Match(t);
            if (!m.Success) return string.Format("无法识别的操作数{0}", t);
            // Captured prefixes are never empty, so IndexOf finds their unique entry.
            Bases b = (Bases)Array.IndexOf(NameOfBases, m.Groups["base"].Value);
            int o, s = 0, bit = -1, io = 0;
            Bases ib = Bases.INVALID;
            // X and Y addresses are octal: X17 gives 15, and X18 fails.
            if (!TryParseNumber(m.Groups["ofs"].Value, IOBases.Contains(b) ? 8 : 10, out o))
                return IOBases.Contains(b) ? string.Format("{0}的地址应为八进制", t) : string.Format("{0}的地址过大", t);
            if (m.Groups["size"].Success)
            {
                // The pattern allows two digits, so K0M0 and K40M0 are rejected here.
                s = int.Parse(m.Groups["size"].Value, CultureInfo.InvariantCulture);
                if (s < 1 || s > 32) return string.Format("{0}的位数应为1~32", t);
            }
            if (m.Groups["bit"].Success)
            {
                string g = m.Groups["bit"].Value;
                // Two characters are read as decimal 10 to 15, and one character as hex, so D10.10
                // and D10.A are the same bit.
                bit = g.Length == 2 ? int.Parse(g, CultureInfo.InvariantCulture) : int.Parse(g, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
                // This guard runs before the shift so that o << 4 cannot overflow.
                if (o > (int.MaxValue >> 4)) return string.Format("{0}的地址过大", t);
                // D10.A gives 10*16+10 = 170.
                o = (o << 4) | bit;
            }
            if (m.Groups["intra"].Success)
            {
                ib = (Bases)Array.IndexOf(NameOfBases, m.Groups["intra"].Value);
                // The index register's number is always decimal.
                if (!TryParseNumber(m.Groups["iofs"].Value, 10, out io)) return string.Format("{0}的变址过大", t);
            }
            Reset(b, string.Empty);
            offset = o;
            size = s;
            iswordbit = bit >= 0;
            intra = ib;
            intraoffset = io;
            // Text is rebuilt in canonical form: x010 becomes X10, and d10.10 becomes D10.A.
            text = Compose();
            return null;
        }

        /// <summary>按各部分拼出规范文本，X/Y的地址写成八进制</summary>
        private string Compose()
        {
            // The bit is always written as one hex digit.
            if (iswordbit) return string.Format("{0}{1}.{2:X}", NameOfBases[(int)bas], offset >> 4, offset & 15);
            string s = string.Format("{0}{1}{2}", size > 0 ? "K" + size : string.Empty, NameOfBases[(int)bas],
                IOBases.Contains(bas) ? Convert.ToString(offset, 8) : offset.ToString(CultureInfo.InvariantCulture));
            return intra == Bases.INVALID ? s : string.Format("{0}{1}{2}", s, NameOfBases[(int)intra], intraoffset);
        }

        private void Reset(Bases _bas, string _text)
        {
            bas = _bas;
            text = _text;
            offset = 0;
            size = 0;
            iswordbit = false;
            intra = Bases.INVALID;
            intraoffset = 0;
            // The store is dropped too, so a reparsed operand has no monitored value until one is
            // bound.
            store = null;
        }

        /// <summary>按给定进制解析非负整数，含非法数字或超出int时失败</summary>
        private static bool TryParseNumber(string s, int radix, out int value)
        {
            long v = 0;
            value = 0;
            foreach (char c in s)
            {
                // Digits outside 0 to radix-1 fail, including non-ASCII digits that \d can match.
                int d = c - '0';
                if (d < 0 || d >= radix) return false;
                v = v * radix + d;
                // The check runs after every digit, so v stays far below the long limit and cannot
                // overflow.
                if (v > int.MaxValue) return false;
            }
            value = (int)v;
            return true;
        }

        #endregion

        public override string ToString()
        {
            return text;
        }
    }
}
