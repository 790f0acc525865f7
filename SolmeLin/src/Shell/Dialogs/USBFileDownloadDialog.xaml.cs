/*
 * Collects two .bin file paths, shown in TX_Exe and TX_Pro, set either by the browse buttons or
 * through the ExeFile and ProFile properties. The choice goes back to the owner through the Yes
 * and No events, and the owner reads the paths itself. Nothing here opens, checks or sends the
 * files.
 */
using Lierda.WPFHelper;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// USBFileDownloadDialog.xaml 的交互逻辑
    /// </summary>
    public partial class USBFileDownloadDialog : CustomDialog, IDisposable
    {
        public USBFileDownloadDialog()
        {
            InitializeComponent();
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Reads and writes the text box directly, so typed text and browse results are the same
        /// value.
        /// </summary>
        public string ExeFile
        {
            get
            {
                return TX_Exe.Text;
            }
            set
            {
                TX_Exe.Text = value;
            }
        }

        public string ProFile
        {
            get
            {
                return TX_Pro.Text;
            }
            set
            {
                TX_Pro.Text = value;
            }
        }

        /// <summary>
        /// Raised with this dialog as sender; neither event closes the dialog here.
        /// </summary>
        public event RoutedEventHandler Yes;

        public event RoutedEventHandler No;

        /// <summary>
        /// A cancelled browse leaves the current path unchanged.
        /// </summary>
        private void BN_Exe_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "bin文件|*.bin";
            var result = dialog.ShowDialog();
            if (result == true)
            {
                this.ExeFile = dialog.FileName;
            }
        }

        private void BN_Pro_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "bin文件|*.bin";
            var result = dialog.ShowDialog();
            if (result == true)
            {
                this.ProFile = dialog.FileName;
            }
        }

        private void BN_Yes_Click(object sender, RoutedEventArgs e)
        {
            if (this.Yes != null)
                this.Yes(this, e);
        }

        private void BN_No_Click(object sender, RoutedEventArgs e)
        {
            if (this.No != null)
                this.No(this, e);
        }
    }
}
