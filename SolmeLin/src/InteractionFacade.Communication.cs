using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;
using Norrotor.Protocol;
using SolmeLin.Core.Communication;
using SolmeLin.Core.Models;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Utility.Win32;

namespace SolmeLin
{
    /// <summary>
    /// 与PLC通讯的各项操作：每项先检查连接，在后台线程执行，结果提示在主窗口上，结束时断开连接
    /// </summary>
    public partial class InteractionFacade
    {
        private CommunicationManager mngcomu;
        private Win32Console console;

        /// <summary>
        /// 上位机通信参数（端口类型、串口设置、IP地址和端口……）保存在程序目录下的这个文件中
        /// </summary>
        public static string CommunicationParamsPath { get { return Path.Combine(SolmeLin.Utility.FileHelper.AppRootPath, "Communication.xml"); } }

        /// <summary>通讯管理器，第一次使用时创建，通信参数为上次保存的</summary>
        public CommunicationManager MNGComu
        {
            get
            {
                // Created on first use. Later calls return the same manager, even if loading its
                // parameters failed.
                if (mngcomu != null) return mngcomu;
                // The manager exists before loading, so a missing or unreadable file leaves it
                // with default parameters.
                mngcomu = new CommunicationManager(this);
                try
                {
                    if (File.Exists(CommunicationParamsPath))
                        mngcomu.PARACom.Load(XElement.Load(CommunicationParamsPath));
                }
                catch (Exception)
                {
                    // 文件损坏时用默认参数
                }
                return mngcomu;
            }
        }

        /// <summary>
        /// 保存上位机通信参数；主窗口关闭时调用
        /// </summary>
        private void SaveCommunicationParams()
        {
            // If the manager was never created, the parameters were never loaded or changed.
            // Skipping the save avoids creating it only to write defaults.
            if (mngcomu == null) return;
            try
            {
                var xele = new XElement("Communication");
                mngcomu.PARACom.Save(xele);
                // Write failures are ignored so closing the main window is not interrupted. The
                // previous file, if any, stays in place.
                xele.Save(CommunicationParamsPath);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>通讯调试控制台，未打开时为空</summary>
        public Win32Console Console { get { return console; } }

        /// <summary>由SKTOOL作为宿主启动</summary>
        public bool IsSktool { get { return SolmeLin.Utility.App.SamDrawStartInfo?.IsSKTOOL ?? false; } }

        /// <summary>打开或关闭通讯调试控制台</summary>
        public void SwitchConsole()
        {
            // Toggles the console. Each open creates a new console; each close disposes it and
            // clears the field.
            if (console == null) console = new Win32Console();
            else { console.Dispose(); console = null; }
            // The manager always gets the current value, so after closing it holds null rather
            // than the disposed console.
            MNGComu.Console = console;
        }

        #region Run a job

        /// <summary>
        /// 检查连接后在后台执行job，显示它返回的提示（为空不提示），最后断开连接；
        /// 监视中只执行与监视共用连接的job（withmonitor：写入软元件、取消强制），直接在后台执行（不另行检查连接），
        /// 结束时监视任务已结束则断开；其它job提示先停止监视
        /// </summary>
        private void RunPLCJob(Func<string> job, bool withmonitor = false)
        {
            // While monitoring, only jobs marked withmonitor may run. They share the monitor's
            // connection, so no link check is made for them.
            if (monitorrunning)
            {
                if (!withmonitor) ShowMessage(Properties.Resources.Monitor_Stop_First);
                else System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    ShowMessage(Run(job));
                    // If the monitor task ended while this job ran, nobody else will disconnect,
                    // so do it here. Otherwise the connection is left to the monitor.
                    if (MNGComu.JobType != CommunicationType.Monitor) MNGComu.AbortAll();
                });
                return;
            }
            MNGComu.CheckLink(result =>
            {
                string message;
                // An occupied serial port gets its own message. Every other link failure shows the
                // general communication failure.
                if (!result)
                    message = MNGComu.MNGCurrent.Error == CommuicationError.Occupied
                        ? Properties.Resources.SerialPort_Occupied : Properties.Resources.MessageBox_Communication_Failed;
                else
                    message = Run(job);
                // Disconnect on both success and failure before showing the result.
                MNGComu.AbortAll();
                ShowMessage(message);
            }, WNDMain, true);
        }

        /// <summary>执行job，异常时返回异常的消息</summary>
        private static string Run(Func<string> job)
        {
            // Exceptions become the message, so a failing job is reported instead of escaping the
            // background thread.
            try { return job(); }
            catch (Exception e) { return e.Message; }
        }

