/*
 * Asks how a GXW file should be opened. Four combo boxes list project types, PLC series, PLC types
 * and languages from their static Items lists, each starting on its first entry, and typed
 * properties read the choices back. The two buttons raise Ensure and Cancel with the dialog as
 * sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using SolmeLin.Utility.Files.GX;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// GXWOpenDialog.xaml 的交互逻辑
    /// </summary>
    public partial class GXWOpenDialog : CustomDialog, IDisposable
    {
        public event RoutedEventHandler Ensure;
        public event RoutedEventHandler Cancel;

        public GXWOpenDialog(String name)
        {
            InitializeComponent();
            Title = String.Format("打开GXW文件：{0}", name);
            ProjectTypeBox.ItemsSource = GXProjectType.Items;
            PlcSeriesBox.ItemsSource = GXPLCSeries.Items;
            PlcTypeBox.ItemsSource = GXPLCType.Items;
            LanguageBox.ItemsSource = GXLanguage.Items;
            ProjectTypeBox.SelectedIndex = 0;
            PlcSeriesBox.SelectedIndex = 0;
            PlcTypeBox.SelectedIndex = 0;
            LanguageBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Removes every event subscriber and detaches the item lists, so the dialog keeps no
        /// references to handlers or to the static lists.
        /// </summary>
        public void Dispose()
        {
            Ensure = null;
            Cancel = null;
            ProjectTypeBox.ItemsSource = null;
            PlcSeriesBox.ItemsSource = null;
            PlcTypeBox.ItemsSource = null;
            LanguageBox.ItemsSource = null;
        }

        /// <summary>
        /// Each selection property returns null when nothing is selected or the selected item is
        /// not of the expected type.
        /// </summary>
        public GXProjectType GXProjectType
        {
            get { return ProjectTypeBox.SelectedItem as GXProjectType; }
        }

        public GXPLCSeries GXPLCSeries
        {
            get { return PlcSeriesBox.SelectedItem as GXPLCSeries; }
        }

        public GXPLCType GXPLCType
        {
            get { return PlcTypeBox.SelectedItem as GXPLCType; }
        }

        public GXLanguage GXLanguage
        {
            get { return LanguageBox.SelectedItem as GXLanguage; }
        }

        /// <summary>
        /// Raises the event again with the dialog as sender, so handlers can read the selections
        /// from it. With no subscriber the click does nothing.
        /// </summary>
        private void BN_Yes_Click(object sender, RoutedEventArgs e)
        {
            if (Ensure != null)
            {
                Ensure(this, e);
            }
        }

        private void BN_No_Click(object sender, RoutedEventArgs e)
        {
            if (Cancel != null)
            {
                Cancel(this, e);
            }
        }
    }
}
