using System.Collections.Generic;

namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>
    /// KVS 梯形图中的一个单元（指令）。Row 的低 3 位是后缀（0 .U、1 .S、2 .D、3 .L、4 .F），高 4 位是方式。
    /// </summary>
    public class KVSUnit
    {
        /// <summary>指令占用多格时，后面各格的占位符代码</summary>
        public const ushort PlaceHolderCode = 0xFFFE;
        /// <summary>脚本列的代码</summary>
        public const ushort ScriptCode = 0xFF;

        public KVSUnit(KVSLadder _parent, ushort _code)
        {
            parent = _parent;
            // Code is set only here, so a unit's instruction never changes.
            Code = _code;
        }

        private KVSLadder parent;
        private List<KVSArg> args = new List<KVSArg>();

        public KVSLadder Parent { get { return parent; } }
        public ushort Code { get; private set; }
        /// <summary>
        /// Row &amp; 7 is the suffix; a value of 2 or more makes each operand two words.
        /// </summary>
        public byte Row { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public List<KVSArg> Args { get { return args; } }
        /// <summary>指令格式，占位符与脚本列没有格式</summary>
        public KVSUnitFormat Format { get { return KVSUnitFormat.Get(Code); } }
        /// <summary>从累加器读入并写回累加器的指令（前接 LDA、后接 STA）</summary>
        public bool IsIn { get { return Format?.Kind == KVSUnitKind.In; } }
        /// <summary>把结果放入累加器的指令（后接 STA）</summary>
        public bool IsLD { get { return Format?.Kind == KVSUnitKind.LD; } }
        /// <summary>从累加器取值的指令（前接 LDA）</summary>
        public bool IsST { get { return Format?.Kind == KVSUnitKind.ST; } }

        public override string ToString()
        {
            // Unknown codes print as their number.
            return string.Format("{0} {1}", Format?.Name ?? Code.ToString(), string.Join(" ", args));
        }
    }
}
