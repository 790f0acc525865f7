using System.Windows;
using System.Windows.Input;

namespace SolmeLin.Shell
{
    /// <summary>
    /// 对话框基类：居中于主窗口，不在任务栏显示；Esc取消，Enter确定
    /// </summary>
    public class CustomDialog : Window
    {
        public CustomDialog()
        {
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var main = Application.Current?.MainWindow;
            if (main != null && main != this && main.IsLoaded) Owner = main;
        }

        #region Events
        /// <summary>确定</summary>
        public event RoutedEventHandler Ensure;
        /// <summary>取消</summary>
        public event RoutedEventHandler Cancel;
        /// <summary>删除</summary>
        public event RoutedEventHandler Remove;

        protected void InvokeEnsure(RoutedEventArgs e) { Ensure?.Invoke(this, e); }
        protected void InvokeCancel(RoutedEventArgs e) { Cancel?.Invoke(this, e); }
        protected void InvokeRemove(RoutedEventArgs e) { Remove?.Invoke(this, e); }
        #endregion

        /// <summary>
        /// Esc：有订阅者时发出Cancel，否则直接关闭；Enter：有订阅者时发出Ensure
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled) return;
            if (e.Key == Key.Escape)
            {
                if (Cancel != null) InvokeCancel(new RoutedEventArgs());
                else Close();
                e.Handled = true;
            }
            else if (e.Key == Key.Enter && Ensure != null)
            {
                InvokeEnsure(new RoutedEventArgs());
                e.Handled = true;
            }
        }
    }
}
