using System.Collections.Generic;

namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>
    /// KVS 指令的一个操作数。Code 低 8 位是软元件区（或常数类型），高位是标志：256 为 Z 变址、768 为变址、2048 为位号；
    /// Offset 低 32 位是编号（R/CR/MR/LR 按 通道*16+位 编码），高 32 位是位号或变址号。
    /// </summary>
    public class KVSArg
    {
        #region 静态
        /// <summary>软元件区与常数类型的名称</summary>
        private static readonly Dictionary<int, string> codenames = new Dictionary<int, string>
        {
            { 0, "R" }, { 1, "CR" }, { 2, "T" }, { 3, "C" }, { 4, "CTH" }, { 5, "CTC" },
            { 6, "DM" }, { 7, "CM" }, { 8, "TM" }, { 17, "MR" }, { 18, "LR" }, { 23, "EM" },
            { 25, "FM" }, { 27, "B" }, { 28, "W" },
            { 10, "#" }, { 11, "#" }, { 12, "$" }, { 13, "#" }, { 14, "$" }, { 15, "#" }, { 42, "#" },
        };
        /// <summary>常数的类型码：10、11、13 十进制，12、14 十六进制，15 单精度，42 双精度</summary>
        private static readonly HashSet<int> constcodes = new HashSet<int> { 10, 11, 12, 13, 14, 15, 42 };
        /// <summary>位软元件区</summary>
        private static readonly HashSet<int> bitcodes = new HashSet<int> { 0, 1, 17, 18, 27 };
        /// <summary>按通道*16+位编码的区</summary>
        private static readonly HashSet<int> channelcodes = new HashSet<int> { 0, 1, 17, 18 };

        /// <summary>
        /// Flag bits are masked off first, so a flagged R operand still names as R. An unknown area
        /// gives "?" and its number, e.g. "?99".
        /// </summary>
        public static string GetCodeName(ushort code)
        {
            string name;
            return codenames.TryGetValue(code & 0xFF, out name) ? name : string.Format("?{0}", code & 0xFF);
        }

        /// <summary>按区名取得区码，未知的区返回 -1</summary>
        public static int GetCode(string name)
        {
            // Constant codes are skipped because "#" and "$" each belong to several codes. The
            // remaining names are unique, so the first match is the only one.
            foreach (var kv in codenames)
                if (kv.Value == name && !constcodes.Contains(kv.Key)) return kv.Key;
            return -1;
        }
        #endregion

        public KVSArg(KVSUnit _parent)
        {
            parent = _parent;
        }

        /// <summary>名称操作数（宏调用的模块名），不是软元件</summary>
        public KVSArg(KVSUnit _parent, string _name) : this(_parent)
        {
            name = _name;
        }

        #region 属性
        private KVSUnit parent;
        private string name;
        public bool IsName { get { return name != null; } }
        public KVSUnit Parent { get { return parent; } }
        public ushort Code { get; set; }
        public ulong Offset { get; set; }
        public ushort CodeBase { get { return (ushort)(Code & 0xFF); } }
        public ushort CodeMask { get { return (ushort)(Code & 0xFF00); } }
        public uint OffsetBase { get { return (uint)(Offset & 0xFFFFFFFF); } }
        public uint OffsetMask { get { return (uint)(Offset >> 32); } }
        public bool IsConst { get { return constcodes.Contains(CodeBase); } }
        /// <summary>原软元件是否为位区（作字使用时占16位）</summary>
        public bool IsOriginBit { get { return bitcodes.Contains(CodeBase); } }
        /// <summary>本操作数的数量格式（由所属指令的格式与位置决定）</summary>
        public KVSArgFormat Format
        {
            get
            {
                if (parent == null) return null;
                // IndexOf matches by reference. A copy that is not in parent.Args gets -1, and
                // with it only the plain word width.
                int id = parent.Args.IndexOf(this);
                // The low 3 bits of Row are the suffix, which decides whether each operand is one
                // or two words.
                return parent.Format?.GetArgFormat(id, parent.Row & 0x07);
            }
        }
        public string Text { get { return ToString(); } }
        #endregion

        public KVSArg Clone()
        {
            return new KVSArg(parent, name) { Code = Code, Offset = Offset };
        }

        public override string ToString()
        {
            // The field is read through this. because the local declared below shadows it.
            if (IsName) return this.name;
            string name = GetCodeName(Code);
            if (IsConst)
            {
                switch (CodeBase)
                {
                    case 12: return string.Format("${0:X4}", OffsetBase);
                    case 14: return string.Format("${0:X8}", OffsetBase);
                    case 15: return "#" + ValueConverter.UIntToFloat(OffsetBase);
                    // Only the double type reads all 64 bits of Offset. The other constant types
                    // use the low 32.
                    case 42: return "#" + ValueConverter.Int64ToDouble((long)Offset);
                    // Decimal constants print the low 32 bits as signed, so 0xFFFFFFFF shows as
                    // #-1.
                    default: return "#" + (int)OffsetBase;
                }
            }
            string text;
            // Channel areas print the channel, then the bit in two digits: offset 79 is R415. B
            // and W print their number in hex.
            if (channelcodes.Contains(CodeBase))
                text = string.Format("{0}{1}{2:D2}", name, OffsetBase >> 4, OffsetBase & 15);
            else if (CodeBase == 27 || CodeBase == 28)
                text = string.Format("{0}{1:X}", name, OffsetBase);
            else
                text = string.Format("{0}{1}", name, OffsetBase);
            // 2048 is tested first. 768 is tested before 256 because 768 includes the 256 bit;
            // swapping them would print an index as ":Z".
            if ((Code & 2048) != 0)
                text = string.Format("{0}.{1}", text, OffsetMask);
            else if ((Code & 768) == 768)
                text = string.Format("{0}:{1}", text, OffsetMask);
            else if ((Code & 256) != 0)
                text = string.Format("{0}:Z{1}", text, OffsetMask);
            return text;
        }
    }
}
