using System.Collections.Generic;
using SolmeLin.Core.Models;

namespace SolmeLin
{
    /// <summary>
    /// 顺控单元的剪贴板数据
    /// </summary>
    public interface ILocalizedClipboardData_SFC : ILocalizedClipboardData
    {
        IEnumerable<ISFCUnitModel> SFCUnits { get; }
        /// <summary>单元所在（或粘贴到）的顺控图</summary>
        ISFCLadderModel SFCLadder { get; }
        /// <summary>
        /// Starting X and Y of the copied units in the chart.
        /// </summary>
        int XStart { get; }
        int YStart { get; }
    }
}
