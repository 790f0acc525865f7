using System.Collections.Generic;
using SolmeLin.Core.Models;

namespace SolmeLin
{
    /// <summary>
    /// 功能块图的剪贴板数据：一组网络或一个网络中的一组单元
    /// </summary>
    public interface ILocalizedClipboardData_FBD : ILocalizedClipboardData
    {
        IFBDDiagramModel Diagram { get; }
        /// <summary>单元所在（或粘贴到）的网络，复制网络时为空</summary>
        IFBDNetworkModel Network { get; }
        /// <summary>
        /// Used when whole networks are copied; Units is used when units within Network are copied.
        /// </summary>
        IEnumerable<IFBDNetworkModel> Networks { get; }
        IEnumerable<IFBDUnitModel> Units { get; }
    }
}
