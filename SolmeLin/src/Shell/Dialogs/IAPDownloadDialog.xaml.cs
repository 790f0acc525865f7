/*
 * Lets the user pick one of five operations in CB_Download and run it through the shared
 * CommunicationManager in ifParent.MNGComu. The operations are reading or writing an 18-character
 * bar code (PLC or module, as labelled), or sending a chosen .bin file as FPGA frames.
 * EnsureButton_Click checks the link, refreshes PLCMessage for the first three choices, then
 * branches on the index. Bar code work finishes inside the callback; the file transfer moves to a
 * task running DownloadExecute behind a progress bar. DownloadExecute may start one cloned manager
 * per extra USB device, and every transfer goes through _FPGADownloadHandle, which stops once its
 * handle's IsAlive turns false.
 */
using Lierda.WPFHelper;
using Lierda.WPFHelper.ProgressDialog;
using Microsoft.Win32;
using Norrotor.Protocol;
using SolmeLin.Core;
using SolmeLin.Core.Communication;
using SolmeLin.Core.Models;
using SolmeLin.Shell;
using SolmeLin.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// IAPDownloadDialog.xaml 的交互逻辑
    /// </summary>
    public partial class IapDownloadDialog : Window, IDisposable
    {
        /// <summary>
        /// Source of the shared communication manager (MNGComu), the main window and PLCReset; set
        /// to null by Dispose.
        /// </summary>
        SolmeLin.InteractionFacade ifParent;
        /// <summary>
        /// Whole content of the chosen .bin file; null until BTN_Browser_Click loads one, and also
        /// the denominator for every progress percentage in _FPGADownloadHandle.
        /// </summary>
        private List<byte> FPGA_Iap;
        /// <summary>
        /// Progress handle of the main transfer, stored by DownloadExecute so Task_Aborted can
        /// clear its IsAlive.
        /// </summary>
        private ProgressBarHandle handle;
        /// <summary>
        /// Progress bars of the extra USB devices; the list object also serves as the lock guarding
        /// the shared layout counters in DownloadExecute.
        /// </summary>
        private List<ProgressBarHandle> otherhandles;

        public IapDownloadDialog(SolmeLin.InteractionFacade ifParent)
        {
            InitializeComponent();
            this.ifParent = ifParent;
            this.EnsureButton.Click += EnsureButton_Click;
            this.CancelButton.Click += CancelButton_Click;
            this.ResetFactoryButton.Click += ResetFactoryButton_Click;
            this.BTN_Browser.Click += BTN_Browser_Click;
            this.BTN_Setting.Click += BTN_Setting_Click;
        }

        /// <summary>
        /// 沟通参数设置。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BTN_Setting_Click(object sender, RoutedEventArgs e)
        {
            // Both settings dialogs work on ifParent.MNGComu.PARACom, the same object
            // _FPGADownloadHandle loads back into the serial port after a successful transfer.
            using (var dialog = new CommunicationSettingDialog(ifParent.MNGComu.PARACom, CommunicationSettingDialogMode.IAP_DOWNLOAD))
            {
                dialog.Owner = this;
                dialog.GetBaseSetting().SettingButtonClick += ((sender1, e1) =>
                {
                    using (var dialog2 = new CommunicationParamsDialog(ifParent.MNGComu.PARACom))
                    {
                        dialog2.ShowDialog();
                    }
                });
                dialog.CommunicationTest += ifParent.OnCommunicationTest;
                dialog.Ensure += ((sender3, e3) =>
                {
                    // Only a successful check closes the settings dialog; a failure keeps it open
                    // and shows either the occupied-port or the general failure message.
                    ifParent.MNGComu.CheckLink(result =>
                    {
                        if (result)
                        {
                            LocalizedMessageBox.Show(SolmeLin.Properties.Resources.MessageBox_Communication_Success, LocalizedMessageIcon.Information, ifParent.WNDMain);
                            dialog.Close();
                        }
                        else
                        {
                            if (ifParent.MNGComu.MNGCurrent.Error == CommuicationError.Occupied)
                                LocalizedMessageBox.Show(SolmeLin.Properties.Resources.SerialPort_Occupied, LocalizedMessageIcon.Information, ifParent.WNDMain);
                            else
                                LocalizedMessageBox.Show(SolmeLin.Properties.Resources.MessageBox_Communication_Failed, LocalizedMessageIcon.Information, ifParent.WNDMain);
                        }
                    }, this);

                    this.ifParent.MNGComu.AbortAll();
                });
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// 选择下载数据。
        /// </summary>
        private void BTN_Browser_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "Bin file|*.bin";
            dialog.Multiselect = false;

            // ShowDialog returns a nullable bool, so only an explicit true loads a file;
            // cancelling keeps the previous FPGA_Iap and path.
            var result = dialog.ShowDialog();
            if (result == true)
            {
                this.TB_Type.Text = dialog.FileName;
                this.FPGA_Iap = FileHelper.GetBytesByBinaryFile(this.TB_Type.Text).ToList();
                // Size is shown in KiB with a fraction, e.g. 204800 bytes gives 200.0.
                this.UpdateMessage(string.Format(SolmeLin.Properties.Resources.IapDownloadDialog_SizeOfDownloadFpga, FPGA_Iap.Count / 1024.0));
            }
        }

        /// <summary>
        /// 退出。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 恢复出厂设置。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetFactoryButton_Click(object sender, RoutedEventArgs e)
        {
            this.ifParent.PLCReset();
        }

        private void EnsureButton_Click(object sender, RoutedEventArgs e)
        {
            // Puts the shared manager in multi mode before the link check; the per-device clones
            // in DownloadExecute switch it off on their own copies.
            ifParent.MNGComu.IsMultiMode = true;
            ifParent.MNGComu.CheckLink(result =>
            {
                if (result)
                {
                    // Indices 0 to 2 refresh PLC information first, and case 2 reads it for its
                    // type check; module choices 3 and 4 skip this test.
                    if (this.CB_Download.SelectedIndex < 3)
                    {
                        CommunicationTestCommand pc = new CommunicationTestCommand();
                        int tCount = 0;
                        // Up to three test attempts with 50 ms after each failure; tCount reaches
                        // 3 only when all three fail, e.g. success on the third try leaves it at
                        // 2.
                        while (tCount < 3 && !ifParent.MNGComu.CommunicationHandle(pc, true, 0, 5))
                        {
                            System.Threading.Thread.Sleep(50);
                            tCount++;
                        }
                        if (tCount >= 3)
                        {
                            this.UpdateMessage(SolmeLin.Properties.Resources.MessageBox_Communication_Failed);
                            return;
                        }
                        // Creates PLCMessage on first use, otherwise loads the fresh data into the
                        // existing object.
                        if (ifParent.MNGComu.PLCMessage == null)
                            ifParent.MNGComu.PLCMessage = new PLCMessage(pc);
                        else
                            ifParent.MNGComu.PLCMessage.Load(new PLCMessage(pc));
                    }
                    switch (this.CB_Download.SelectedIndex)
                    {
                        case 0:
                        case 3:
                            {
                                // Index 3 passes true, choosing the module form of the same upload
                                // command; the returned characters replace the text box content.
                                ICommunicationCommand icCmd = new UploadIconCommand(this.CB_Download.SelectedIndex == 3);
                                if (ifParent.MNGComu.CommunicationHandle(icCmd, true, 0, 5))
                                {
                                    string temp = new string(((UploadIconCommand)icCmd).GetIcon());
                                    this.TB_Type.Text = temp;
                                    this.UpdateMessage(string.Format(SolmeLin.Properties.Resources.IapDownloadDialog_UploadedBarCode, temp));
                                }
                                else
                                    this.UpdateMessage(SolmeLin.Properties.Resources.Upload_Fail);
                            }
                            break;
                        case 1:
                        case 4:
                            {
                                // Validation failures use break, which leaves the switch and still
                                // reaches AbortAll at the end of the callback.
                                if (this.TB_Type.Text == string.Empty)
                                {
                                    this.UpdateMessage(SolmeLin.Properties.Resources.IapDownloadDialog_PleaseInputDownloadBarCode);
                                    break; ;
                                }
                                if (this.TB_Type.Text.Length > 18)
                                {
                                    this.UpdateMessage(SolmeLin.Properties.Resources.IapDownloadDialog_BarCodeTooLong);
                                    break; ;
                                }
                                // The bar code is sent as exactly 18 bytes: uppercased, each
                                // character cast to a byte, the rest zero-filled, e.g. "ab12"
                                // becomes 'A','B','1','2' followed by 14 zero bytes.
                                byte[] Icons = new byte[18];
                                char[] cTemp = this.TB_Type.Text.ToUpperInvariant().ToCharArray();

                                for (int i = 0; i < Icons.Length; i++)
                                    if (i < cTemp.Length)
                                        Icons[i] = (byte)cTemp[i];
                                    else
                                        Icons[i] = 0;
                                ICommunicationCommand icCmd = new DownloadIconCommand(Icons, this.CB_Download.SelectedIndex == 4);
                                if (ifParent.MNGComu.CommunicationHandle(icCmd, true, 0, 5))
                                    this.UpdateMessage(SolmeLin.Properties.Resources.MessageBox_Download_Successd);
                                else
                                    this.UpdateMessage(SolmeLin.Properties.Resources.Download_Fail);
                            }
                            break;
                        case 2://IAP
                            // Rejects PLCs whose type has a numeric value below 15; PLCMessage is
                            // already set here because index 2 passed the test above.
                            if ((int)ifParent.MNGComu.PLCMessage.PLCType.Type < 15)
                            {
                                UpdateMessage(SolmeLin.Properties.Resources.IapDownloadDialog_ThisPlcUnsupportedThisDownloadOperation);
                                return;
                            }
                            // A file must have been chosen with Browse; an empty file counts as
                            // none.
                            if (FPGA_Iap == null || FPGA_Iap.Count <= 0)
                            {
                                this.UpdateMessage(SolmeLin.Properties.Resources.IapDownloadDialog_PleaseSelectDownloadData);
                                break;
                            }

                            // The transfer runs on a pool task so this callback can return while
                            // the bar is shown; the task calls ShowProgressBar, DownloadExecute
                            // and CloseProgressBar in that order.
                            ProgressBarHandle handle = new ProgressBarHandle(Properties.Resources.IapDownloadDialog_FPGADownloading, 0, 100, DownloadExecute, this);
                            Task.Factory.StartNew(() =>
                            {
                                handle.ShowProgressBar();
                                DownloadExecute(handle);
                                handle.CloseProgressBar();
                                this.ifParent.MNGComu.AbortAll();
                            });
                            // The task closes the link when the transfer ends.
                            return;
                    }
                }
                else
                {
                    if (ifParent.MNGComu.MNGCurrent.Error == CommuicationError.Occupied)
                        LocalizedMessageBox.Show(SolmeLin.Properties.Resources.SerialPort_Occupied, LocalizedMessageIcon.Information, ifParent.WNDMain);
                    else
                        LocalizedMessageBox.Show(SolmeLin.Properties.Resources.MessageBox_Communication_Failed, LocalizedMessageIcon.Information, ifParent.WNDMain);
                }
                // Reached after every branch except the three early returns, so the link is
                // released once the bar code operations finish.
                this.ifParent.MNGComu.AbortAll();
            }, this);
        }

        /// <summary>
        /// Not wired in the constructor; returns while TB_Label is null, so a selection change
        /// raised before the named elements exist does nothing.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.TB_Label == null)
                return;
            // The text is cleared on every switch so a bar code or path from one mode is not
            // carried into another; FPGA_Iap is left as it was.
            this.TB_Type.Text = string.Empty;
            switch (this.CB_Download.SelectedIndex)
            {
                case 0:
                case 1://Download
                    this.TB_Label.Text = SolmeLin.Properties.Resources.IapDownloadDialog_PlcBarCode;
                    // Upload choices 0 and 3 are read-only because the text is filled from the
                    // device; download choices 1 and 4 take typed input.
                    this.TB_Type.IsReadOnly = ((this.CB_Download.SelectedIndex == 0) ? true : false);
                    this.BTN_Browser.IsEnabled = false;
                    break;
                case 2://IAP
                    this.TB_Label.Text = SolmeLin.Properties.Resources.IapDownloadDialog_FilePath;
                    this.TB_Type.IsReadOnly = true;
                    this.BTN_Browser.IsEnabled = true;
                    break;
                case 3:
                case 4://Module Download
                    this.TB_Label.Text = SolmeLin.Properties.Resources.IapDownloadDialog_ModuleBarCode;
                    this.TB_Type.IsReadOnly = ((this.CB_Download.SelectedIndex == 3) ? true : false);
                    this.BTN_Browser.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Posts to the dispatcher at Background priority instead of touching controls directly, so
        /// the download task can call it; each message becomes a new TextBox appended to
        /// SP_Message, and the view scrolls to the end.
        /// </summary>
        private void UpdateMessage(string message)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
            {
                TextBox tbTemp = new TextBox();
                tbTemp.Text = message;
                this.SP_Message.Children.Add(tbTemp);
                this.SV_scroll.ScrollToEnd();
            }));
        }

        /// <summary>
        /// Runs on the task started by EnsureButton_Click; the main transfer uses the shared
        /// manager and this.handle, while extra USB devices get their own transfers in parallel.
        /// </summary>
        private void DownloadExecute(ProgressBarHandle handle)
        {
            this.handle = handle;
            otherhandles = new List<ProgressBarHandle>();

            // Extra transfers start only when the current manager is the USB one and its
            // OtherDevices list is not empty.
            if (ifParent.MNGComu.MNGCurrent == ifParent.MNGComu.MNGUSB && ifParent.MNGComu.MNGUSB.OtherDevices.Count() > 0)
            {
                int w = 0;
                int h = 1;
                double aw = 0;
                double ah = 0;
                // The main bar moves to position 0,0; its measured height sets the row spacing,
                // while the column width is fixed at 300 whatever the measured width is.
                handle.Bar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
             {
                 handle.Bar.Top = 0;
                 handle.Bar.Left = 0;
                 aw = handle.Bar.ActualWidth;
                 ah = handle.Bar.ActualHeight;
                 aw = 300;
             }));
                // The extra devices run on their own task, so the main transfer below starts
                // without waiting; their results never reach UpdateMessage.
                Task.Factory.StartNew(() =>
                {
                    Parallel.ForEach(ifParent.MNGComu.MNGUSB.OtherDevices, usbreg =>
                    {
                        TempDebugger.CreateBranch("usbtest");
                        try
                        {
                            // Each device gets a cloned manager in single mode, pointed at its own
                            // USB registry entry.
                            var mngcomu1 = ifParent.MNGComu.Clone() as CommunicationManager;
                            mngcomu1.IsMultiMode = false;
                            mngcomu1.MNGUSB.USBRegistry = usbreg;
                            TempDebugger.WriteLine("DevicePath = " + usbreg.DevicePath);
                            TempDebugger.WriteLine("SymbolicName = " + usbreg.SymbolicName);

                            // The per-device bar gets an empty action and is not subscribed to
                            // Task_Aborted like the main handle.
                            ProgressBarHandle otherhandle = new ProgressBarHandle(Properties.Resources.IapDownloadDialog_FPGADownloading, 0, 100, _otherhandle => { }, this);
                            lock (otherhandles) otherhandles.Add(otherhandle);
                            otherhandle.ShowProgressBar();
                            otherhandle.Bar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                            {
                                // Bars fill down three rows per column and then move one column
                                // right. Each bar has its own UI thread, so the shared counters are locked.
                                lock (otherhandles)
                                {
                                    // With ah as the main bar's height, the first extra bar lands
                                    // at (0, ah) and the second at (0, 2·ah); h then reaches 3, so
                                    // the third starts column 1 at (300, 0).
                                    otherhandle.Bar.Left = aw * w;
                                    otherhandle.Bar.Top = ah * h++;
                                    if (h >= 3)
                                    {
                                        w++;
                                        h = 0;
                                    }
                                }
                            }));
                            // Each device works on its own array copy of the file; an exception
                            // from one device is caught, so Parallel.ForEach goes on with the
                            // others.
                            _FPGADownloadHandle(mngcomu1, this.FPGA_Iap.ToArray(), otherhandle);
                            otherhandle.CloseProgressBar();
                            mngcomu1.AbortAll();
                        }
                        catch (System.Exception) { }
                        TempDebugger.CloseBranch();
                    });
                });
            }

            // Task_Aborted turns IsAlive off when Aborted is raised, which makes every send loop
            // in _FPGADownloadHandle return None.
            this.handle.Aborted += Task_Aborted;

            CommuicationError error = _FPGADownloadHandle(ifParent.MNGComu, this.FPGA_Iap.ToArray(), this.handle);
            this.handle.Abort();
            // None, returned when the handle stopped being alive, falls to default and adds no
            // message.
            switch (error)
            {
                case CommuicationError.Success:
                    UpdateMessage(SolmeLin.Properties.Resources.MessageBox_Download_Successd);
                    break;
                case CommuicationError.Fail_Comunication:
                    UpdateMessage(Properties.Resources.MessageBox_Communication_Failed);
                    break;
                case CommuicationError.Fail_Operation:
                    UpdateMessage(Properties.Resources.Download_Fail);
                    break;
                case CommuicationError.Fail_Beyond:
                    UpdateMessage(Properties.Resources.Download_Size_Beyond);
                    break;
                default: break;
            }
            ifParent.MNGComu.AbortAll();
        }

        /// <summary>
        /// Sends data as a start frame carrying the total length, then numbered data frames, then a
        /// finish frame. Each try first checks handle.IsAlive and returns None once it is false. A
        /// retry loop that runs out returns Fail_Operation; otherwise the result is Success.
        /// </summary>
        private CommuicationError _FPGADownloadHandle(CommunicationManager communManager, byte[] data, ProgressBarHandle handle)
        {
            int tCount = 0;
            ICommunicationCommand icCmd = new FPGAStartCommand((uint)data.Length); //开始帧
            int delaytime = 1000;
            // Start frame: up to five tries, each passing 1000 as the delay argument, with a 200
            // ms pause after a failure.
            for (tCount = 0; tCount < 5; tCount++)
            {
                if (handle.IsAlive)
                {
                    if (communManager.CommunicationHandle(icCmd, true, delaytime, 5))
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(200);
                    }
                }
                else
                {
                    return CommuicationError.None;
                }
            }
            if (tCount >= 5)
                return CommuicationError.Fail_Operation;

            // On a serial port the transfer runs with default CommunicationParams; PARACom is
            // loaded back only after a successful finish frame.
            if (communManager.MNGCurrent == communManager.MNGPort)
                (communManager.MNGCurrent as SerialPortManager).LoadParams(new CommunicationParams());
            long bytesRead = 0;
            // USB uses 32-byte frames and timeout 1, other links DOWN_MAX_DATALEN and 20; the
            // timeout is only passed on to ReportProgress.
            double timeout = communManager.MNGCurrent == communManager.MNGUSB ? 1 : 20;
            int lenght = communManager.MNGCurrent == communManager.MNGUSB ? 32 : communManager.DOWN_MAX_DATALEN;
            byte[] _data = new byte[lenght];
            // E.g. a 100-byte file over USB gives count 3 full frames and last 4 tail bytes.
            int count = data.Length / lenght;                       // 整数次帧次数
            int last = data.Length % lenght;                         // 尾帧字节

            long len = 0;
            handle.UpdateMessage(Properties.Resources.IapDownloadDialog_EarsingFpgaBootAndWait);
            for (int index = 0; index < count; index++)
            {
                // The status text changes when frames 1 and 2 start, that is, after the first
                // frame has waited for the erase.
                if (index == 1)
                    handle.UpdateMessage(Properties.Resources.IapDownloadDialog_EarseDoneAndStartDownload);
                if (index == 2)
                    handle.UpdateMessage(Properties.Resources.IapDownloadDialog_Downloading);
                // Progress is reported before the frame is sent, and only once more than 1000
                // unreported bytes have built up; with 32-byte frames that is every 32 frames
                // (1024 bytes).
                bytesRead += lenght;
                if (bytesRead > 1000)
                {
                    len += bytesRead;
                    handle.ReportProgress(len * 100.0 / this.FPGA_Iap.Count, timeout);
                    bytesRead = 0;
                }

                // The same buffer is reused for each full frame, refilled from data at
                // index*lenght before CommandHelper.Decrypt gets it.
                for (int j = 0; j < lenght; j++)
                    _data[j] = data[index * lenght + j];

                CommandHelper.Decrypt(2, _data);
                icCmd = new FPGADataCommand(index, _data);

                // Data frames get up to three tries with no pause; a failed frame is resent with
                // the same index.
                for (tCount = 0; tCount < 3; tCount++)
                {
                    if (handle.IsAlive)
                    {
                        // Frame 0 passes 3000 as the delay argument, matching the erase message
                        // shown before it.
                        if (communManager.CommunicationHandle(icCmd, true, index == 0 ? 3000 : 0, 5))
                            break;
                    }
                    else
                    {
                        return CommuicationError.None;
                    }
                }
                if (tCount >= 3)
                    return CommuicationError.Fail_Operation;
            }
            // The tail uses its own array sized to the remainder and takes index count; its
            // progress step adds all bytes not yet reported, so with a tail the bar ends at 100%.
            if (last > 0)
            {
                bytesRead += last;
                _data = new byte[last];

                for (int j = 0; j < last; j++)
                    _data[j] = data[count * lenght + j];

                len += bytesRead;
                handle.ReportProgress(len * 100.0 / this.FPGA_Iap.Count, timeout);
                CommandHelper.Decrypt(2, _data);
                icCmd = new FPGADataCommand(count, _data);

                for (tCount = 0; tCount < 3; tCount++)
                {
                    if (handle.IsAlive)
                    {
                        if (communManager.CommunicationHandle(icCmd, true, 0, 5))
                            break;
                    }
                    else
                    {
                        return CommuicationError.None;
                    }
                }
                if (tCount >= 3)
                    return CommuicationError.Fail_Operation;
            }
            // The finish frame repeats the start frame's pattern of five tries with 200 ms pauses.
            icCmd = new FPGAFinishCommand();
            for (tCount = 0; tCount < 5; tCount++)
            {
                if (handle.IsAlive)
                {
                    if (communManager.CommunicationHandle(icCmd, true, 0, 5))
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(200);
                    }
                }
                else
                {
                    return CommuicationError.None;
                }
            }
            if (tCount >= 5)
                return CommuicationError.Fail_Operation;
            if (communManager.MNGCurrent == communManager.MNGPort)
                (communManager.MNGCurrent as SerialPortManager).LoadParams(communManager.PARACom);
            return CommuicationError.Success;
        }

        /// <summary>
        /// Marks the main handle dead so _FPGADownloadHandle returns None at its next check, and
        /// unsubscribes so one subscription runs at most once.
        /// </summary>
        private void Task_Aborted(object sender, EventArgs e)
        {
            handle.IsAlive = false;
            this.handle.Aborted -= Task_Aborted;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Releases the link; ifParent is null afterwards, so no handler here that reads it may run
        /// after Dispose.
        /// </summary>
        public void Dispose()
        {
            this.ifParent.MNGComu.AbortAll();
            this.ifParent = null;
        }
    }
}
