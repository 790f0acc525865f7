using System.IO;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 选择分支：从所属步所在行的XStart列横向分到XEnd列的一条支路，条件Expr成立时走这条支路
    /// </summary>
    public class SFCOrBranchModel
    {
        private SFCUnitModel parent;
        private int xstart;
        private int xend;
        private SFCExprModel expr;

        public SFCOrBranchModel(SFCUnitModel _parent, int _xstart, int _xend, string _expr)
        {
            parent = _parent;
            xstart = _xstart;
            xend = _xend;
            // Check reports Expr.Error as a branch condition error.
            expr = new SFCExprModel(_expr);
        }

        /// <summary>分支所在的步</summary>
        public SFCUnitModel Parent { get { return parent; } }
        public int XStart { get { return xstart; } }
        public int XEnd { get { return xend; } }
        /// <summary>进入这条支路的条件</summary>
        public SFCExprModel Expr
        {
            get { return expr; }
            // Null is replaced by an empty condition, so Save can always write Expr.Text.
            set { expr = value ?? new SFCExprModel(string.Empty); }
        }

        public void Save(BinaryWriter writer)
        {
            // Load reads the fields in this order: start column, end column, condition text. A
            // change here needs the same change there.
            writer.Write(xstart);
            writer.Write(xend);
            writer.Write(expr.Text);
        }

        public static SFCOrBranchModel Load(SFCUnitModel parent, BinaryReader reader)
        {
            int xs = reader.ReadInt32();
            int xe = reader.ReadInt32();
            return new SFCOrBranchModel(parent, xs, xe, reader.ReadString());
        }
    }
}
