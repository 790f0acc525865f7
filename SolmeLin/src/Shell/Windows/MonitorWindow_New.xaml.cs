/*
 * A WPF user control that edits the monitor tables of a MonitorModel: a combo box picks the
 * current table and a data grid lists that table's elements. The toolbar and menu handlers change
 * the model directly, then raise PropertyChanged for Children or TableChildren so anything bound
 * to those properties refreshes. Adding an element turns a base and offset into an address string,
 * resolves it through the facade's ValueManager, and reuses or creates a matching ValueStore.
 * Renaming swaps the combo box for a text box, guarded by the isrenaming flag. A companion panel
 * walks up its parents to register itself as ItemPanel.
 */
using Microsoft.Win32;
using SolmeLin.Core.Models;
using SolmeLin.Properties;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// MonitorWindow_New.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorWindow_New : UserControl, IWindow, INotifyPropertyChanged
    {
        #region Base

        /// <summary>
        /// The facade is stored before the XAML is built, and InitializeButton runs after
        /// InitializeComponent because it uses the BT_ fields that InitializeComponent creates.
        /// </summary>
        public MonitorWindow_New(InteractionFacade _ifparent)
        {
            ifparent = _ifparent;

            InitializeComponent();
            InitializeButton();
        }

        #endregion

        #region Values

        private InteractionFacade ifparent;
        public InteractionFacade IFParent { get { return ifparent; } }
        IInteractionFacade IWindow.IFParent { get { return ifparent; } }
        public ValueManager ValueManager
        {
            // Null when no facade was given, so code reaching ValueManager through this property
            // needs a facade.
            get { return ifparent?.MNGValue; }
        }

        private MonitorModel core;

        public MonitorModel Core
        {
            get { return core; }
            set
            {
                // Assigning the same model raises nothing; a new model raises both names, because
                // TableChildren also depends on core through the selected table.
                if (core == value)
                    return;
                core = value;

                InvokePropertyChanged("Children");
                InvokePropertyChanged("TableChildren");
            }
        }

        private MonitorWindow_DataGridItemPanel itempanel;

        public MonitorWindow_DataGridItemPanel ItemPanel
        {
            get { return itempanel; }
            set { itempanel = value; }
        }

        public IList<MonitorTable> Children
        {
            get
            {
                // A new empty array lets callers enumerate with no null check, but it is
                // fixed-size, so adding to it throws.
                if (core == null)
                    return new MonitorTable[0];
                return core.Children;
            }
        }

        public IList<MonitorElement> TableChildren
        {
            get
            {
                if (CurrentTable == null)
                    return new MonitorElement[0];
                return CurrentTable.Children;
            }
        }

        public MonitorTable CurrentTable
        {
            get
            {
                // Any selection that is not a MonitorTable, including no selection, reads as null.
                // Setting the selection fires CB_Table_SelectionChanged, which refreshes the
                // buttons and TableChildren.
                if (!(CB_Table.SelectedItem is MonitorTable))
                    return null;
                return (MonitorTable)CB_Table.SelectedItem;
            }
            set
            {
                CB_Table.SelectedItem = value;
            }
        }

        public IEnumerable<MonitorElement> SelectedElements
        {
            get
            {
                IList list = DG_Main.SelectedItems;
                if (list == null)
                    return null;
                // Cast is lazy and reads the live grid selection each time it is enumerated, so
                // callers that change the table while iterating must copy it first, as
                // BT_Del_Click does with ToArray.
                return list.Cast<MonitorElement>();
            }
        }

        public MonitorElement SelectedElement
        {
            get
            {
                if (!(DG_Main.SelectedItem is MonitorElement))
                    return null;
                return (MonitorElement)DG_Main.SelectedItem;
            }
        }

        public ValueStore AllocValueStore(ValueInfo vinfo, ValueModel.Types datatype, ValueModel.Bases intra, int intraoffset, int flag)
        {
            // A store is reused only when type, index base, index offset and flag all match. For
            // example, adding the same address twice as the same type gives two elements that
            // share one store, while a different flag creates a second store.
            ValueStore vstore = vinfo.Stores.Where(vs => vs.Type == datatype && vs.Intra == intra && vs.IntraOffset == intraoffset && vs.Flag == flag).FirstOrDefault();
            if (vstore == null)
            {
                vstore = new ValueStore(vinfo, datatype, intra, intraoffset, flag);
                vinfo.Stores.Add(vstore);
            }
            return vstore;
        }

        #endregion

        #region UI

        protected void InitializeButton()
        {
            BT_Add.Content = new ToolbarIcon(BT_Add, 76, 24, 24);
            BT_AddQ.Content = new ToolbarIcon(BT_AddQ, 79, 24, 24);
            BT_Del.Content = new ToolbarIcon(BT_Del, 34, 24, 24);
            BT_DelA.Content = new ToolbarIcon(BT_DelA, 80, 24, 24);
        }

        protected void UpdateButtonEnable()
        {
            // Add, quick add and delete-all need a model; single delete needs a selected grid row.
            BT_Add.IsEnabled = core != null;
            BT_AddQ.IsEnabled = core != null;
            BT_Del.IsEnabled = SelectedElement != null;
            BT_DelA.IsEnabled = core != null;
        }

        protected void EnterRename()
        {
            // Returning while already renaming keeps a second call from overwriting text the user
            // is typing.
            if (isrenaming || CurrentTable == null)
                return;
            isrenaming = true;
            TO_Rename.Text = CurrentTable.Name;
            CB_Table.Visibility = Visibility.Collapsed;
            // Showing the text box fires TO_Rename_IsVisibleChanged, which focuses it and selects
            // its text.
            TO_Rename.Visibility = Visibility.Visible;
        }

        protected void ApplyRename()
        {
            // Empty input falls back to the default table name from resources; FindAnotherName
            // then makes the result unique.
            CurrentTable.Name = TO_Rename.Text.Length == 0 ? Properties.Resources.PTV_Table : TO_Rename.Text;
            FindAnotherName(CurrentTable);
        }

        protected void FindAnotherName(MonitorTable table)
        {
            // Suffixes are always added to the name the table had on entry, not to the growing
            // name. With "Table" and "Table_1" already present, a new "Table" becomes "Table_1",
            // clashes again, and ends as "Table_2".
            string basename = table.Name;
            int num = 0;
            // The table itself is excluded, so it may already be in Children, as it is when
            // MI_AddT_Click calls this.
            while (Children.FirstOrDefault(t => t != table && t.Name == table.Name) != null)
                table.Name = string.Format("{0}_{1}", basename, ++num);
        }

        protected void LeaveRename()
        {
            if (!isrenaming)
                return;
            // The flag is cleared before the text box is hidden, so a focus loss caused by hiding
            // it does not commit a second time.
            isrenaming = false;
            CB_Table.Visibility = Visibility.Visible;
            TO_Rename.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        public event IWindowEventHandler Post;

        protected void InvokePropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        #endregion

        private void BT_Add_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentTable == null)
                return;
            ifparent.ShowAddMonitorValueDialog(result =>
            {
                foreach (var single in result.GetMultiResults())
                {
                    // Offsets of IO bases are written with ValueConverter.IntToDex; other bases
                    // use the plain decimal offset.
                    string addr = string.Format("{0}{1}", single.Base, ValueModel.IOBases.Contains(single.Base) ? ValueConverter.IntToDex(single.Offset) : single.Offset);
                    ValueInfo vinfo = ValueManager[addr];
                    // Addresses that do not resolve are skipped without a message, and the rest of
                    // the results are still added.
                    if (vinfo == null || vinfo == ValueManager.EmptyInfo)
                        continue;
                    ValueStore vstore = AllocValueStore(vinfo, single.Type, single.Intra, single.IntraOffset, single.Flag);
                    MonitorElement element = new MonitorElement(CurrentTable, vstore);
                    CurrentTable.Add(element);
                }
                // One notification after the loop, not one for each added element.
                InvokePropertyChanged("TableChildren");
                return true;
            });
        }

        private void BT_AddQ_Click(object sender, RoutedEventArgs e)
        {
            // Quick add: the address after the selected element (or the last one) with the same
            // data type and index; 32-bit types step two words. An empty table opens the dialog.
            MonitorElement last = SelectedElement ?? TableChildren.LastOrDefault();
            if (last == null) { BT_Add_Click(sender, e); return; }
            ValueStore store = last.Store;
            bool isdouble = store.Type == ValueModel.Types.DWord || store.Type == ValueModel.Types.UDWord || store.Type == ValueModel.Types.DHex || store.Type == ValueModel.Types.Float || store.Type == ValueModel.Types.DUINT;
            // For example, a DWord element at offset 10 leads to offset 12, and a Word element at
            // offset 10 leads to offset 11.
            int offset = store.Offset + (isdouble ? 2 : 1);
            string addr = string.Format("{0}{1}", store.Base, ValueModel.IOBases.Contains(store.Base) ? ValueConverter.IntToDex(offset) : offset);
            ValueInfo vinfo = ValueManager[addr];
            // If the next address does not resolve, nothing is added and no message is shown.
            if (vinfo == null || vinfo == ValueManager.EmptyInfo)
                return;
            CurrentTable.Add(new MonitorElement(CurrentTable, AllocValueStore(vinfo, store.Type, store.Intra, store.IntraOffset, store.Flag)));
            InvokePropertyChanged("TableChildren");
        }

        private void BT_Del_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedElements == null)
                return;
            // ToArray takes a copy first, because removing rows from the table changes the grid
            // selection that SelectedElements reads. Each element is disposed before it is
            // removed.
            foreach (MonitorElement mele in SelectedElements.ToArray())
            {
                mele.Dispose();
                CurrentTable.Remove(mele);
            }
            InvokePropertyChanged("TableChildren");
        }

        private void BT_DelA_Click(object sender, RoutedEventArgs e)
        {
            // Every table is disposed before the list is cleared, and one default table is then
            // added so the model still has a table to select.
            foreach (MonitorTable table in core.Children)
                table.Dispose();
            core.Children.Clear();
            MonitorTable table0 = new MonitorTable(core, Properties.Resources.PTV_Table);
            core.Children.Add(table0);
            InvokePropertyChanged("Children");
        }

        private void MI_AddT_Click(object sender, RoutedEventArgs e)
        {
            // The table is added before FindAnotherName so it already sits in Children; it is then
            // selected and put into rename mode so the user can name it at once.
            MonitorTable table = new MonitorTable(core, Properties.Resources.PTV_Table);
            core.Children.Add(table);
            FindAnotherName(table);
            InvokePropertyChanged("Children");
            CurrentTable = table;
            EnterRename();
        }

        private void MI_RnmT_Click(object sender, RoutedEventArgs e)
        {
            EnterRename();
        }

        private void MI_DelT_Click(object sender, RoutedEventArgs e)
        {
            // The null check guards only Dispose; Remove is still called with the current
            // selection even when it is null.
            CurrentTable?.Dispose();
            core.Children.Remove(CurrentTable);
            InvokePropertyChanged("Children");
        }

        private void MI_DelTA_Click(object sender, RoutedEventArgs e)
        {
            // Does the same work as BT_DelA_Click, here for the menu command.
            foreach (MonitorTable table in core.Children)
                table.Dispose();
            core.Children.Clear();
            MonitorTable table0 = new MonitorTable(core, Properties.Resources.PTV_Table);
            core.Children.Add(table0);
            InvokePropertyChanged("Children");
        }

        private void CB_Table_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new table changes both the element list and which buttons apply.
            UpdateButtonEnable();
            InvokePropertyChanged("TableChildren");
        }

        private void DG_Main_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        private void DG_Main_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtonEnable();
        }

        /// <summary>
        /// 显示出的行的元素计入可见，监视和仿真刷新它的值；行被卸下（滚出、换表）时不再计入
        /// </summary>
        private void DG_Main_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (e.Row.Item is MonitorElement element) element.IsVisible = true;
        }

        private void DG_Main_UnloadingRow(object sender, DataGridRowEventArgs e)
        {
            if (e.Row.Item is MonitorElement element) element.IsVisible = false;
        }

        #region Rename Method

        private bool isrenaming;

        private void TO_Rename_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both showing and hiding; selecting all the text lets typing replace the old
            // name.
            TO_Rename.Focus();
            Keyboard.Focus(TO_Rename);
            TO_Rename.SelectAll();
        }

        private void TO_Rename_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Moving focus away commits the name. Running ApplyRename again with the same text
            // gives the same name. A rename already left (Escape) is not committed.
            if (!isrenaming)
                return;
            ApplyRename();
            LeaveRename();
        }

        private void TO_Rename_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Return commits and leaves; Escape leaves without applying, so the table
                    // keeps its name. Marking the key handled stops it from reaching other
                    // handlers.
                    ApplyRename();
                    LeaveRename();
                    e.Handled = true;
                    break;
                case Key.Escape:
                    LeaveRename();
                    e.Handled = true;
                    break;
            }
        }

        #endregion
    }

    /// <summary>
    /// Lets the monitor control reach the grid's items panel: on load the panel sets itself as
    /// ItemPanel, and on unload it clears that reference again.
    /// </summary>
    public class MonitorWindow_DataGridItemPanel : VirtualizingStackPanel
    {
        private MonitorWindow_New parent;

        public MonitorWindow_DataGridItemPanel()
            : base()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The walk prefers the logical Parent and falls back to TemplatedParent, which lets a
            // panel created inside a template reach the control. It stops at the first
            // MonitorWindow_New, or when neither parent is a FrameworkElement, leaving parent
            // null.
            FrameworkElement currentElement = this;
            while (currentElement != null)
            {
                if (currentElement is MonitorWindow_New)
                {
                    parent = (MonitorWindow_New)currentElement;
                    parent.ItemPanel = this;
                    break;
                }
                if (currentElement.Parent is FrameworkElement)
                    currentElement = (FrameworkElement)currentElement.Parent;
                else if (currentElement.TemplatedParent is FrameworkElement)
                    currentElement = (FrameworkElement)currentElement.TemplatedParent;
                else
                    break;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Clearing only when registered keeps an unload that found no owner from touching any
            // control.
            if (parent != null)
            {
                parent.ItemPanel = null;
                parent = null;
            }
        }
    }
}
