using System;
using System.IO;
using System.Windows;
using SolmeLin.Core.Models;
using SolmeLin.Core.Update;
using SolmeLin.Device;
using SolmeLin.Shell.Models;
using SolmeLin.Shell.Windows;
using SolmeLin.Utility;

namespace SolmeLin
{
    /// <summary>
    /// 程序的交互中心，由App启动时创建：拥有打开的工程、主窗口和各个管理器
    /// </summary>
    public partial class InteractionFacade : IInteractionFacade
    {
        private App app;
        public App App { get { return app; } }

        private MainWindow wndMain;
        public MainWindow WNDMain { get { return wndMain; } }

        private ProjectModel mdProj;
        /// <summary>打开的工程，没有时为空</summary>
        public ProjectModel MDProj { get { return mdProj; } }
        public IProjectModel Project { get { return mdProj; } }

        private ProjectViewModel vmdProj;
        public ProjectViewModel VMDProj { get { return vmdProj; } }

        private UpdateManager mngupdate = new UpdateManager();
        /// <summary>更新通知：打开由更新版本的软件保存的工程时加入一条</summary>
        public UpdateManager MNGUpdate { get { return mngupdate; } }

        public InteractionFacade(App _app)
        {
            app = _app;
            Shell.Managers.FontManager.Load();
            wndMain = new MainWindow(this);
            InitializeWindows();
            app.MainWindow = wndMain;
            wndMain.Show();
            InitializeThreads();
            wndMain.Closed += (sender, e) => { mngcomu?.AbortAll(); SaveCommunicationParams(); console?.Dispose(); mngupdate.Dispose(); };
            if (!string.IsNullOrWhiteSpace(App.AutoOpenFileFullPath))
                LoadProject(App.AutoOpenFileFullPath, true);
        }

        #region Project
        private void SetProject(ProjectModel _project)
        {
            vmdProj?.Dispose();
            mdProj?.Dispose();
            mdProj = _project;
            vmdProj = mdProj != null ? new ProjectViewModel(mdProj) : null;
            if (mdProj != null) mdProj.ValueManager.BytesWriting += WriteValue;
            wndMain.UpdateTitle();
            OnProjectChanged();
            ProjectOpened();
        }

        /// <summary>
        /// 新建工程；设备为空时使用设备管理器中所选的设备，路径不为空时立即保存
        /// </summary>
        public bool CreateProject(string name, string path, PLCDevice device)
        {
            var project = new ProjectModel(this, name, device ?? DeviceManager.GetPLCDeviceManager().SelectDevice);
            if (!string.IsNullOrEmpty(path)) project.Save(path);
            SetProject(project);
            return true;
        }

        /// <summary>
        /// 打开工程文件，失败时工程保持不变
        /// </summary>
        /// <param name="isnotice">失败时是否提示</param>
        public bool LoadProject(string path, bool isnotice)
        {
            var project = new ProjectModel(this, Path.GetFileNameWithoutExtension(path));
            try
            {
                project.Load(path);
                if (!CheckOpenProjectNotice(project))
                {
                    project.Dispose();
                    return false;
                }
                if (project.Version > App.Version_App)
                {
                    mngupdate.Children.Add(new Information(mngupdate));
                    mngupdate.ChildrensChanged();
                }
            }
            catch (Exception e)
            {
                project.Dispose();
                if (isnotice) MessageBox.Show(wndMain, e.Message, Path.GetFileName(path), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            SetProject(project);
            return true;
        }

        /// <summary>
        /// 保存工程，未保存过的工程先选择文件；由宿主启动时把保存成功或失败告诉宿主
        /// </summary>
        /// <param name="isauto">是否为定时自动保存（自动保存时不提示）</param>
        public bool SaveProject(bool isauto)
        {
            if (mdProj == null) return false;
            if (string.IsNullOrEmpty(mdProj.FileName))
                return !isauto && wndMain.ShowSaveAsDialog();
            bool result = SaveProjectWithoutSktoolNotice(!isauto);
            mngpipe?.Send(result ? Threads.StdPipeManager.PLC_SAVE_STATE : Threads.StdPipeManager.PLC_SAVE_FAILED);
            return result;
        }

        /// <summary>
        /// 保存工程，不通知宿主
        /// </summary>
        /// <param name="isnotice">失败时是否提示</param>
        public bool SaveProjectWithoutSktoolNotice(bool isnotice = true)
        {
            if (mdProj == null) return false;
            bool result;
            try { result = mdProj.CastSave(); }
            catch (Exception e)
            {
                if (isnotice) MessageBox.Show(wndMain, e.Message, Path.GetFileName(mdProj.FileName), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            wndMain.UpdateTitle();
            return result;
        }

        /// <summary>
        /// 工程另存为
        /// </summary>
        /// <param name="isnotice">失败时是否提示</param>
        /// <param name="isrename">是否把工程名改为新文件名</param>
        public bool SaveAsProject(string path, bool isnotice, bool isrename)
        {
            if (mdProj == null) return false;
            try
            {
                if (isrename) mdProj.ProjName = Path.GetFileNameWithoutExtension(path);
                mdProj.Save(path);
            }
            catch (Exception e)
            {
                if (isnotice) MessageBox.Show(wndMain, e.Message, Path.GetFileName(path), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            wndMain.UpdateTitle();
            ProjectOpened();
            return true;
        }
        #endregion
    }
}
