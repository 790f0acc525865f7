/*
 * Asks which KVS PLC type to open a file with: one combo box lists KVSPLCType.Items starting on
 * the first entry, and the buttons raise Yes or No with the dialog as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// KVSOpenDialog.xaml 的交互逻辑
    /// </summary>
    public partial class KVSOpenDialog : CustomDialog, IDisposable
    {
        public KVSOpenDialog(String name)
        {
            InitializeComponent();
            Title = String.Format("打开KVS文件：{0}", name);
            PlcTypeBox.ItemsSource = KVSPLCType.Items;
            PlcTypeBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Removes the Yes and No subscribers and detaches the static item list.
        /// </summary>
        public void Dispose()
        {
            Yes = null;
            No = null;
            PlcTypeBox.ItemsSource = null;
        }

        /// <summary>
        /// Null when nothing is selected or the selected item is not a KVSPLCType.
        /// </summary>
        public KVSPLCType PLCType
        {
            get { return PlcTypeBox.SelectedItem as KVSPLCType; }
        }

        public event RoutedEventHandler Yes;
        public event RoutedEventHandler No;

        private void BN_Yes_Click(object sender, RoutedEventArgs e)
        {
            if (Yes != null)
            {
                Yes(this, e);
            }
        }

        private void BN_No_Click(object sender, RoutedEventArgs e)
        {
            if (No != null)
            {
                No(this, e);
            }
        }
    }
}