        /// <summary>在主窗口上提示，为空时不提示</summary>
        private void ShowMessage(string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            // Called from background threads. BeginInvoke queues the box on the UI thread without
            // waiting for it to close.
            WNDMain.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(WNDMain, message, GlobalSettingTitle)));
        }

        private static string GlobalSettingTitle { get { return SolmeLin.Global.GlobalSetting.MainTitle; } }

        private static string Result(bool ok, string success, string failure)
        {
            return ok ? success : failure;
        }

        #endregion

        #region Jobs

        /// <summary>通讯测试（通讯设置对话框的测试按钮）</summary>
        public void OnCommunicationTest(object sender, RoutedEventArgs e)
        {
            RunPLCJob(() => Properties.Resources.MessageBox_Communication_Success);
        }

        /// <summary>通讯测试并显示PLC型号</summary>
        public void IdentifyPLC()
        {
            RunPLCJob(() =>
            {
                var msg = MNGComu.PLCMessage;
                // For an unknown model, the two type bytes are shown high byte first, e.g. {0x34,
                // 0x12} gives "0x1234".
                return string.Format("{0}\n{1}: {2}", Properties.Resources.MessageBox_Communication_Success,
                    Properties.Resources.PLC_Type, msg.PLCType?.Name ?? string.Format("0x{0:X2}{1:X2}", msg.PLCTypeArray[1], msg.PLCTypeArray[0]));
            });
        }

        /// <summary>PLC运行（true）或停止</summary>
        public void SwitchPLCStatus(bool isrun)
        {
            RunPLCJob(() => Result(MNGComu.SwitchRunStatus(isrun), isrun ? "RUN" : "STOP", Properties.Resources.MessageBox_Communication_Failed));
        }

        /// <summary>向PLC校验密码，funccode为CommunicationDataDefine.PASSWORD_*</summary>
        public void CheckPLCPassword(byte funccode, string password)
        {
            RunPLCJob(() =>
            {
                FGs_ERR_CODE err;
                if (MNGComu.CheckPassword(funccode, password, out err)) return Properties.Resources.Unlocked_Success;
                return err == FGs_ERR_CODE.FGs_PASSWORD_ERR ? Properties.Resources.Password_Error : Properties.Resources.MessageBox_Communication_Failed;
            });
        }

        /// <summary>
        /// 下载文件：exefile为编译好的程序，profile为工程文件，为空的不下载
        /// </summary>
        public void DownloadFiles(string exefile, string profile)
        {
            // Files are read on the calling thread before any connection is made. Read errors
            // reach the caller rather than the message box.
            byte[] exe = string.IsNullOrEmpty(exefile) ? null : File.ReadAllBytes(exefile);
            byte[] pro = string.IsNullOrEmpty(profile) ? null : File.ReadAllBytes(profile);
            RunPLCJob(() =>
            {
                // Only the size overflow and communication failure get specific messages. Any
                // other error shows the general download failure.
                switch (DownloadWithProgress(exe, pro))
                {
                    case CommuicationError.Success: return Properties.Resources.MessageBox_Download_Successd;
                    case CommuicationError.Fail_Beyond: return Properties.Resources.Download_Size_Beyond;
                    case CommuicationError.Fail_Comunication: return Properties.Resources.MessageBox_Communication_Failed;
                    default: return Properties.Resources.Download_Fail;
                }
            });
        }

        /// <summary>
        /// 下载打开的工程：先保存，工程文件和（如有）编译好的程序exefile一起下载
        /// </summary>
        public void DownloadProject(string exefile = null)
        {
            if (MDProj == null || !SaveProject(false)) return;
            DownloadFiles(exefile, MDProj.FileName);
        }

        /// <summary>选择要下载的程序和工程文件后下载</summary>
        public void DownloadChosenFiles()
        {
            var dialog = new USBFileDownloadDialog();
            dialog.Owner = WNDMain;
            dialog.Yes += (s, e) =>
            {
                // Values are taken before closing. If both are empty, nothing is downloaded and no
                // connection is made.
                string exe = dialog.ExeFile, pro = dialog.ProFile;
                dialog.Close();
                if (!string.IsNullOrEmpty(exe) || !string.IsNullOrEmpty(pro)) DownloadFiles(exe, pro);
            };
            dialog.No += (s, e) => dialog.Close();
            dialog.ShowDialog();
        }

        /// <summary>上传PLC中的工程，保存到选择的文件后打开</summary>
        public void UploadProject()
        {
            var dialog = new SaveFileDialog { Filter = "Project (*.ssp)|*.ssp" };
            if (dialog.ShowDialog(WNDMain) != true) return;
            // The path is taken on the UI thread. The job below runs later on a background thread.
            string path = dialog.FileName;
            RunPLCJob(() =>
            {
                byte[] data = MNGComu.Upload(CommunicationDataDefine.FILE_PROJECT);
                // No data means nothing is written and no project is opened.
                if (data == null) return Properties.Resources.Upload_Fail;
                File.WriteAllBytes(path, data);
                // The uploaded project is opened on the UI thread. Returning null suppresses the
                // success message.
                WNDMain.Dispatcher.BeginInvoke(new Action(() => LoadProject(path, true)));
                return null;
            });
        }

        /// <summary>选择固件文件后IAP下载到PLC（以太网时经IAP端口9999）</summary>
        public void IapDownloadFirmware()
        {
            var dialog = new OpenFileDialog { Filter = "Bin file|*.bin" };
            if (dialog.ShowDialog(WNDMain) != true) return;
            byte[] bin = File.ReadAllBytes(dialog.FileName);
            RunPLCJob(() =>
            {
                switch (MNGComu.IapDownload(bin))
                {
                    case CommuicationError.Success: return Properties.Resources.MessageBox_Download_Successd;
                    case CommuicationError.Fail_Comunication: return Properties.Resources.MessageBox_Communication_Failed;
                    default: return Properties.Resources.Download_Fail;
                }
            });
        }

        /// <summary>把工程的断电保持范围写入PLC</summary>
        public void WriteHoldingSection()
        {
            if (MDProj == null) return;
            // Parameters are captured here, not read inside the background job.
            var para = MDProj.PARAProj.PARAHolding;
            RunPLCJob(() => Result(MNGComu.WriteHoldingSection(para), Properties.Resources.MessageBox_Download_Successd, Properties.Resources.Download_Fail));
        }

        /// <summary>
        /// 写入软元件的值（低字节在前）；工程的ValueManager.BytesWriting也由此处理；仿真时写入仿真寄存器
        /// </summary>
        public void WriteValue(ValueStore vstore, byte[] data)
        {
            // In simulation the value goes to the simulation registers, and no PLC connection is
            // used.
            if (mdProj?.LadderMode == SolmeLin.Shell.Models.LadderModes.PLC)
            {
                MNGSimu.Viewer.Write(vstore, data);
                return;
            }
            // withmonitor lets the write run during monitoring. Success returns null, so no
            // message appears.
            RunPLCJob(() => Result(MNGComu.WriteValue(vstore, data), null, Properties.Resources.MessageBox_Communication_Failed), true);
        }

        /// <summary>取消软元件（isall时为该类全部软元件）的强制；仿真中没有强制，不发送</summary>
        public void CancelForce(ValueStore vstore, bool isall)
        {
            // Simulation has no forcing, so nothing is sent.
            if (mdProj?.LadderMode == SolmeLin.Shell.Models.LadderModes.PLC) return;
            RunPLCJob(() => Result(MNGComu.CancelForce(vstore, isall), null, Properties.Resources.MessageBox_Communication_Failed), true);
        }

        /// <summary>把电脑时间写入PLC</summary>
        public void WritePLCTime()
        {
            // The success text is the PC time read just after the write returns, not the exact
            // time written.
            RunPLCJob(() => Result(MNGComu.WriteRealTime(), DateTime.Now.ToString(), Properties.Resources.MessageBox_Communication_Failed));
        }

        /// <summary>读取并显示PLC的固件版本</summary>
        public void ShowPLCVersion()
        {
            RunPLCJob(() => MNGComu.ReadVersion()?.ToString() ?? Properties.Resources.MessageBox_Communication_Failed);
        }

        /// <summary>读取并显示PLC的故障记录</summary>
        public void ShowHardFault()
        {
            RunPLCJob(() =>
            {
                var list = MNGComu.ReadHardFault();
                if (list == null) return Properties.Resources.MessageBox_Communication_Failed;
                // "-" keeps an empty record list from yielding an empty string, which ShowMessage
                // would not display.
                return list.Count == 0 ? "-" : string.Join("\n", list.Select(h => h.ToDetail()));
            });
        }

        /// <summary>恢复出厂设置（IAP下载对话框）</summary>
        public void PLCReset()
        {
            RunPLCJob(() => Result(MNGComu.FactoryReset(), Properties.Resources.MessageBox_Communication_Success, Properties.Resources.MessageBox_Communication_Failed));
        }

        /// <summary>原样发送一帧并显示回复（十六进制）</summary>
        public void SendRawFrame(byte[] frame)
        {
            RunPLCJob(() => Win32Console.ToHex(MNGComu.SendRaw(frame)));
        }

        #endregion
    }
}
