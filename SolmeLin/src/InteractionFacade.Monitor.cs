using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Norrotor.Protocol;
using SolmeLin.Core.Communication;
using SolmeLin.Core.Models;
using SolmeLin.Core.Simulate;
using SolmeLin.Shell.Models;
using SolmeLin.Shell.Windows;
using SolmeLin.Threads;

namespace SolmeLin
{
    /// <summary>
    /// 在线监视（MONITOR）和仿真（PLC）模式：由主窗口的事件切换，两种模式互斥，只能从编辑模式进入；
    /// 模式中每轮刷新可见的监视值，然后是数值趋势和字符串监视
    /// </summary>
    public partial class InteractionFacade
    {
        /// <summary>仿真的刷新暂停（Pause），Start时继续</summary>
        private volatile bool simupaused;
        /// <summary>仿真刷新线程的编号：每次进入仿真加一，旧的线程随之结束</summary>
        private volatile int simurun;
        /// <summary>监视任务在运行（从开始监视到任务结束）</summary>
        private volatile bool monitorrunning;

        /// <summary>主窗口发出的事件：模式切换在此处理，再转发给所有窗口</summary>
        private void OnMainWindowPost(IWindow sender, IWindowEventArgs e)
        {
            if (e is MainWindowEventArgs args) OnMainWindowEvent(args);
            PostIWindowEvent(sender, e);
        }

        /// <summary>
        /// Monitor、Simulate按下时进入该模式，弹起时回到编辑模式；仿真时Start继续刷新，Pause暂停刷新，Stop结束仿真
        /// </summary>
        private void OnMainWindowEvent(MainWindowEventArgs e)
        {
            // The low four bits hold the event type; the other bits are mode flags.
            bool down = (e.Flags & 0xF) == MainWindowEventArgs.TYPE_TOGGLE_DOWN;
            if ((e.Flags & MainWindowEventArgs.FLAG_MONITOR) != 0)
            {
                if (down) StartMonitor();
                else StopMode(LadderModes.MONITOR);
            }
            else if ((e.Flags & MainWindowEventArgs.FLAG_SIMULATE) != 0)
            {
                if (down) StartSimulate();
                else StopMode(LadderModes.PLC);
            }
            else if (mdProj?.LadderMode == LadderModes.PLC)
            {
                if ((e.Flags & MainWindowEventArgs.FLAG_START) != 0) simupaused = false;
                if ((e.Flags & MainWindowEventArgs.FLAG_PAUSE) != 0) simupaused = true;
                if ((e.Flags & MainWindowEventArgs.FLAG_STOP) != 0) StopMode(LadderModes.PLC);
            }
        }

        /// <summary>设置工程的模式并显示在状态栏</summary>
        private void SetLadderMode(LadderModes mode)
        {
            mdProj.LadderMode = mode;
            underbar.SetStatus(mode == LadderModes.MONITOR ? UnderBarStatus.Monitor : mode == LadderModes.PLC ? UnderBarStatus.Simulate : UnderBarStatus.Normal,
                mdProj.ProjName);
        }

        /// <summary>
        /// 在该模式中时回到编辑模式：刷新线程在下一轮结束；离开仿真时断开仿真串口的连接
        /// </summary>
        private void StopMode(LadderModes mode)
        {
            if (mdProj?.LadderMode != mode) return;
            SetLadderMode(LadderModes.Normal);
            // Ends the trend recording started by BeginRefresh.
            mdvalueline?.WriteTerminate();
            if (mode != LadderModes.PLC) return;
            // Both simulation ports are aborted if running and marked free.
            foreach (SimulateCOMManager port in new SimulateCOMManager[] { mngsimu.MNGCOM232, mngsimu.MNGCOM485 })
            {
                if (port.ThAlive) port.Abort();
                port.OccupyType = AppInteractionInfo.COMInfo.Types.Free;
            }
        }

