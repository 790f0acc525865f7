using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD图的只读视图
    /// </summary>
    public interface IFBDDiagramModel
    {
        /// <summary>
        /// Read-only view, so networks cannot be added or removed through it.
        /// </summary>
        IEnumerable<IFBDNetworkModel> Networks { get; }
    }
}
