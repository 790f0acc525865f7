using System.Windows;

namespace SolmeLin.Shell.Windows
{
    public partial class MainWindow
    {
        /// <summary>
        /// 插入子程序（插件中的子程序插入器），没有打开的工程时不做任何事
        /// </summary>
        private void OnCreateSubRoutineClick(object sender, RoutedEventArgs e)
        {
            ifparent.ShowCreateSubRoutineDialog();
        }
    }
}
