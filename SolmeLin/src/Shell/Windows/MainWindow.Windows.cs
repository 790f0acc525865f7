using System.Windows;
using System.Windows.Controls;
using SolmeLin.Dock;
using SolmeLin.Dock.Interface;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 主窗口的面板区（DP_Main）和“视图”菜单
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// 面板区：左侧停靠工程树，下方停靠其他面板，中间为标签页，最下方为状态栏
        /// </summary>
        public void InitializePanels(MainTabControl tabcontrol, UnderBar underbar, DockManager dockmanager, IDockContent left, params IDockContent[] bottoms)
        {
            var leftplace = new TabControl() { Width = 260, TabStripPlacement = System.Windows.Controls.Dock.Bottom };
            var bottomplace = new TabControl() { Height = 220, Visibility = Visibility.Collapsed };
            DockPanel.SetDock(underbar, System.Windows.Controls.Dock.Bottom);
            DockPanel.SetDock(bottomplace, System.Windows.Controls.Dock.Bottom);
            DockPanel.SetDock(leftplace, System.Windows.Controls.Dock.Left);
            DP_Main.Children.Clear();
            DP_Main.Children.Add(underbar);
            DP_Main.Children.Add(bottomplace);
            DP_Main.Children.Add(leftplace);
            DP_Main.Children.Add(tabcontrol);
            dockmanager.Register(left, leftplace);
            foreach (var content in bottoms) dockmanager.Register(content, bottomplace);
            dockmanager.Show(left);
        }

        private void OnProjectTreeClick(object sender, RoutedEventArgs e) { ifparent.ShowProjectTree(); }
        private void OnErrorListClick(object sender, RoutedEventArgs e) { ifparent.ShowErrorList(); }
        private void OnMonitorTableClick(object sender, RoutedEventArgs e) { ifparent.ShowMonitorTable(); }
        private void OnStringMonitorClick(object sender, RoutedEventArgs e) { ifparent.ShowStringMonitor(); }
        private void OnPulseMonitorClick(object sender, RoutedEventArgs e) { ifparent.ShowPulseMonitor(); }
        private void OnValueLineClick(object sender, RoutedEventArgs e) { ifparent.ShowValueLine(); }
        private void OnCompareOpenClick(object sender, RoutedEventArgs e) { ifparent.ShowOpenCompareProjectDialog(); }
        private void OnCompareUploadClick(object sender, RoutedEventArgs e) { ifparent.UploadAndCompare(); }
        private void OnDXFViewClick(object sender, RoutedEventArgs e) { ifparent.ShowDXFView(); }
    }
}
