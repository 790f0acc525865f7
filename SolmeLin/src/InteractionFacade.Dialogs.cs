using System;
using System.Diagnostics;
using System.Windows;
using Norrotor.Protocol;
using SolmeLin.Core.Communication;
using SolmeLin.Core.Models;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Shell.Dialogs.Progress;
using SolmeLin.Shell.Managers;
using SolmeLin.Utility;

namespace SolmeLin
{
    /// <summary>
    /// 对话框：消息、密码、添加监视、打开工程时的提示、扩展模块检测、字体预览
    /// </summary>
    public partial class InteractionFacade
    {
        #region Messages
        public void ShowInfo(string message)
        {
            LocalizedMessageBox.Show(message, LocalizedMessageIcon.Information, wndMain);
        }

        public void ShowWarning(string message)
        {
            LocalizedMessageBox.Show(message, LocalizedMessageIcon.Warning, wndMain);
        }

        public LocalizedMessageResult ShowYesNo(string message, string title, Window owner)
        {
            // A null owner falls back to the main window.
            return LocalizedMessageBox.Show(message, title, LocalizedMessageButton.YesNo, LocalizedMessageIcon.Question, owner ?? wndMain);
        }

        /// <summary>
        /// 用默认浏览器打开网址（没有协议时加http://）
        /// </summary>
        public void ShowWebsite(string url)
        {
            if (!url.Contains("://")) url = "http://" + url;
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                // A failure to start the browser shows the URL so it can be opened by hand.
                ShowWarning(string.Format("{0}\n{1}", url, e.Message));
            }
        }
        #endregion

        #region Dialogs
        /// <summary>
        /// 输入密码：取消或密码不对时返回false
        /// </summary>
        /// <param name="check">检查（密码，身份码）</param>
        public bool ShowPasswordDialog(Func<string, string, bool> check, string title, string message, Window owner)
        {
            // Stays false if the dialog is closed without confirming.
            bool result = false;
            using (var dialog = new PasswordDialog(title, message))
            {
                dialog.Owner = owner ?? wndMain;
                dialog.EnsureButtonClick += (sender, e) =>
                {
                    // Only one attempt: the dialog closes whether or not the check passes.
                    result = check(dialog.Password, dialog.Identify);
                    if (!result)
                        LocalizedMessageBox.Show(Properties.Resources.Password_Error, LocalizedMessageIcon.Error, dialog);
                    dialog.Close();
                };
                dialog.ShowDialog();
            }
            return result;
        }

