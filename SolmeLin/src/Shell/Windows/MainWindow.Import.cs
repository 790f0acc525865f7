using System;
using System.Windows;
using Microsoft.Win32;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 导入菜单：选择其他品牌工程的清单文件，交给交互中心转换到当前工程
    /// </summary>
    public partial class MainWindow
    {
        private const string ListingFilter = "Listing (*.txt)|*.txt|All files (*.*)|*.*";

        /// <summary>选择要导入的清单文件，取消时返回null</summary>
        private string PickImportFile(string title, string filter = ListingFilter)
        {
            var dialog = new OpenFileDialog { Filter = filter, Title = title };
            return dialog.ShowDialog(this) == true ? dialog.FileName : null;
        }

        private void Import(string title, Action<string> import)
        {
            string filename = PickImportFile(title);
            if (filename != null) import(filename);
        }

        private void OnImportKVSClick(object sender, RoutedEventArgs e)
        {
            Import("KVS", ifparent.ImportKVS);
        }

        private void OnImportXDClick(object sender, RoutedEventArgs e)
        {
            Import("XD", f => ifparent.ImportXD(f));
        }

        private void OnImportDeltaClick(object sender, RoutedEventArgs e)
        {
            Import("Delta", f => ifparent.ImportDelta(f));
        }

        private void OnImportFPClick(object sender, RoutedEventArgs e)
        {
            Import("FP", f => ifparent.ImportFP(f));
        }

        private void OnImportGXClick(object sender, RoutedEventArgs e)
        {
            string filename = PickImportFile("GX Works", "GX Works (*.gxw)|*.gxw|All files (*.*)|*.*");
            if (filename != null) ifparent.ImportGX(filename);
        }

        private void OnImportStep7Click(object sender, RoutedEventArgs e)
        {
            Import("Step7", f => ifparent.ImportStep7(f));
        }
    }
}
