using System;
using System.ComponentModel;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 看门狗、时钟与掉电检测等其他参数。
    /// </summary>
    public interface IOtherParams : IParams, INotifyPropertyChanged, IDisposable
    {
    }
}
