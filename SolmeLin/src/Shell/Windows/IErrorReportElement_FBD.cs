using System;
using System.ComponentModel;
using System.Windows.Media;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 功能块图错误列表中的一项
    /// </summary>
    public interface IErrorReportElement_FBD : IDisposable, INotifyPropertyChanged
    {
        ErrorReportStatus_FBD Status { get; }
        string Message { get; }
        IFBDNetworkModel Network { get; }
        IFBDUnitModel Unit { get; }
        int X { get; }
        int Y { get; }
        ImageSource Icon { get; }
        IErrorReportElement_FBD Clone();
    }
}
