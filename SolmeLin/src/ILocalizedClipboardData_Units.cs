using System.Collections.Generic;
using SolmeLin.Core.Models;

namespace SolmeLin
{
    /// <summary>
    /// 语句单元的剪贴板数据
    /// </summary>
    public interface ILocalizedClipboardData_Units : ILocalizedClipboardData_Ladder
    {
        /// <summary>单元所在（或粘贴到）的网络</summary>
        ILadderNetworkModel Network { get; }
        IEnumerable<ILadderUnitModel> Units { get; }
        /// <summary>
        /// The copied area runs from XStart to XEnd and from YStart to YEnd.
        /// </summary>
        int XStart { get; }
        int XEnd { get; }
        int YStart { get; }
        int YEnd { get; }
    }
}
