using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 顺控图的只读视图
    /// </summary>
    public interface ISFCLadderModel
    {
        /// <summary>图中的单元</summary>
        IEnumerable<ISFCUnitModel> SFCUnits { get; }
    }
}
