using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 软元件初始化的一项：软元件、初始值和数据类型（ShowTypes中的第SelectIndex个）
    /// </summary>
    public interface IElementInitializeModel
    {
        string ShowName { get; }
        string ShowValue { get; }
        IList<string> ShowTypes { get; }
        /// <summary>
        /// Must be below ShowTypes.Count to name a type.
        /// </summary>
        int SelectIndex { get; }
    }
}
