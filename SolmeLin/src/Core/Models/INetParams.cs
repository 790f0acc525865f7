using System;
using System.ComponentModel;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 网口参数。
    /// </summary>
    public interface INetParams : IParams, INotifyPropertyChanged, IDisposable
    {
    }
}
