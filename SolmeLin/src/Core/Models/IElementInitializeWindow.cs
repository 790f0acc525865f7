using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 软元件初始化窗口：列出工程中要初始化的各软元件
    /// </summary>
    public interface IElementInitializeWindow
    {
        /// <summary>
        /// One entry for each element the project initializes.
        /// </summary>
        IEnumerable<IElementInitializeModel> Elements { get; }
    }
}
