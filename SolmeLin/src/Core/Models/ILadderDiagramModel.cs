using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 一个梯形图程序（剪贴板等只读的使用者看到的部分）
    /// </summary>
    public interface ILadderDiagramModel : IModel
    {
        /// <summary>程序名</summary>
        string Name { get; }
        /// <summary>程序中的网络</summary>
        IList<LadderNetworkModel> Children { get; }
    }
}
