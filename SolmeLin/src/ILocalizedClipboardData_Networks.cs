using System.Collections.Generic;
using SolmeLin.Core.Models;

namespace SolmeLin
{
    /// <summary>
    /// 程序网络的剪贴板数据
    /// </summary>
    public interface ILocalizedClipboardData_Networks : ILocalizedClipboardData_Ladder
    {
        /// <summary>网络所在（或粘贴到）的程序</summary>
        ILadderDiagramModel Diagram { get; }
        /// <summary>
        /// The copied networks, covering NStart to NEnd inclusive.
        /// </summary>
        IEnumerable<ILadderNetworkModel> Networks { get; }
        /// <summary>复制的第一个网络的序号</summary>
        int NStart { get; }
        /// <summary>复制的最后一个网络的序号</summary>
        int NEnd { get; }
    }
}