        /// <summary>
        /// 添加监视：确定时把结果交给callback，callback返回true时关闭对话框
        /// </summary>
        public void ShowAddMonitorValueDialog(Func<AddMonitorValueDialog_Result, bool> callback)
        {
            if (mdProj == null) return;
            using (var dialog = new AddMonitorValueDialog(this))
            {
                dialog.Owner = wndMain;
                // When callback returns false, the dialog stays open so the entry can be
                // corrected.
                dialog.Ensure += (sender, e) => { if (callback(new AddMonitorValueDialog_Result(dialog))) dialog.Close(); };
                dialog.Cancel += (sender, e) => dialog.Close();
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// 供通信管理器显示分步进度：在界面线程上建立并显示
        /// </summary>
        public ProgressScheduleDialog CreateProgressScheduleDialog(string title)
        {
            // Called from a background thread. Invoke waits so the created dialog can be returned.
            return (ProgressScheduleDialog)wndMain.Dispatcher.Invoke(new Func<ProgressScheduleDialog>(() =>
            {
                var dialog = new ProgressScheduleDialog(title) { Owner = wndMain };
                dialog.Show();
                return dialog;
            }));
        }

        /// <summary>
        /// 下载并在进度列表中显示进度（在后台线程调用）；结束时条目显示结果，按“完成”关闭
        /// </summary>
        private CommuicationError DownloadWithProgress(byte[] exe, byte[] pro)
        {
            var dialog = CreateProgressScheduleDialog(Properties.Resources.IapDownloadDialog_Downloading);
            var item = dialog.Add(Properties.Resources.IapDownloadDialog_Downloading, ProgressStatus.Percentage);
            // A zero total counts as finished, e.g. done 512 of 2048 gives 25, total 0 gives 100.
            var result = MNGComu.Download(exe, pro, (done, total) => dialog.Update(item, i => i.Percentage = total > 0 ? done * 100.0 / total : 100));
            // The item shows the final result and stays until the user closes the dialog.
            dialog.Update(item, i =>
            {
                i.Text = result == CommuicationError.Success ? Properties.Resources.MessageBox_Download_Successd : Properties.Resources.Download_Fail;
                i.Status = result == CommuicationError.Success ? ProgressStatus.Finish : ProgressStatus.Error;
            });
            return result;
        }

        /// <summary>
        /// 打开工程前的提示（版本、库函数块、密码）。返回false时不打开。
        /// 工程启用了密码时必须输入正确的密码
        /// </summary>
        public bool CheckOpenProjectNotice(ProjectModel project)
        {
            var flag = OpenProjectNotionDialog.Flags.None;
            if (project.Version < App.Version_App) flag |= OpenProjectNotionDialog.Flags.LowerVersion;
            if (project.Version > App.Version_App) flag |= OpenProjectNotionDialog.Flags.LaterVersion;
            // A confirmed dialog still cannot open such a project; see the return value.
            if (project.MinorAppVersion > App.Version_App) flag |= OpenProjectNotionDialog.Flags.NotSupportedVersion;
            if (project.PasswordIsEnable) flag |= OpenProjectNotionDialog.Flags.Password;
            // 旧版本的工程带着它自己的库函数块：提示，可选择去掉
            if (project.Version < App.Version_App && !project.Nolibrary) flag |= OpenProjectNotionDialog.Flags.Library;
            // Without any flag, the project opens without a dialog.
            if (flag == OpenProjectNotionDialog.Flags.None) return true;
            bool result = false;
            using (var dialog = new OpenProjectNotionDialog(project, flag))
            {
                dialog.Owner = wndMain;
                dialog.Ensure += (sender, e) =>
                {
                    // Confirming does nothing until the dialog allows it, e.g. until a required
                    // password is correct. The dialog stays open meanwhile.
                    result = dialog.IsEnsureEnable;
                    if (!result) return;
                    // The library is dropped only on confirmation. Cancelling leaves the project
                    // unchanged.
                    if (dialog.IsLibraryRemoving) project.Nolibrary = true;
                    dialog.Close();
                };
                dialog.Cancel += (sender, e) => dialog.Close();
                dialog.ShowDialog();
            }
            // NotSupportedVersion always returns false, even after a confirmation.
            return result && (flag & OpenProjectNotionDialog.Flags.NotSupportedVersion) == 0;
        }
        #endregion

        #region Fonts
        /// <summary>
        /// FBD视图改用预览的字体（字体设置界面打开期间）
        /// </summary>
        public void LoadFBDDemo()
        {
            FBDViewRow.Load(DemoFontManager.GetFBDNetwork(), DemoFontManager.GetFBDValue(), DemoFontManager.GetFBDComment(), DemoFontManager.GetFBDTable());
        }

        /// <summary>
        /// FBD视图改回保存的字体
        /// </summary>
        public void LoadFBDFonts()
        {
            FBDViewRow.Load(FontManager.GetFBDNetwork(), FontManager.GetFBDValue(), FontManager.GetFBDComment(), FontManager.GetFBDTable());
        }
        #endregion

        #region Expansion modules
        /// <summary>
        /// 从PLC读出所接的扩展模块，按顺序填入参数；通信失败时提示，参数不变
        /// </summary>
        public void MeasureExpansionModule(ExpansionModuleParams core)
        {
            ICommunicationCommand command = new ModuleNumberCommand();
            if (!MNGComu.CommunicationHandle(command))
            {
                ShowWarning(Properties.Resources.MessageBox_Communication_Failed);
                MNGComu.AbortAll();
                return;
            }
            // Counts above UNIT_COUNT are cut off. Only that many modules are queried, one per
            // index.
            int number = Math.Min((command as ModuleNumberCommand).Number, ExpansionModuleParams.UNIT_COUNT);
            var infos = new ModuleInfo[number];
            for (int i = 0; i < number; i++)
            {
                command = new ModuleMessageCommand(i);
                if (!MNGComu.CommunicationHandle(command))
                {
                    // Any failed query returns before the parameters are touched, so they keep
                    // their previous values.
                    ShowWarning(Properties.Resources.MessageBox_Communication_Failed);
                    MNGComu.AbortAll();
                    return;
                }
                infos[i] = (command as ModuleMessageCommand).ModuleInfo;
            }
            // Disconnect once all reads succeed, before updating the parameters.
            MNGComu.AbortAll();
            core.UseExpansionModule = number > 0;
            for (int i = 0; i < core.Children.Count; i++)
            {
                var unit = core.Children[i];
                if (i < number)
                {
                    // The module type indexes Formats. A null format leaves the unit disabled.
                    unit.ModuleType = ExpansionUnitModuleParams.Formats[(int)infos[i].Type];
                    unit.BarCode = infos[i].BarCode;
                    unit.Version = infos[i].Version;
                    unit.IsEnabled = unit.ModuleType != null;
                }
                else unit.IsEnabled = false;
            }
            core.ExistCount = number;
        }
        #endregion
    }
}
