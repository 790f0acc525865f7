using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 一种指令的格式：指令名、分类、图形和各操作数的格式
    /// </summary>
    public class LadderUnitFormat
    {
        #region 操作数写法
        /// <summary>可写的位：Y/M/S/SM（可变址），或字的位</summary>
        private static readonly ValueRegex BitOutRegex = new ValueRegex(
            @"^(?:(?:Y|M|SM|S)\d+(?:[VZ]\d+)?|(?:D|AO|V|Z)\d+\.(?:1[0-5]|[0-9A-F]))$", "Y/M/S/SM（可加V/Z变址），或字的位如D0.F");
        /// <summary>可写的字/双字：字软元件或Y/M/S的位组合（可变址）</summary>
        private static readonly ValueRegex WordOutRegex = new ValueRegex(
            @"^(?:(?:D|CV|TV|AO|V|Z|SD)\d+|K(?:3[0-2]|[12]\d|[1-9])(?:Y|M|S)\d+)(?:[VZ]\d+)?$", "D/CV/TV/AO/V/Z/SD、Y/M/S的位组合（可加V/Z变址）");
        /// <summary>复位对象：可写的位，或计时器、计数器、字软元件</summary>
        private static readonly ValueRegex ResetRegex = new ValueRegex(
            @"^(?:(?:Y|M|SM|S|T|C|D|CV|TV|V|Z)\d+(?:[VZ]\d+)?|(?:D|V|Z)\d+\.(?:1[0-5]|[0-9A-F]))$", "Y/M/S/SM/T/C/D/CV/TV/V/Z（可加V/Z变址）");
        /// <summary>
        /// The patterns are anchored, so the whole operand must match. Y0 passes, but Y0V1 does
        /// not.
        /// </summary>
        private static readonly ValueRegex YRegex = new ValueRegex(@"^Y\d+$", "Y");
        /// <summary>
        /// The optional V accepts both T5 and TV5. CRegex treats C and CV the same way.
        /// </summary>
        private static readonly ValueRegex TRegex = new ValueRegex(@"^TV?\d+$", "T/TV");
        private static readonly ValueRegex CRegex = new ValueRegex(@"^CV?\d+$", "C/CV");
        private static readonly ValueRegex SRegex = new ValueRegex(@"^S\d+$", "S");

        /// <summary>
        /// 按“名称:代码”生成操作数格式。代码：B/b 位读/写，W/w 字读/写，D/d 双字读/写，F/f 浮点读/写，
        /// R 复位对象，Y 输出点，T 计时器（T或其当前值TV），C 计数器（C或其当前值CV），S 状态，N 名称文本（不校验，类型为Invalid）
        /// </summary>
        private static ValueFormat CreateValueFormat(string spec, int position)
        {
            // The spec must contain ':'. Otherwise IndexOf returns -1 and Substring throws.
            string name = spec.Substring(0, spec.IndexOf(':'));
            // Only the last character selects the format. An unknown code gives an Invalid type
            // with no regex.
            char code = spec[spec.Length - 1];
            switch (code)
            {
                // Uppercase codes pass (true, false) and lowercase codes pass (false, true),
                // matching read and write in the summary. T, C and S pass both.
                case 'B': return new ValueFormat(name, ValueModel.Types.Bit, true, false, position, new Regex[] { ValueModel.VerifyBitRegex4 });
                case 'b': return new ValueFormat(name, ValueModel.Types.Bit, false, true, position, new Regex[] { BitOutRegex });
                case 'R': return new ValueFormat(name, ValueModel.Types.Bit, false, true, position, new Regex[] { ResetRegex });
                case 'Y': return new ValueFormat(name, ValueModel.Types.Bit, false, true, position, new Regex[] { YRegex });
                case 'T': return new ValueFormat(name, ValueModel.Types.Bit, true, true, position, new Regex[] { TRegex });
                case 'C': return new ValueFormat(name, ValueModel.Types.Bit, true, true, position, new Regex[] { CRegex });
                case 'S': return new ValueFormat(name, ValueModel.Types.Bit, true, true, position, new Regex[] { SRegex });
                case 'W': return new ValueFormat(name, ValueModel.Types.Word, true, false, position, new Regex[] { ValueModel.VerifyWordRegex4 });
                case 'w': return new ValueFormat(name, ValueModel.Types.Word, false, true, position, new Regex[] { WordOutRegex });
                // The lowercase 'd' and 'f' reuse WordOutRegex, the same pattern as 'w'.
                case 'D': return new ValueFormat(name, ValueModel.Types.DWord, true, false, position, new Regex[] { ValueModel.VerifyDoubleWordRegex3 });
                case 'd': return new ValueFormat(name, ValueModel.Types.DWord, false, true, position, new Regex[] { WordOutRegex });
                case 'F': return new ValueFormat(name, ValueModel.Types.Float, true, false, position, new Regex[] { ValueModel.VerifyDoubleWordRegex3 });
                case 'f': return new ValueFormat(name, ValueModel.Types.Float, false, true, position, new Regex[] { WordOutRegex });
                default: return new ValueFormat(name, ValueModel.Types.Invalid, true, false, position);
            }
        }

        /// <summary>C函数参数类型对应的操作数格式（指针、整数按双字，short按字，float/double按浮点，bool按位）</summary>
        internal static ValueFormat CreateValueFormat(string name, string ctype, int position)
        {
            // A null type becomes empty and falls through to DWord.
            string t = (ctype ?? string.Empty).ToLowerInvariant();
            // Float types are checked before the others, so a type naming both float and bool is
            // treated as float.
            if (t.Contains("float") || t.Contains("double")) return CreateValueFormat(name + ":F", position);
            if (t.Contains("bool") || t.Contains("bit")) return CreateValueFormat(name + ":B", position);
            // && binds tighter than ||. Any "short" maps to word, and "word" maps to word only
            // when it is not "dword". For example, WORD gives W, while DWORD and uint32_t give D.
            if (t.Contains("short") || t.Contains("word") && !t.Contains("dword")) return CreateValueFormat(name + ":W", position);
            return CreateValueFormat(name + ":D", position);
        }
        #endregion

        #region 成员变量
        private LadderUnitModel.Types type;
        private string name;
        private LadderUnitModel.Outlines outline;
        private LadderUnitModel.Shapes shape;
        private ReadOnlyCollection<ValueFormat> formats;
        private bool isvariable;
        private bool isused;
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_type">指令类型</param>
        /// <param name="_name">指令名（指令表中的写法），连线为空</param>
        /// <param name="_outline">分类</param>
        /// <param name="_shape">图形</param>
        /// <param name="_args">操作数，空格分隔的“名称:代码”；以“...”结尾时最后一项可重复任意次</param>
        public LadderUnitFormat(LadderUnitModel.Types _type, string _name, LadderUnitModel.Outlines _outline, LadderUnitModel.Shapes _shape, string _args = "")
        {
            type = _type;
            name = _name;
            outline = _outline;
            shape = _shape;
            // Runs of spaces are ignored, and an empty string gives no operands.
            var specs = _args.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
            // "..." counts only as the last token. For example, "S:W D:w ..." gives two formats
            // and marks the format variable.
            isvariable = specs.Count > 0 && specs[specs.Count - 1] == "...";
            if (isvariable) specs.RemoveAt(specs.Count - 1);
            // Positions are the indices after "..." has been removed, so they run from 0 with no
            // gaps.
            formats = new ReadOnlyCollection<ValueFormat>(specs.Select((s, i) => CreateValueFormat(s, i)).ToArray());
            // AUXILIAR formats start as unused and all others as used. The setter can change this
            // later.
            isused = outline != LadderUnitModel.Outlines.AUXILIAR;
        }

        #region 属性
        public LadderUnitModel.Types Type { get { return type; } }
        public string Name { get { return name; } }
        public LadderUnitModel.Outlines Outline { get { return outline; } }
        public LadderUnitModel.Shapes Shape { get { return shape; } }
        /// <summary>各操作数的格式（可重复的指令为至少要有的操作数，最后一项可重复）</summary>
        public IList<ValueFormat> Formats { get { return formats; } }
        /// <summary>操作数个数是否可变（最后一项可重复）</summary>
        public bool IsVariable { get { return isvariable; } }
        /// <summary>是否可用（程序树列出、可以输入），宿主模式下中断与间接类指令不可用</summary>
        public bool IsUsed { get { return isused; } set { isused = value; } }
        /// <summary>
        /// 是否可改为上升沿执行（指令名后加P）：数据处理类的方框指令
        /// </summary>
        public bool CanRisingEdge
        {
            get
            {
                // Only the HorizontalLineWithWord shape qualifies, and only in the outlines listed
                // below.
                if (shape != LadderUnitModel.Shapes.HorizontalLineWithWord) return false;
                switch (outline)
                {
                    case LadderUnitModel.Outlines.COMPARE:
                    case LadderUnitModel.Outlines.CONVERT:
                    case LadderUnitModel.Outlines.LOGIC:
                    case LadderUnitModel.Outlines.MOVE:
                    case LadderUnitModel.Outlines.FLOAT:
                    case LadderUnitModel.Outlines.INTEGER:
                    case LadderUnitModel.Outlines.SHIFT:
                    case LadderUnitModel.Outlines.REALTIME:
                    case LadderUnitModel.Outlines.STRING:
                        return true;
                    default:
                        return false;
                }
            }
        }
        /// <summary>用法说明，如“MOV S D”</summary>
        public string Describe
        {
            get
            {
                // For example, name MOV with operands S and D gives "MOV S D". A variable format
                // adds "..." at the end.
                var parts = new List<string> { name };
                parts.AddRange(formats.Select(f => f.Name));
                if (isvariable) parts.Add("...");
                return string.Join(" ", parts);
            }
        }
        #endregion

        public override string ToString()
        {
            return Describe;
        }
    }
}
