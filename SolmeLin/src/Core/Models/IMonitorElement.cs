using System;
using System.ComponentModel;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 监视表格中的一项：一个软元件在一种读取方式下的监视值
    /// </summary>
    public interface IMonitorElement : IDisposable, INotifyPropertyChanged
    {
        /// <summary>所属表格</summary>
        IMonitorTable Parent { get; }
        /// <summary>监视值</summary>
        IValueStore Store { get; }
    }
}
