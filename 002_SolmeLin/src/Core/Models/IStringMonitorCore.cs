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
    }
}
