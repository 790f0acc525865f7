using System;
using System.IO;
using System.Xml.Linq;
using SolmeLin.Core.Simulate;
using SolmeLin.Global;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Shell.Models;
using SolmeLin.Shell.Windows;
using SolmeLin.Threads;
using SolmeLin.Utility;

namespace SolmeLin
{
    /// <summary>
    /// 交互中心的后台线程、查找/替换面板、仿真、宿主管道，以及最近打开和备份的工程列表
    /// </summary>
    public partial class InteractionFacade
    {
        private AutoSaveManager mngsave;
        private AutoInstManager mnginst;
        private FindReplaceManager mngfindreplace;
        private ViewThreadManager mngview;
        private StdPipeManager mngpipe;
        private SimulateManager mngsimu;
        private ProjectFileManager mngprojfile;
        private FindWindow wndfind;
        private ReplaceWindow wndreplace;

        #region Properties
        public AutoSaveManager MNGSave { get { return mngsave; } }
        public AutoInstManager MNGInst { get { return mnginst; } }
        public FindReplaceManager MNGFindReplace { get { return mngfindreplace; } }
        public ViewThreadManager MNGView { get { return mngview; } }
        /// <summary>与宿主程序的管道，不是由宿主启动时为空</summary>
        public StdPipeManager MNGPipe { get { return mngpipe; } }
        public SimulateManager MNGSimu { get { return mngsimu; } }
        /// <summary>最近打开和备份的工程</summary>
        public ProjectFileManager MNGProjFile { get { return mngprojfile; } }
        public FindWindow WNDFind { get { return wndfind; } }
        public ReplaceWindow WNDReplace { get { return wndreplace; } }

        /// <summary>
        /// 最近打开和备份的工程列表保存在程序目录下的这个文件中
        /// </summary>
        public static string ProjectFilesPath { get { return Path.Combine(FileHelper.AppRootPath, "ProjectFiles.xml"); } }
        /// <summary>
        /// 打开工程时，工程文件的备份放在这个目录中
        /// </summary>
        public static string BackupPath { get { return Path.Combine(FileHelper.AppRootPath, "Backup"); } }
        #endregion

        #region Start and close
        /// <summary>
        /// 创建并启动后台线程（宿主模式下还有管道线程）和查找/替换面板，读入工程列表，接收主窗口的模式事件；主窗口关闭时停止线程并保存工程列表
        /// </summary>
        private void InitializeThreads()
        {
            mngsimu = new SimulateManager(this);
            wndMain.Post += OnMainWindowPost;
            wndfind = new FindWindow(this);
            wndreplace = new ReplaceWindow(this);
            wndMain.AttachFindReplace(dockmanager, wndfind, wndreplace);
            wndMain.AttachClipboard(tcmain);
            // Host mode means the program was started with SamDraw start info. The same test
            // decides whether the pipe exists.
            mngprojfile = new ProjectFileManager(this) { IsHostMode = App.SamDrawStartInfo != null };
            // The list must be loaded before the menus are attached so that they show the saved
            // entries.
            LoadProjectFiles();
            wndMain.AttachProjectFileMenus(mngprojfile);
            // All managers are created before any of them starts.
            mngsave = new AutoSaveManager(this);
            mnginst = new AutoInstManager(this);
            mngfindreplace = new FindReplaceManager(this);
            mngview = new ViewThreadManager(this);
            mngsave.Start();
            mnginst.Start();
            mngfindreplace.Start();
            mngview.Start();
            // The pipe exists only in host mode, so MNGPipe stays null otherwise.
            if (App.SamDrawStartInfo != null)
            {
                mngpipe = new StdPipeManager(this);
                mngpipe.Start();
            }
            wndMain.Closed += (sender, e) => CloseThreads();
        }

        /// <summary>
        /// 停止所有线程，保存工程列表
        /// </summary>
        private void CloseThreads()
        {
            // Any manager that was never created, such as the pipe outside host mode, is skipped.
            foreach (BaseThreadManager mng in new BaseThreadManager[] { mngsave, mnginst, mngfindreplace, mngview, mngpipe })
                mng?.Abort();
            // The simulation manager is disposed only after the threads are aborted.
            mngsimu?.Dispose();
            SaveProjectFiles();
        }

