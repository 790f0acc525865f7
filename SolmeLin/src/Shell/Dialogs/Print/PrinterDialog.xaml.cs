/*
 * Print dialog wrapped around a SamPrinter held in Core. Assigning a printer calls its
 * DialogEnter; replacing or clearing it first saves the old printer's global font settings and
 * then calls its DialogLeave. Dispose clears Core, so the leave steps also run when the dialog is
 * disposed. The buttons forward to the printer's print, printer setup, page setup and preview
 * actions, and Cancel closes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SolmeLin.Core.Print;

namespace SolmeLin.Shell.Dialogs.Print
{
    /// <summary>
    /// PrinterDialog.xaml 的交互逻辑
    /// </summary>
    public partial class PrinterDialog : CustomDialog, IDisposable
    {
        public static readonly DependencyProperty CoreProperty;

        static PrinterDialog()
        { CoreProperty = DependencyProperty.Register("Core", typeof(SamPrinter), typeof(PrinterDialog), new PropertyMetadata(null, OnPropertyChanged_Core)); }

        public PrinterDialog() : base()
        { InitializeComponent(); }

        public SamPrinter Core
        {
            get { return GetValue(CoreProperty) as SamPrinter; }
            set { SetValue(CoreProperty, value); }
        }
        static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { if (d is PrinterDialog) { (d as PrinterDialog).OnCoreChanged(e); } }
        protected virtual void OnCoreChanged(DependencyPropertyChangedEventArgs e)
        {
            // The font settings are saved before DialogLeave is called on the outgoing printer.
            if (e.OldValue is SamPrinter) { (e.OldValue as SamPrinter).FtSet.SaveGlobal(); (e.OldValue as SamPrinter).DialogLeave(); }
            if (e.NewValue is SamPrinter) { (e.NewValue as SamPrinter).DialogEnter(); }
            // Core is already the new value here, so it is the incoming printer's ladder settings
            // that get refreshed.
            Core?.LdSet?.Refresh();
        }

        public void Dispose()
        { Core = null; }

        private void BN_Print_Click(object sender, RoutedEventArgs e)
        { Core.PrDoc.Print(); }

        private void BN_Printer_Click(object sender, RoutedEventArgs e)
        { Core.ShowDialog_Print(); }

        private void BN_Page_Click(object sender, RoutedEventArgs e)
        { Core.ShowDialog_PageSetup(); }

        private void BN_Preview_Click(object sender, RoutedEventArgs e)
        { Core.ShowDialog_PrintPreview(); }

        /// <summary>
        /// Cancel only closes the dialog; the printer is left through Dispose or by replacing Core.
        /// </summary>
        private void BN_Cancel_Click(object sender, RoutedEventArgs e)
        { Close(); }
    }
}
