using System.Windows;
using System.Windows.Input;
using SolmeLin.Core.Generate;
using SolmeLin.Core.Helpers;
using SolmeLin.Utility;

namespace SolmeLin
{
    /// <summary>
    /// 编译：把打开的工程生成为C程序，编译为PLC程序downc.bin（下载时发送CompiledBinPath）
    /// </summary>
    public partial class InteractionFacade
    {
        /// <summary>编译得到的PLC程序</summary>
        public static string CompiledBinPath { get { return InstHelper.BinPath; } }

        /// <summary>
        /// 编译打开的工程：无法生成的指令、Flash/RAM溢出或编译失败时提示并返回false
        /// </summary>
        /// <param name="showsuccess">成功时是否提示并询问是否下载（宿主要求的编译由宿主提示）</param>
        public bool CompileProject(bool showsuccess = true)
        {
            if (mdProj == null) return false;
            // App是WPF类：在这里读一次，编译助手本身不引用它
            CompilerHelper.IsRT1061 = App.SolmeLinStartInfo?.IsRT1061 ?? false;
            CompilerHelper.IsWindowsXP = App.Version_Win == App.WindowsVersions.WindowsXP;
            string error;
            // The wait cursor is reset in finally, even if Generate or Compile throws.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                var errors = InstHelper.Generate(mdProj);
                // The error list is updated before compiling, so generation errors are shown even
                // when compilation then fails.
                UpdateErrorList(errors);
                error = InstHelper.Compile(mdProj, errors);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            if (error != null)
                MessageBox.Show(wndMain, error, Global.GlobalSetting.MainTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            else if (showsuccess && MessageBox.Show(wndMain, "Compiled: " + CompiledBinPath + "\nDownload to the PLC?", Global.GlobalSetting.MainTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                DownloadProject(CompiledBinPath);
            return error == null;
        }
    }
}
