using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolmeLin.Core.Communication;
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// PLC菜单：通讯、运行/停止、密码、下载/上传、固件IAP、写入软元件、时钟、版本、故障记录、出厂设置、监视和仿真、原始帧
    /// </summary>
    public partial class MainWindow : IWindow
    {
        IInteractionFacade IWindow.IFParent { get { return ifparent; } }

        /// <summary>监视、仿真的切换（MainWindowEventArgs）交给交互中心</summary>
        public event IWindowEventHandler Post = delegate { };

        private void PostMode(int flags)
        {
            Post(this, new MainWindowEventArgs(this, flags));
        }

        private void OnPLCMonitorClick(object sender, RoutedEventArgs e)
        {
            PostMode(MainWindowEventArgs.FLAG_MONITOR | (MI_PLCMonitor.IsChecked ? MainWindowEventArgs.TYPE_TOGGLE_DOWN : MainWindowEventArgs.TYPE_TOGGLE_UP));
        }

        private void OnPLCSimulateClick(object sender, RoutedEventArgs e)
        {
            PostMode(MainWindowEventArgs.FLAG_SIMULATE | (MI_PLCSimulate.IsChecked ? MainWindowEventArgs.TYPE_TOGGLE_DOWN : MainWindowEventArgs.TYPE_TOGGLE_UP));
        }

        private void OnPLCSimuStartClick(object sender, RoutedEventArgs e) { PostMode(MainWindowEventArgs.FLAG_START | MainWindowEventArgs.TYPE_TOGGLE_DOWN); }
        private void OnPLCSimuPauseClick(object sender, RoutedEventArgs e) { PostMode(MainWindowEventArgs.FLAG_PAUSE | MainWindowEventArgs.TYPE_TOGGLE_DOWN); }
        private void OnPLCSimuStopClick(object sender, RoutedEventArgs e) { PostMode(MainWindowEventArgs.FLAG_STOP | MainWindowEventArgs.TYPE_TOGGLE_DOWN); }

        /// <summary>
        /// 打开PLC菜单时按工程的模式勾选监视、仿真：两者互斥，仿真中才能开始、暂停、停止；
        /// 监视中只有写入软元件和取消强制与监视共用连接，PLC菜单和设置菜单的其它通讯任务（下载、IAP……）不可用
        /// </summary>
        private void OnPLCMenuOpened(object sender, RoutedEventArgs e)
        {
            var mode = ifparent.MDProj?.LadderMode;
            MI_PLCMonitor.IsChecked = mode == LadderModes.MONITOR;
            MI_PLCSimulate.IsChecked = mode == LadderModes.PLC;
            MI_PLCMonitor.IsEnabled = mode == LadderModes.Normal || mode == LadderModes.MONITOR;
            MI_PLCSimulate.IsEnabled = mode == LadderModes.Normal || mode == LadderModes.PLC;
            MI_PLCSimuStart.IsEnabled = MI_PLCSimuPause.IsEnabled = MI_PLCSimuStop.IsEnabled = mode == LadderModes.PLC;
            foreach (var item in new[] { MI_PLCTest, MI_PLCRun, MI_PLCStop, MI_PLCPassword, MI_PLCDownload, MI_PLCDownloadFile, MI_PLCUpload, MI_PLCHolding,
                MI_PLCFirmware, MI_PLCWriteTime, MI_PLCVersion, MI_PLCHardFault, MI_PLCReset, MI_PLCRawSend, MI_CommunicationParams, MI_ExpansionModuleCheck, MI_IapDownload })
                item.IsEnabled = mode != LadderModes.MONITOR;
        }

        private void OnPLCTestClick(object sender, RoutedEventArgs e) { ifparent.IdentifyPLC(); }
        private void OnPLCRunClick(object sender, RoutedEventArgs e) { ifparent.SwitchPLCStatus(true); }
        private void OnPLCStopClick(object sender, RoutedEventArgs e) { ifparent.SwitchPLCStatus(false); }
        private void OnPLCDownloadClick(object sender, RoutedEventArgs e) { ifparent.DownloadProject(); }
        private void OnPLCDownloadFileClick(object sender, RoutedEventArgs e) { ifparent.DownloadChosenFiles(); }
        private void OnPLCUploadClick(object sender, RoutedEventArgs e) { ifparent.UploadProject(); }
        private void OnPLCHoldingClick(object sender, RoutedEventArgs e) { ifparent.WriteHoldingSection(); }
        private void OnPLCFirmwareClick(object sender, RoutedEventArgs e) { ifparent.IapDownloadFirmware(); }
        private void OnPLCWriteTimeClick(object sender, RoutedEventArgs e) { ifparent.WritePLCTime(); }
        private void OnPLCVersionClick(object sender, RoutedEventArgs e) { ifparent.ShowPLCVersion(); }
        private void OnPLCHardFaultClick(object sender, RoutedEventArgs e) { ifparent.ShowHardFault(); }
        private void OnPLCConsoleClick(object sender, RoutedEventArgs e) { ifparent.SwitchConsole(); }

        private void OnPLCResetClick(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(this, ((MenuItem)sender).Header.ToString() + "?", Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                ifparent.PLCReset();
        }

        private void OnPLCPasswordClick(object sender, RoutedEventArgs e)
        {
            string password = Prompt(((MenuItem)sender).Header.ToString(), string.Empty);
            if (password != null) ifparent.CheckPLCPassword(CommunicationDataDefine.PASSWORD_DOWNLOAD, password);
        }

        /// <summary>
        /// 写入软元件：输入“软元件 值”，如“Y0 1”“D100 1234”；多个值写入连续的字，如“D10 1 2 3”
        /// </summary>
        private void OnPLCWriteValueClick(object sender, RoutedEventArgs e)
        {
            var vstore = PromptValue(((MenuItem)sender).Header.ToString(), "D0 0", out string[] values);
            if (vstore == null) return;
            string bad = values.FirstOrDefault(v => !int.TryParse(v, out int n) || n < short.MinValue || n > ushort.MaxValue);
            if (bad != null)
            {
                MessageBox.Show(this, bad, Title);
                return;
            }
            byte[] data = values.SelectMany(v => BitConverter.GetBytes((short)int.Parse(v))).ToArray();
            ifparent.WriteValue(vstore, data);
        }

        private void OnPLCCancelForceClick(object sender, RoutedEventArgs e)
        {
            var vstore = PromptValue(((MenuItem)sender).Header.ToString(), "Y0", out string[] values);
            if (vstore != null) ifparent.CancelForce(vstore, false);
        }

        /// <summary>原始帧：十六进制字节，空格分隔</summary>
        private void OnPLCRawSendClick(object sender, RoutedEventArgs e)
        {
            string text = Prompt(((MenuItem)sender).Header.ToString(), "F0 F1 F2 08 00 01 ...");
            if (string.IsNullOrWhiteSpace(text)) return;
            try
            {
                byte[] frame = text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => byte.Parse(s, NumberStyles.HexNumber)).ToArray();
                ifparent.SendRawFrame(frame);
            }
            catch (FormatException ex) { MessageBox.Show(this, ex.Message, Title); }
        }

        /// <summary>
        /// 解析“软元件 值...”：返回软元件的监视值（按文本中的类型），values为其后的值
        /// </summary>
        private ValueStore PromptValue(string title, string sample, out string[] values)
        {
            values = new string[0];
            string text = Prompt(title, sample);
            if (string.IsNullOrWhiteSpace(text) || ifparent.MDProj == null) return null;
            var parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var info = ifparent.MDProj.ValueManager[parts[0]];
            if (info == ifparent.MDProj.ValueManager.EmptyInfo)
            {
                MessageBox.Show(this, parts[0], Title);
                return null;
            }
            values = parts.Skip(1).ToArray();
            bool isbit = ValueModel.IOBases.Contains(info.Base) || info.Base == ValueModel.Bases.M
                || info.Base == ValueModel.Bases.S || info.Base == ValueModel.Bases.SM;
            return new ValueStore(info, isbit ? ValueModel.Types.Bit : ValueModel.Types.Word, ValueModel.Bases.INVALID, 0, 0);
        }

        /// <summary>
        /// 输入一行文字，取消时返回null
        /// </summary>
        private string Prompt(string title, string text)
        {
            var box = new TextBox { Text = text, Margin = new Thickness(8), MinWidth = 320 };
            var ok = new Button { Content = "OK", IsDefault = true, Width = 80, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
            var panel = new StackPanel();
            panel.Children.Add(box);
            panel.Children.Add(ok);
            var window = new Window { Title = title, Content = panel, Owner = this, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner, ResizeMode = ResizeMode.NoResize };
            ok.Click += (s, e) => window.DialogResult = true;
            box.SelectAll();
            box.Focus();
            return window.ShowDialog() == true ? box.Text : null;
        }
    }
}
