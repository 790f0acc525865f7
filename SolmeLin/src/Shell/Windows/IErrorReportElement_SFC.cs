using System;
using System.ComponentModel;
using System.Windows.Media;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 顺控图错误列表中的一项
    /// </summary>
    public interface IErrorReportElement_SFC : IDisposable, INotifyPropertyChanged
    {
        string Message { get; }
        string Location { get; }
        bool IsError { get; }
        bool IsWarning { get; }
        ImageSource Icon { get; }
    }
}
