using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD元件的种类：图形、大小和引脚表。基本元件是静态字段，指令方框在ListOfPT中按梯形图指令类型排列。
    /// </summary>
    public class FBDUnitType : IFBDUnitType
    {
        #region 成员变量
        private Enum_FBDUnitType e;
        private string name;
        private Enum_FBDUnitShape shape;
        private LadderUnitModel.Types pt;
        private int width;
        private int height;
        private List<FBDValueFormat> items;
        #endregion

        /// <summary>
        /// Every kind starts 1×1. Gate, Column and Box raise the height afterwards.
        /// </summary>
        private FBDUnitType(Enum_FBDUnitType _e, string _name, Enum_FBDUnitShape _shape, LadderUnitModel.Types _pt)
        {
            e = _e;
            name = _name;
            shape = _shape;
            pt = _pt;
            width = 1;
            height = 1;
            items = new List<FBDValueFormat>();
        }

        #region 属性
        public Enum_FBDUnitType E { get { return e; } }
        public string Name { get { return name; } }
        public Enum_FBDUnitShape Shape { get { return shape; } }
        /// <summary>对应的梯形图指令，没有时为NONAME</summary>
        public LadderUnitModel.Types PT { get { return pt; } }
        /// <summary>新建元件的列数</summary>
        public int Width { get { return width; } }
        /// <summary>新建元件的行数</summary>
        public int Height { get { return height; } }
        /// <summary>引脚表</summary>
        public IList<FBDValueFormat> Items { get { return items.AsReadOnly(); } }

        /// <summary>
        /// Instruction boxes are the only kind that is not base.
        /// </summary>
        public bool IsBase()
        {
            return e != Enum_FBDUnitType.PT;
        }
        #endregion

        #region 种类表
        public static readonly FBDUnitType AND;
        public static readonly FBDUnitType OR;
        public static readonly FBDUnitType HLINE;
        public static readonly FBDUnitType VLINE;
        /// <summary>基本元件（触点、线圈、与、或、连线）</summary>
        public static readonly IList<FBDUnitType> ListOfBase;
        /// <summary>指令方框，以(int)LadderUnitModel.Types为下标</summary>
        public static readonly IList<FBDUnitType> ListOfPT;

        /// <summary>
        /// ListOfBase order is the two gates, the two lines, then the contact and coil columns.
        /// </summary>
        static FBDUnitType()
        {
            AND = Gate(Enum_FBDUnitType.AND, "&");
            OR = Gate(Enum_FBDUnitType.OR, ">=1");
            // Lines use the Left shape, so IsLinkLeft treats every row they cover as linked.
            HLINE = new FBDUnitType(Enum_FBDUnitType.HLINE, string.Empty, Enum_FBDUnitShape.Left, LadderUnitModel.Types.NONAME);
            VLINE = new FBDUnitType(Enum_FBDUnitType.VLINE, string.Empty, Enum_FBDUnitShape.Left, LadderUnitModel.Types.NONAME);
            var list = new List<FBDUnitType> { AND, OR, HLINE, VLINE };
            // 触点和线圈：上行是软元件，中行左进右出，下行是第二操作数（如SET的n）
            list.Add(Column(Enum_FBDUnitType.BigEqual, LadderUnitModel.Types.LD));
            list.Add(Column(Enum_FBDUnitType.BigGreater, LadderUnitModel.Types.LDI));
            list.Add(Column(Enum_FBDUnitType.BigUnEqual, LadderUnitModel.Types.LDDI));
            list.Add(Column(Enum_FBDUnitType.Up, LadderUnitModel.Types.LDP));
            list.Add(Column(Enum_FBDUnitType.Down, LadderUnitModel.Types.LDF));
            list.Add(Column(Enum_FBDUnitType.Touch, LadderUnitModel.Types.OUT));
            list.Add(Column(Enum_FBDUnitType.RStrigger, LadderUnitModel.Types.ORB_LD));
            list.Add(Column(Enum_FBDUnitType.Empty, LadderUnitModel.Types.SET));
            list.Add(Column(Enum_FBDUnitType.Backoff, LadderUnitModel.Types.RST));
            list.Add(Column(Enum_FBDUnitType.EmptyI, LadderUnitModel.Types.SETI));
            list.Add(Column(Enum_FBDUnitType.BackoffI, LadderUnitModel.Types.RSTI));
            ListOfBase = list.AsReadOnly();
            // Get indexes this list by (int)pt, so it relies on Formats[i] having Type i.
            ListOfPT = LadderUnitModel.Formats.Select(f => Box(f)).ToList().AsReadOnly();
        }

        private static FBDUnitType Gate(Enum_FBDUnitType e, string name)
        {
            // Two rows high: IN1 and IN2 on rows 0 and 1 at the left, OUT on row 0 at the right.
            var t = new FBDUnitType(e, name, Enum_FBDUnitShape.Right, LadderUnitModel.Types.NONAME) { height = 2 };
            t.items.Add(new FBDValueFormat(t, 0, "IN1", Enum_FBDValueIO.INPUT, 0, true, true));
            t.items.Add(new FBDValueFormat(t, 1, "IN2", Enum_FBDValueIO.INPUT, 1, true, true));
            t.items.Add(new FBDValueFormat(t, 2, "OUT", Enum_FBDValueIO.OUTPUT, 0, true, true));
            return t;
        }

        private static FBDUnitType Column(Enum_FBDUnitType e, LadderUnitModel.Types pt)
        {
            // pt must be a valid index into Formats.
            var fmt = LadderUnitModel.Formats[(int)pt];
            // Three rows: first operand on row 0, IN and OUT on row 1, second operand on row 2.
            var t = new FBDUnitType(e, fmt.Name, Enum_FBDUnitShape.Column, pt) { height = 3 };
            t.items.Add(new FBDValueFormat(t, 0, "IN", Enum_FBDValueIO.INPUT, 1, true, true));
            t.items.Add(new FBDValueFormat(t, 1, "OUT", Enum_FBDValueIO.OUTPUT, 1, true, true));
            // At most two operands are shown, on rows 0 and 2. They are neither routable nor link
            // pins, so they cannot be wired.
            for (int i = 0; i < fmt.Formats.Count && i < 2; i++)
                t.items.Add(new FBDValueFormat(t, 2 + i, fmt.Formats[i].Name,
                    fmt.Formats[i].IsWrite ? Enum_FBDValueIO.OUTPUT : Enum_FBDValueIO.INPUT, i * 2, false, false, i));
            return t;
        }

        /// <summary>
        /// 指令方框：第0行是指令名，第1行是EN和ENO，其后读的操作数在左、写的操作数在右
        /// </summary>
        private static FBDUnitType Box(LadderUnitFormat fmt)
        {
            var t = new FBDUnitType(Enum_FBDUnitType.PT, fmt.Name, Enum_FBDUnitShape.Right, fmt.Type);
            t.items.Add(new FBDValueFormat(t, 0, "EN", Enum_FBDValueIO.INPUT, 1, true, true));
            t.items.Add(new FBDValueFormat(t, 1, "ENO", Enum_FBDValueIO.EXEC, 1, true, true));
            int left = 2, right = 2;
            for (int i = 0; i < fmt.Formats.Count; i++)
            {
                ValueFormat vf = fmt.Formats[i];
                // Write-only operands go right. Read-only and read-write operands go left,
                // matching IsLeft.
                Enum_FBDValueIO io = !vf.IsRead ? Enum_FBDValueIO.OUTPUT : vf.IsWrite ? Enum_FBDValueIO.INOUTPUT : Enum_FBDValueIO.INPUT;
                // Rows 0 and 1 hold the name and EN/ENO, so each side counts from 2. For example,
                // two inputs and one output give left=4, right=3.
                int row = io == Enum_FBDValueIO.OUTPUT ? right++ : left++;
                // Pin id stays 2+i on either side, following operand order. Only bit operands can
                // be wired.
                t.items.Add(new FBDValueFormat(t, 2 + i, vf.Name, io, row, vf.Type == ValueModel.Types.Bit, true, i));
            }
            // Height is the longer side; with the example above, 4 rows.
            t.height = Math.Max(left, right);
            return t;
        }

        /// <summary>
        /// 按种类和指令找到元件种类（读取文件时用），找不到时抛出ArgumentException
        /// </summary>
        public static FBDUnitType Get(Enum_FBDUnitType e, LadderUnitModel.Types pt)
        {
            // PT kinds are found by bounds-checked index; base kinds by the first entry with that
            // enum.
            FBDUnitType t = e == Enum_FBDUnitType.PT
                ? ((int)pt >= 0 && (int)pt < ListOfPT.Count ? ListOfPT[(int)pt] : null)
                : ListOfBase.FirstOrDefault(b => b.e == e);
            if (t == null) throw new ArgumentException(string.Format("Unknown FBD unit type {0} {1}", e, pt));
            return t;
        }
        #endregion

        public override string ToString()
        {
            return name;
        }
    }
}