        /// <summary>
        /// 本轮要刷新的监视值（在界面线程上取出）；工程已关闭或不在该模式时为空，刷新结束
        /// </summary>
        private IList<ValueStore> GetModeStores(ProjectModel project, LadderModes mode)
        {
            // A closed or replaced project, or a mode change, returns null, which ends the refresh
            // loop.
            if (mdProj != project || project.LadderMode != mode) return null;
            // Runs synchronously on the UI thread, since the stores belong to the UI.
            return wndMain.Dispatcher.Invoke(() => project.ValueManager.GetVisibleStores());
        }

        /// <summary>
        /// 开始刷新：数值趋势从头记录；返回每轮刷新之后调用的动作（在界面线程上：数值趋势记录一个点，字符串监视更新长度和文字）
        /// </summary>
        private Action BeginRefresh()
        {
            // Captured once, so this run keeps updating the same trend and string monitor even if
            // they are replaced.
            var valueline = mdvalueline;
            var strmoni = mdstrmonitor;
            valueline?.WriteInit();
            return () => wndMain.Dispatcher.BeginInvoke(new Action(() =>
            {
                valueline?.WriteNext();
                strmoni?.UpdateLength();
                strmoni?.InvokeText();
            }));
        }

        /// <summary>
        /// 在线监视：检查连接后由通讯管理器的监视任务反复读取可见的监视值；上一次的监视任务结束前不再开始；
        /// 连接失败（或一轮中出错）时提示通讯失败并回到编辑模式
        /// </summary>
        public void StartMonitor()
        {
            if (mdProj == null || mdProj.LadderMode != LadderModes.Normal || monitorrunning) return;
            // Set before the link check, so a second start while connecting is ignored. It is
            // cleared in the callback.
            monitorrunning = true;
            var project = mdProj;
            SetLadderMode(LadderModes.MONITOR);
            var refreshed = BeginRefresh();
            MNGComu.CheckLink(result =>
            {
                bool ok = false;
                // An exception during monitoring counts as a failure.
                try { ok = result && MNGComu.Monitor(() => GetModeStores(project, LadderModes.MONITOR), refreshed); }
                catch (Exception) { }
                // Cleared before disconnecting, so a withmonitor job finishing later sees the
                // monitor has ended.
                monitorrunning = false;
                MNGComu.AbortAll();
                if (ok) return;
                ShowMessage(!result && MNGComu.MNGCurrent.Error == CommuicationError.Occupied
                    ? Properties.Resources.SerialPort_Occupied : Properties.Resources.MessageBox_Communication_Failed);
                // Leave monitor mode only if the same project is still open.
                wndMain.Dispatcher.BeginInvoke(new Action(() => { if (mdProj == project) StopMode(LadderModes.MONITOR); }));
            }, wndMain, true);
        }

        /// <summary>
        /// 仿真：本程序作为一台PLC（其他实例在仿真串口连接中看到它），仿真显示把仿真寄存器的值复制到可见的监视值；
        /// 一轮中出错时像监视断开一样提示通讯失败并回到编辑模式
        /// </summary>
        public void StartSimulate()
        {
            if (mdProj == null || mdProj.LadderMode != LadderModes.Normal) return;
            var project = mdProj;
            SetLadderMode(LadderModes.PLC);
            simupaused = false;
            // A new run number makes any older loop fail its check and exit.
            int run = ++simurun;
            var refreshed = BeginRefresh();
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // continue still reaches Thread.Sleep, so a paused loop waits instead of
                    // spinning.
                    for (IList<ValueStore> stores; run == simurun && (stores = GetModeStores(project, LadderModes.PLC)) != null; Thread.Sleep(CommunicationManager.MONITOR_INTERVAL))
                    {
                        if (simupaused) continue;
                        mngsimu.Viewer.Update(stores);
                        refreshed();
                    }
                }
                catch (Exception)
                {
                    ShowMessage(Properties.Resources.MessageBox_Communication_Failed);
                    // Only the current run of the same project leaves simulation mode.
                    wndMain.Dispatcher.BeginInvoke(new Action(() => { if (run == simurun && mdProj == project) StopMode(LadderModes.PLC); }));
                }
            }, TaskCreationOptions.LongRunning);
        }
    }
}
