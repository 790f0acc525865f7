using System;

using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Models
{
    /// <summary>
    /// 视图模型：显示一个数据模型，属于一个父视图
    /// </summary>
    public interface IViewModel : IDisposable
    {
        /// <summary>显示的数据模型</summary>
        IModel Core { get; set; }
        /// <summary>父视图，为空表示根视图</summary>
        IViewModel ViewParent { get; }
    }
}
