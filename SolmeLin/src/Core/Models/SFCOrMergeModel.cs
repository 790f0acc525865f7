using System.IO;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 选择汇合：从XStart列横向汇入所属步所在行XEnd列的一条支路，条件Expr成立时经这条支路转入该步。
    /// 列与条件的存取同选择分支
    /// </summary>
    public class SFCOrMergeModel : SFCOrBranchModel
    {
        public SFCOrMergeModel(SFCUnitModel _parent, int _xstart, int _xend, string _expr)
            : base(_parent, _xstart, _xend, _expr)
        {
        }

        /// <summary>
        /// This hides the base Load so that merges read back as SFCOrMergeModel. The byte layout is
        /// the same as a branch's.
        /// </summary>
        public static new SFCOrMergeModel Load(SFCUnitModel parent, BinaryReader reader)
        {
            int xs = reader.ReadInt32();
            int xe = reader.ReadInt32();
            return new SFCOrMergeModel(parent, xs, xe, reader.ReadString());
        }
    }
}
