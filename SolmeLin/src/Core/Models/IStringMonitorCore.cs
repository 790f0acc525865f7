using System;
using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 字符串监视：工程中所有的字符串监视元素
    /// </summary>
    public interface IStringMonitorCore : IDisposable
    {
        /// <summary>所属工程</summary>
        IProjectModel Parent { get; }
        /// <summary>字符串监视元素</summary>
        IEnumerable<IStringMonitorElement> Items { get; }
        /// <summary>软元件表重建后各元素换到新表，新表没有起始字的去掉</summary>
        void Reload();
    }
}
