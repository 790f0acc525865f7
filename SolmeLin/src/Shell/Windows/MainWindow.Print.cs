using System.Windows;

namespace SolmeLin.Shell.Windows
{
    public partial class MainWindow
    {
        /// <summary>
        /// 打印工程，没有打开的工程时不做任何事
        /// </summary>
        private void OnPrintClick(object sender, RoutedEventArgs e)
        {
            ifparent.ShowPrintDialog();
        }
    }
}
