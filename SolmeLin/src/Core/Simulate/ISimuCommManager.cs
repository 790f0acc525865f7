using System;
using SolmeLin.Threads;

namespace SolmeLin.Core.Simulate
{
    /// <summary>
    /// 仿真串口管理器：一个仿真串口的占用状态和事件句柄
    /// </summary>
    public interface ISimuCommManager
    {
        /// <summary>串口被占用的类型</summary>
        AppInteractionInfo.COMInfo.Types OccupyType { get; set; }
        /// <summary>串口的事件句柄，未打开时为零</summary>
        IntPtr COMEvent { get; }
    }
}
