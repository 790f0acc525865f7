using System.IO;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 选择汇合：从XStart列横向汇入所属步所在行XEnd列的一条支路，条件Expr成立时经这条支路转入该步
    /// </summary>
    public class SFCOrMergeModel
    {
        private SFCUnitModel parent;
        private int xstart;
        private int xend;
        private SFCExprModel expr;

        public SFCOrMergeModel(SFCUnitModel _parent, int _xstart, int _xend, string _expr)
        {
            parent = _parent;
            xstart = _xstart;
            xend = _xend;
            expr = new SFCExprModel(_expr);
        }

        /// <summary>汇合进入的步</summary>
        public SFCUnitModel Parent { get { return parent; } }
        public int XStart { get { return xstart; } }
        public int XEnd { get { return xend; } }
        /// <summary>经这条支路汇合的条件</summary>
        public SFCExprModel Expr
        {
            get { return expr; }
            set { expr = value ?? new SFCExprModel(string.Empty); }
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(xstart);
            writer.Write(xend);
            writer.Write(expr.Text);
        }

        public static SFCOrMergeModel Load(SFCUnitModel parent, BinaryReader reader)
        {
            int xs = reader.ReadInt32();
            int xe = reader.ReadInt32();
            return new SFCOrMergeModel(parent, xs, xe, reader.ReadString());
        }
    }
}