        /// <summary>
        /// 打开、新建或另存为工程之后：记入最近打开的工程；打开已有的文件时先备份它
        /// </summary>
        private void ProjectOpened()
        {
            // A project that has never been saved has no file name yet, so nothing is recorded.
            if (mdProj == null || string.IsNullOrEmpty(mdProj.FileName) || mngprojfile == null) return;
            mngprojfile.AddRecent(mdProj.ProjName, mdProj.FileName);
            // A new project whose file does not exist yet is recorded as recent but not backed up.
            if (File.Exists(mdProj.FileName))
            {
                try
                {
                    Directory.CreateDirectory(BackupPath);
                    // The name is the original name plus a 14-digit timestamp and the original
                    // extension, for example A.ssp becomes A_ followed by the digits and then
                    // .ssp. Two opens within the same second write to the same backup, and the
                    // copy overwrites it.
                    string backup = Path.Combine(BackupPath, string.Format("{0}_{1:yyyyMMddHHmmss}{2}",
                        Path.GetFileNameWithoutExtension(mdProj.FileName), DateTime.Now, Path.GetExtension(mdProj.FileName)));
                    File.Copy(mdProj.FileName, backup, true);
                    mngprojfile.AddBackup(mdProj.ProjName, backup);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            SaveProjectFiles();
        }

        private void LoadProjectFiles()
        {
            try
            {
                // A missing file leaves the list empty.
                if (File.Exists(ProjectFilesPath))
                    mngprojfile.Load(XElement.Load(ProjectFilesPath));
            }
            catch (Exception)
            {
                // 文件损坏时从空列表开始
            }
        }

        private void SaveProjectFiles()
        {
            // This can be called before InitializeThreads, and then there is nothing to save.
            if (mngprojfile == null) return;
            try
            {
                var xele = new XElement("ProjectFiles");
                mngprojfile.Save(xele);
                xele.Save(ProjectFilesPath);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
        #endregion

        #region Simulated COM link
        /// <summary>
        /// 仿真串口连接：先向其他实例索取信息，收齐（或等待1秒）后显示对话框
        /// </summary>
        public void ShowSimuCommBuildDialog()
        {
            var mng = App.MNGAppInact;
            if (mng == null) return;
            // This flag makes the dialog open exactly once, whichever comes first: the reply or
            // the timeout. Interlocked is needed because the timeout continuation runs on a
            // thread-pool thread. BeginInvoke moves the opening onto the main window's thread.
            int opened = 0;
            Action open = () =>
            {
                if (System.Threading.Interlocked.Exchange(ref opened, 1) == 0)
                    wndMain.Dispatcher.BeginInvoke(new Action(OpenSimuCommBuildDialog));
            };
            System.Windows.RoutedEventHandler received = null;
            // The handler removes itself so that later replies do not open the dialog again.
            received = (sender, e) => { mng.ReceiveAllAppInfos -= received; open(); };
            // Subscribing before Post ensures a fast reply is not missed.
            mng.ReceiveAllAppInfos += received;
            mng.Post(AppInteractionMessage.Types.RequireAppInfos);
            // After 1000 ms the dialog opens with whatever information has arrived, and the
            // handler is removed.
            System.Threading.Tasks.Task.Delay(1000).ContinueWith(t => { mng.ReceiveAllAppInfos -= received; open(); });
        }

        private void OpenSimuCommBuildDialog()
        {
            var dialog = new SimuCommBuildDialog(this) { Owner = wndMain };
            dialog.Ensure += (sender, e) =>
            {
                // On Ensure both ports are applied, RS-232 first and then RS-485.
                LinkSimuCOM(mngsimu.MNGCOM232, (int)AppInteractionInfo.COMType.SERIAL_232, dialog.Select232);
                LinkSimuCOM(mngsimu.MNGCOM485, (int)AppInteractionInfo.COMType.SERIAL_485, dialog.Select485);
                dialog.Close();
            };
            dialog.Cancel += (sender, e) => dialog.Close();
            dialog.ShowDialog();
        }

        /// <summary>
        /// 选了另一个实例的串口时，先断开本口原来的连接，再连到所选的口并启动本口的线程；选“无”时断开并停止线程
        /// </summary>
        private void LinkSimuCOM(SimulateCOMManager port, int comid, SimuCommSelectItem item)
        {
            var mng = App.MNGAppInact;
            // With no selection the port is left as it is.
            if (item == null) return;
            // Any choice other than another instance's port frees this port and stops its thread.
            if (item.Type != SimuCommSelectItem.Types.Simulate)
            {
                if (port.ThAlive) port.Abort();
                port.OccupyType = AppInteractionInfo.COMInfo.Types.Free;
                return;
            }
            // The old link is closed only while this port's thread is running.
            if (port.ThAlive) mng.Simu_CloseCOM(mng.AppID, comid);
            mng.Simu_BuildCOMLinker(mng.AppID, comid, item.Info.AppID, item.COMID);
            // The occupy type is set before the thread starts.
            port.OccupyType = AppInteractionInfo.COMInfo.Types.Simulate_Inner;
            port.Start();
        }
        #endregion

        #region Host
        /// <summary>
        /// 顺控图（SFC）编辑模式的工程回到梯形图编辑模式，编译使用梯形图程序
        /// </summary>
        public void MonitorProject()
        {
            // Only SFC mode is changed. Other modes stay as they are.
            if (mdProj != null && mdProj.LadderMode == LadderModes.SFC)
                mdProj.LadderMode = LadderModes.Normal;
        }

        /// <summary>
        /// 宿主程序要求编译（SAM3）：编译打开的工程，成功时返回true（宿主收到SAM4）
        /// </summary>
        public bool CompileToSamDraw()
        {
            // Without a project nothing is compiled and the result is false.
            return mdProj != null && CompileProject(false);
        }
        #endregion
    }
}
