using System;
using System.ComponentModel;

using SolmeLin.Shell.Models;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 数据模型：属于一个父模型，可以关联一个视图
    /// </summary>
    public interface IModel : IDisposable, INotifyPropertyChanged
    {
        /// <summary>父模型，根模型为空</summary>
        IModel Parent { get; }
        /// <summary>关联的视图，未打开时为空</summary>
        IViewModel View { get; set; }
    }
}
