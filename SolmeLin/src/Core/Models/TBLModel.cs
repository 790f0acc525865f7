using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 脉冲表指令TBL：按表中各段依次输出脉冲
    /// </summary>
    public class TBLModel : LadderUnitModel
    {
        /// <summary>脉冲数是相对当前位置还是绝对位置</summary>
        public enum Modes { Relative, Absolute }

        public TBLModel(LadderNetworkModel _parent) : base(_parent, Types.TBL)
        {
            // A new table is relative and has no segments.
            Mode = Modes.Relative;
            // The list is only ever replaced here, so callers edit it in place.
            Elements = new List<TBLElement>();
        }

        public Modes Mode { get; set; }
        /// <summary>表中各段，按执行顺序</summary>
        public IList<TBLElement> Elements { get; private set; }
    }
}
