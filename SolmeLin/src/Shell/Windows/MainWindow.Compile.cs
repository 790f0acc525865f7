using System.Windows;

namespace SolmeLin.Shell.Windows
{
    public partial class MainWindow
    {
        /// <summary>
        /// 编译打开的工程为PLC程序，没有打开的工程时不做任何事
        /// </summary>
        private void OnCompileClick(object sender, RoutedEventArgs e)
        {
            ifparent.CompileProject();
        }
    }
}
