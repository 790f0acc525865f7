using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 梯形图的一个网络（剪贴板等只读的使用者看到的部分）
    /// </summary>
    public interface ILadderNetworkModel
    {
        /// <summary>在程序中的序号</summary>
        int ID { get; }
        /// <summary>网络中的单元</summary>
        IEnumerable<LadderUnitModel> Children { get; }
    }
}
