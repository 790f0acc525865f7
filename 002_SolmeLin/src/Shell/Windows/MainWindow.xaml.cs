using System.Windows;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 主窗口：菜单和主标签页区域，命令都交给交互中心处理
    /// </summary>
    public partial class MainWindow : Window
    {
        private InteractionFacade ifparent;
        public InteractionFacade IFParent { get { return ifparent; } }

        public MainWindow(InteractionFacade _ifparent)
        {
            ifparent = _ifparent;
            InitializeComponent();
        }

        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
