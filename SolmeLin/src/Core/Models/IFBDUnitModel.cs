using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD元件的只读视图
    /// </summary>
    public interface IFBDUnitModel
    {
        IFBDNetworkModel Parent { get; }
        int X { get; }
        int Y { get; }
        int Width { get; }
        int Height { get; }
        IFBDUnitType Type { get; }
        /// <summary>
        /// The unit's pins, each an IFBDValueModel whose Parent is this unit.
        /// </summary>
        IEnumerable<IFBDValueModel> Children { get; }
    }
}
