using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>
    /// KVS 指令表：转换器的映射表、不支持指令表与代码中用到的指令代码、助记符和累加器关系。
    /// </summary>
    public class KVSUnitFormat
    {
        #region 指令表
        /// <summary>
        /// Field initializers run before the static constructor, so both tables exist when Add is
        /// called.
        /// </summary>
        private static readonly Dictionary<ushort, KVSUnitFormat> formats = new Dictionary<ushort, KVSUnitFormat>();
        private static readonly Dictionary<string, KVSUnitFormat> names = new Dictionary<string, KVSUnitFormat>();

        /// <summary>
        /// The order of the Add calls does not affect lookup; All sorts by code.
        /// </summary>
        static KVSUnitFormat()
        {
            // 触点、线圈与程序控制
            Add(0, "LD"); Add(1, "LDB"); Add(6, "LDP"); Add(7, "LDF"); Add(57350, "RISE"); Add(57351, "FALL");
            Add(12, "BLD"); Add(13, "BLDB");
            Add(36, "OUT"); Add(37, "OUB"); Add(38, "SET"); Add(39, "RES"); Add(40, "KEEP");
            Add(41, "DIFU"); Add(42, "DIFD"); Add(43, "ONDL"); Add(44, "OFDL"); Add(45, "SHOT"); Add(47, "ALT");
            Add(48, "BOUT"); Add(49, "BOUB"); Add(50, "BSET"); Add(51, "BRES");
            Add(52, "TMR"); Add(53, "TMH"); Add(54, "TMS"); Add(55, "C"); Add(57344, "OUTC"); Add(57, "UDC");
            Add(57347, "NOT"); Add(57348, "MEP"); Add(57349, "MEF"); Add(57345, "NOP"); Add(57346, "NOPB");
            Add(68, "SFT"); Add(70, "STG"); Add(71, "ENDH"); Add(72, "STP"); Add(73, "JMP"); Add(74, "ENDS");
            Add(75, "W-ON"); Add(76, "W-OFF"); Add(77, "W-UE"); Add(78, "W-DE");
            Add(79, "MC"); Add(80, "MCR"); Add(81, "CALL"); Add(57624, "ECALL"); Add(84, "FOR"); Add(85, "NEXT"); Add(86, "BREAK");
            Add(57600, "CON"); Add(57614, "CONB"); Add(57601, "GOTO"); Add(57602, "LABEL"); Add(57623, "SCJ");
            Add(57604, "MCALL"); Add(57605, "MSTRT"); Add(57606, "MEND"); Add(57607, "MDSTRT"); Add(57608, "MDSTOP");
            Add(57615, "DI"); Add(57616, "EI");
            // 程序段：子程序结束、主程序结束、子程序、中断程序
            Add(60, "RET"); Add(61, "END"); Add(82, "SBN"); Add(173, "INT");
            // 累加器运算
            Add(18, "ADD", KVSUnitKind.In); Add(19, "REM", KVSUnitKind.In); Add(20, "MOD", KVSUnitKind.In);
            Add(21, "DIV", KVSUnitKind.In); Add(22, "MUL", KVSUnitKind.In); Add(23, "SUB", KVSUnitKind.In);
            Add(88, "LDA", KVSUnitKind.LD); Add(89, "STA", KVSUnitKind.ST);
            // 数据处理（带 KVSUnitKind 的经累加器：映射类重写 ToUnitIn/ToUnitST，或目标比操作数多出入、出两格）
            Add(87, "MOV"); Add(91, "BMOV"); Add(92, "FMOV", KVSUnitKind.None, 2);
            Add(93, "BIN"); Add(57856, "PMOV", KVSUnitKind.None, 2); Add(58195, "BYLMOV"); Add(58196, "BYBMOV");
            Add(94, "NEG"); Add(95, "ABS"); Add(96, "XCH"); Add(97, "COM"); Add(98, "INC"); Add(99, "DEC");
            Add(100, "ROOT", KVSUnitKind.In); Add(57897, "POW", KVSUnitKind.In); Add(101, "CMP", KVSUnitKind.ST); Add(102, "ZCMP", KVSUnitKind.ST);
            Add(103, "ANDA", KVSUnitKind.In); Add(104, "ORA", KVSUnitKind.In); Add(105, "EORA", KVSUnitKind.In); Add(57857, "ENRA", KVSUnitKind.In); Add(106, "COMA", KVSUnitKind.In); Add(107, "SWAP", KVSUnitKind.In);
            Add(108, "SRA", KVSUnitKind.In); Add(109, "SLA", KVSUnitKind.In); Add(57907, "SR"); Add(57908, "SL"); Add(110, "BCNT"); Add(111, "BCNTB");
            Add(57860, "RRA", KVSUnitKind.In); Add(57861, "RLA", KVSUnitKind.In);
            // 不支持的指令（只列出，不转换）
            Add(57356, "TMU"); Add(58, "UDT"); Add(56, "ITVL"); Add(69, "MEMSW"); Add(90, "TMIN"); Add(152, "HKEY"); Add(170, "HSP");
        }

        /// <summary>
        /// A repeated code or name silently replaces the earlier entry in that one table, leaving
        /// the other table pointing at the old format.
        /// </summary>
        private static void Add(ushort code, string name, KVSUnitKind kind = KVSUnitKind.None, int countid = -1)
        {
            var f = new KVSUnitFormat { Code = code, Name = name, Kind = kind, countid = countid };
            formats[code] = f;
            names[name] = f;
        }

        /// <summary>按代码取得指令格式，未知代码（占位符、脚本列、连线）返回 null</summary>
        public static KVSUnitFormat Get(ushort code)
        {
            KVSUnitFormat f;
            return formats.TryGetValue(code, out f) ? f : null;
        }

        /// <summary>按助记符取得指令格式，未知返回 null</summary>
        public static KVSUnitFormat Get(string name)
        {
            KVSUnitFormat f;
            return names.TryGetValue(name, out f) ? f : null;
        }

        /// <summary>
        /// Sorted on every access, not cached.
        /// </summary>
        public static IEnumerable<KVSUnitFormat> All { get { return formats.Values.OrderBy(f => f.Code); } }
        #endregion

        private int countid;
        public ushort Code { get; private set; }
        public string Name { get; private set; }
        public KVSUnitKind Kind { get; private set; }

        /// <summary>
        /// 第 id 个操作数的数量格式：32 位后缀（.D .L .F）的操作数各占两个字；
        /// 带个数参数的指令，个数参数之前的最后一个操作数（目标）占用 个数 倍。
        /// </summary>
        public KVSArgFormat GetArgFormat(int id, int suffix)
        {
            // Suffixes .D, .L and .F (2–4), and any higher value, give two words. .U and .S give
            // one.
            int width = suffix >= 2 ? 2 : 1;
            // Only formats added with a count index reach this branch; the default -1 never does.
            // FMOV.D, for example, gives operand 1 CountBase 0, CountID 2 and CountFactor 2.
            if (countid > 0 && id == countid - 1)
                return new KVSArgFormat { CountBase = 0, CountID = countid, CountFactor = width };
            return new KVSArgFormat { CountBase = width };
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
