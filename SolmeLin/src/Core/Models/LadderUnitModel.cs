using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 梯形图中的一个元件（指令、横线或竖线），带各操作数
    /// </summary>
    public partial class LadderUnitModel : ILadderUnitModel
    {
        #region 成员变量
        private LadderNetworkModel parent;
        private Types type;
        private int x;
        private int y;
        private bool isrisingedge;
        private List<ValueModel> children;
        #endregion

        #region 构造
        /// <summary>
        /// 构造一个指令，操作数为空
        /// </summary>
        /// <param name="_parent">所属网络</param>
        /// <param name="_type">指令类型</param>
        public LadderUnitModel(LadderNetworkModel _parent, Types _type)
        {
            // NONAME (-1) and numbers beyond the table are rejected. Padded numbers inside the
            // table are accepted and carry the unused format.
            if ((int)_type < 0 || (int)_type >= Formats.Length)
                throw new ArgumentOutOfRangeException("_type", _type, "not an instruction");
            parent = _parent;
            type = _type;
            // One empty operand per format entry, so a fresh unit already has the right operand
            // count.
            children = Formats[(int)_type].Formats.Select(f => new ValueModel(this, f)).ToList();
        }

        /// <summary>
        /// 新建一个指令
        /// </summary>
        public static LadderUnitModel Create(LadderNetworkModel parent, Types type)
        {
            // The subclass is tried first so that types with extra data keep it.
            return CreateKind(parent, type) ?? new LadderUnitModel(parent, type);
        }

        /// <summary>
        /// 从数据流中读取一个指令（Save写入的格式）
        /// </summary>
        public static LadderUnitModel Create(LadderNetworkModel parent, BinaryReader reader)
        {
            // The type comes first because it decides which subclass Create builds; the virtual
            // Load then reads the rest, including any subclass data. The check is against
            // Formats.Length, so padded numbers still load.
            int t = reader.ReadInt32();
            if (t < 0 || t >= Formats.Length)
                throw new InvalidDataException(string.Format("Unknown instruction type {0}", t));
            LadderUnitModel unit = Create(parent, (Types)t);
            unit.Load(reader);
            return unit;
        }
        #endregion

        #region 属性
        public LadderNetworkModel Parent { get { return parent; } }
        public Types Type { get { return type; } }
        public LadderUnitFormat Format { get { return Formats[(int)type]; } }
        public Shapes Shape { get { return Format.Shape; } }
        /// <summary>这种指令是否可用</summary>
        public virtual bool IsUsed { get { return Format.IsUsed; } }
        /// <summary>列坐标</summary>
        public int X { get { return x; } set { x = value; } }
        /// <summary>行坐标</summary>
        public int Y { get { return y; } set { y = value; } }
        /// <summary>是否上升沿执行（指令名加P），只有允许的指令能设为true</summary>
        public bool IsRisingEdge
        {
            get { return isrisingedge; }
            // True is dropped silently for instructions that do not allow a rising edge. Load goes
            // through this setter, so a saved flag is re-checked too.
            set { isrisingedge = value && Format.CanRisingEdge; }
        }
        /// <summary>指令表中的指令名，连线为空</summary>
        public string InstName
        {
            // For example, MOV with the flag set reads MOVP; lines keep an empty name even if the
            // flag is set.
            get { return Format.Name.Length == 0 ? string.Empty : isrisingedge ? Format.Name + "P" : Format.Name; }
        }
        /// <summary>操作数</summary>
        public IList<ValueModel> Children { get { return children.AsReadOnly(); } }
        /// <summary>可以加注释的操作数（软元件，不含常数和名称）</summary>
        public IEnumerable<ValueModel> CommentableChildren
        {
            get { return children.Where(v => v.Base != ValueModel.Bases.INVALID && v.Base != ValueModel.Bases.Constant && v.Base != ValueModel.Bases.Error); }
        }
        /// <summary>操作数的文本；设置时按Parse(value, true, true)解析</summary>
        public string[] InstArgs
        {
            get { return children.Select(v => v.Text).ToArray(); }
            // Forced and partial, so the setter never throws for bad or missing text.
            set { Parse(value, true, true); }
        }
        /// <summary>是否带脉冲表（打印时在附录中列出）</summary>
        public virtual bool IsPLSTable
        {
            get
            {
                switch (type)
                {
                    case Types.TBL:
                    case Types.ZRNR:
                    case Types.POLYLINE:
                    case Types.ECAM:
                    case Types.HSCS:
                    case Types.CAM:
                        return true;
                    default:
                        return false;
                }
            }
        }
        #endregion

        #region 解析
        /// <summary>
        /// 按操作数文本设置本指令的操作数
        /// </summary>
        /// <param name="args">操作数文本，按格式的顺序</param>
        /// <param name="isforce">不合法的文本也保留（作为错误的操作数显示），否则抛出FormatException</param>
        /// <param name="ispartial">允许缺少操作数（少给或为空的保留为空），否则缺少时抛出FormatException</param>
        public void Parse(string[] args, bool isforce = false, bool ispartial = false)
        {
            // Null is taken as no operands.
            args = args ?? new string[0];
            LadderUnitFormat fmt = Format;
            int count = fmt.Formats.Count;
            // A variable format takes as many operands as are given, and the extra ones reuse the
            // last operand format. For example, two formats and four args give formats [0], [1],
            // [1], [1].
            if (fmt.IsVariable && args.Length > count) count = args.Length;
            // With isforce, a fixed format keeps its count, so surplus args are dropped rather
            // than reported.
            if (args.Length > count && !isforce)
                throw new FormatException(string.Format("{0}: {1} arguments given, {2} expected", fmt.Name, args.Length, count));
            var formats = Enumerable.Range(0, count).Select(i => i < fmt.Formats.Count ? fmt.Formats[i] : fmt.Formats[fmt.Formats.Count - 1]);
            Parse(formats.ToArray(), args, isforce, ispartial);
        }

        /// <summary>
        /// 按C函数的参数设置函数调用的操作数：函数名，然后每个参数一个操作数（类型由参数类型决定）。
        /// 不合法的文本保留，缺少的参数保留为空。
        /// </summary>
        /// <param name="func">被调用的函数</param>
        /// <param name="args">参数文本</param>
        /// <param name="_type">调用指令的类型</param>
        public void Parse(FuncModel func, string[] args, Types _type)
        {
            // This check runs before type is changed. Only instructions whose first operand is a
            // name (Invalid) can carry a function call.
            if (Formats[(int)_type].Formats.Count == 0 || Formats[(int)_type].Formats[0].Type != ValueModel.Types.Invalid)
                throw new ArgumentException("not a function call instruction", "_type");
            type = _type;
            var formats = new List<ValueFormat> { Format.Formats[0] };
            for (int i = 0; i < func.ArgCount; i++)
                formats.Add(LadderUnitFormat.CreateValueFormat(func.ArgNames[i], func.ArgTypes[i], i + 1));
            var texts = new List<string> { func.Name };
            // Args past func.ArgCount are dropped, and missing ones stay empty.
            texts.AddRange(args ?? new string[0]);
            Parse(formats.ToArray(), texts.ToArray(), true, true);
        }

        /// <summary>
        /// A new list is built and swapped in at the end, so a FormatException leaves the old
        /// operands in place and skips the modify notice.
        /// </summary>
        private void Parse(ValueFormat[] formats, string[] args, bool isforce, bool ispartial)
        {
            var values = new List<ValueModel>();
            for (int i = 0; i < formats.Length; i++)
            {
                var value = new ValueModel(this, formats[i]);
                // Null and whitespace-only entries count as missing.
                string text = i < args.Length ? args[i]?.Trim() : null;
                if (string.IsNullOrEmpty(text))
                {
                    if (!ispartial)
                        throw new FormatException(string.Format("{0}: {1} is missing", Format.Name, formats[i].FullName));
                }
                else if (formats[i].Type == ValueModel.Types.Invalid)
                {
                    // 名称（标号、子程序名、原文）不作为软元件解析
                    value.Text = text;
                }
                else
                {
                    string error = value.Assert(text);
                    // A write-only operand cannot be a constant, even when the text itself parses.
                    if (error == null && formats[i].IsWrite && !formats[i].IsRead && value.Base == ValueModel.Bases.Constant)
                        error = string.Format("{0}: {1} cannot be written", Format.Name, text);
                    if (error != null)
                    {
                        if (!isforce) throw new FormatException(error);
                        // A fresh value holding only the text, so nothing from the failed Assert
                        // remains.
                        value = new ValueModel(this, formats[i]) { Text = text };
                    }
                }
                values.Add(value);
            }
            children = values;
            // Parent may be null; then no modify notice is sent.
            parent?.InvokeModify();
        }

        /// <summary>
        /// 解析一行指令，如“LD X0”、“MOV D0 D1”、“TON TV0 K10”；指令名后加P为上升沿执行
        /// </summary>
        /// <exception cref="FormatException">指令名未知，或操作数不合法</exception>
        public static LadderUnitModel Parse(LadderNetworkModel parent, string line)
        {
            // Runs of spaces or tabs separate words; no other characters do.
            string[] words = (line ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) throw new FormatException("empty instruction");
            Types t;
            bool isrising = false;
            // The full word is tried first, so names ending in P, such as LDP or PLS, resolve to
            // their own instruction rather than to a rising-edge form.
            if (!TypeOfNames.TryGetValue(words[0], out t))
            {
                string name = words[0];
                // Otherwise a final P in either case is stripped, and accepted only when the rest
                // is a name whose format allows a rising edge. A lone "P" is rejected. For
                // example, "movp" gives MOV with the flag if MOV allows it.
                if (!(name.Length > 1 && char.ToUpperInvariant(name[name.Length - 1]) == 'P'
                    && TypeOfNames.TryGetValue(name.Substring(0, name.Length - 1), out t) && Formats[(int)t].CanRisingEdge))
                    throw new FormatException(string.Format("unknown instruction {0}", name));
                isrising = true;
            }
            LadderUnitModel unit = Create(parent, t);
            unit.IsRisingEdge = isrising;
            // Strict parsing: any missing or invalid operand throws.
            unit.Parse(words.Skip(1).ToArray());
            return unit;
        }
        #endregion

        #region 保存/读取
        /// <summary>
        /// 格式：类型、X、Y、上升沿、操作数个数、各操作数文本
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            // The order must match Create(reader) followed by Load; the type is read by Create,
            // not by Load.
            writer.Write((int)type);
            writer.Write(x);
            writer.Write(y);
            writer.Write(isrisingedge);
            writer.Write(children.Count);
            foreach (ValueModel value in children)
                writer.Write(value.Text ?? string.Empty);
        }

        /// <summary>
        /// 读取类型之后的部分（见Save），保存时不合法的操作数照原样恢复
        /// </summary>
        public virtual void Load(BinaryReader reader)
        {
            x = reader.ReadInt32();
            y = reader.ReadInt32();
            IsRisingEdge = reader.ReadBoolean();
            var texts = new string[reader.ReadInt32()];
            for (int i = 0; i < texts.Length; i++)
                texts[i] = reader.ReadString();
            // Forced and partial, so text that was invalid when saved comes back as an error
            // operand instead of failing the load.
            Parse(texts, true, true);
        }
        #endregion

        public override string ToString()
        {
            // Lines have an empty InstName, so their string starts with a space.
            return string.Join(" ", new[] { InstName }.Concat(children.Select(v => v.Text)));
        }
    }
}
