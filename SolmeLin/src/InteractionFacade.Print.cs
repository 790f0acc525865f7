using SolmeLin.Core.Models;
using SolmeLin.Core.Print;
using SolmeLin.Shell.Dialogs.Print;

namespace SolmeLin
{
    /// <summary>
    /// 打印工程：打印对话框（打印、打印机选择、页面设置、预览和各项打印设置）
    /// </summary>
    public partial class InteractionFacade
    {
        #region 打印
        /// <summary>
        /// 打开打印对话框打印当前工程，没有打开的工程时不做任何事。关闭时保存字体设置并释放打印机。
        /// </summary>
        public void ShowPrintDialog()
        {
            if (mdProj == null) return;
            // The using blocks dispose the dialog first and then the printer, also when ShowDialog
            // throws.
            using (var printer = new SamPrinter(mdProj) { EleInit = WNDEleInit })
            using (var dialog = new PrinterDialog())
            {
                dialog.Core = printer;
                dialog.ShowDialog();
            }
        }
        #endregion
    }
}
