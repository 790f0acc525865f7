/*
 * Provides a dockable panel that lists the string monitor elements of a StringMonitorCore in
 * DG_Main and lets the user add or remove them. Core is a dependency property whose change
 * callback updates the Add and Remove buttons. Each element's View points at the grid row showing
 * it. Row Loaded, Unloaded and DataContextChanged handlers keep that link right as rows are
 * recycled.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell.Dialogs;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// StringMonitorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StringMonitorWindow : UserControl, Dock.Interface.IDockContent, INotifyPropertyChanged, IWindow
    {
        public StringMonitorWindow(IInteractionFacade _ifparent)
        {
            ifparent = _ifparent;

            InitializeComponent();
        }

        public string Header
        {
            get { return Properties.Resources.StringMonitor; }
        }

        public ushort DockID
        { get { return 0x10; } }

        public ImageSource Icon
        {
            get { return null; }
        }

        /// <summary>
        /// The static callback forwards to the instance's virtual OnCoreChanged, so subclasses can
        /// react to a new core.
        /// </summary>
        public static readonly DependencyProperty CoreProperty = DependencyProperty.Register("Core", typeof(StringMonitorCore), typeof(StringMonitorWindow), new PropertyMetadata(null, OnPropertyChanged_Core));

        public StringMonitorCore Core
        {
            get { return (StringMonitorCore)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }

        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StringMonitorWindow)
                ((StringMonitorWindow)d).OnCoreChanged(e);
        }

        protected virtual void OnCoreChanged(DependencyPropertyChangedEventArgs e)
        {
            BN_Add.IsEnabled = Core != null;
            // Remove also needs a selected row, because it only removes selected elements.
            BN_Remove.IsEnabled = Core != null && DG_Main.SelectedItem != null;
        }

        private IInteractionFacade ifparent;
        public IInteractionFacade IFParent { get { return ifparent; } }

        public event IWindowEventHandler Post;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Subscribing to DataContextChanged here lets a recycled row move its View link to
        /// whichever element it shows next.
        /// </summary>
        private void DataGridRow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is DataGridRow))
                return;
            DataGridRow row = (DataGridRow)sender;
            if (row.DataContext is StringMonitorElement)
                ((StringMonitorElement)row.DataContext).View = row;
            row.DataContextChanged += DataGridRow_DataContextChanged;
        }

        /// <summary>
        /// Clearing View and unsubscribing undoes the Loaded handler, so an unloaded row neither
        /// stays attached to an element nor keeps reacting to context changes.
        /// </summary>
        private void DataGridRow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is DataGridRow))
                return;
            DataGridRow row = (DataGridRow)sender;
            if (row.DataContext is StringMonitorElement)
                ((StringMonitorElement)row.DataContext).View = null;
            row.DataContextChanged -= DataGridRow_DataContextChanged;
        }

        /// <summary>
        /// The element the row leaves loses its View before the new one gains it, so the row is
        /// linked to at most one element at a time.
        /// </summary>
        private void DataGridRow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is DataGridRow))
                return;
            DataGridRow row = (DataGridRow)sender;
            if (e.OldValue is StringMonitorElement)
                ((StringMonitorElement)e.OldValue).View = null;
            if (e.NewValue is StringMonitorElement)
                ((StringMonitorElement)e.NewValue).View = row;
        }

        /// <summary>
        /// ShowDialog blocks until Yes or No closes the dialog. On Yes an element owned by Core is
        /// built from the entered start address and maximum length and added to Core.Items. No
        /// closes the dialog without adding anything.
        /// </summary>
        private void BN_Add_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new AddStringMonitorElementDialog())
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dialog.Yes += (sender2, e2) =>
                {
                    StringMonitorElement element = new StringMonitorElement(Core);
                    element.StartAddress = dialog.StartAddress;
                    element.MaxLength = dialog.MaxLength;
                    Core.Items.Add(element);
                    dialog.Close();
                };
                dialog.No += (sender2, e2) =>
                {
                    dialog.Close();
                };
                dialog.ShowDialog();
            }
        }

        private void BN_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (DG_Main.SelectedItems == null)
                return;
            // The selection is copied with ToArray first, because removing items from Core.Items
            // changes the grid's selection during the loop.
            foreach (StringMonitorElement element in DG_Main.SelectedItems.Cast<StringMonitorElement>().ToArray())
                Core.Items.Remove(element);
        }

        private void DG_Main_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BN_Remove.IsEnabled = Core != null && DG_Main.SelectedItem != null;
        }
    }
}
