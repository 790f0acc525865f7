using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 凸轮开关指令CAM：计数器到达表中各目标值时置位或复位对应地址，计数到最大值后从头开始
    /// </summary>
    public class CAMModel : LadderUnitModel
    {
        public CAMModel(LadderNetworkModel _parent) : base(_parent, Types.CAM)
        {
            // The limit is a single DWord operand named MAX, owned by this unit.
            MaxTarget = new ValueModel(this, new ValueFormat("MAX", ValueModel.Types.DWord));
            Elements = new List<CAMElement>();
        }

        /// <summary>计数的最大值</summary>
        public ValueModel MaxTarget { get; private set; }
        /// <summary>
        /// Table rows, in order; the list starts empty.
        /// </summary>
        public IList<CAMElement> Elements { get; private set; }
    }
}
