using System.IO;
using System.Windows;
using Microsoft.Win32;
using SolmeLin.Global;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 主窗口：菜单和主标签页区域，命令都交给交互中心处理
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string ProjectFilter = "Project (*.ssp)|*.ssp|Host project (*.ssr)|*.ssr";

        private InteractionFacade ifparent;
        public InteractionFacade IFParent { get { return ifparent; } }

        public MainWindow(InteractionFacade _ifparent)
        {
            ifparent = _ifparent;
            InitializeComponent();
            MI_AutoSave.IsChecked = GlobalSetting.IsSavedByTime;
            UpdateTitle();
        }

        /// <summary>
        /// 标题显示打开的工程名
        /// </summary>
        public void UpdateTitle()
        {
            var project = ifparent.MDProj;
            Title = project == null ? GlobalSetting.MainTitle
                : string.Format("{0} - {1}{2}", GlobalSetting.MainTitle, project.ProjName, project.IsModified ? "*" : "");
        }

        /// <summary>
        /// 选择文件并另存为，取消时返回false
        /// </summary>
        public bool ShowSaveAsDialog()
        {
            var dialog = new SaveFileDialog { Filter = ProjectFilter, FileName = ifparent.MDProj?.ProjName };
            return dialog.ShowDialog(this) == true && ifparent.SaveAsProject(dialog.FileName, true, true);
        }

        private void OnNewClick(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = ProjectFilter, Title = MI_New.Header.ToString() };
            if (dialog.ShowDialog(this) == true)
                ifparent.CreateProject(Path.GetFileNameWithoutExtension(dialog.FileName), dialog.FileName, null);
        }

        private void OnOpenClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = ProjectFilter };
            if (dialog.ShowDialog(this) == true)
                ifparent.LoadProject(dialog.FileName, true);
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            ifparent.SaveProject(false);
        }

        private void OnSaveAsClick(object sender, RoutedEventArgs e)
        {
            if (ifparent.MDProj != null) ShowSaveAsDialog();
        }

        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
