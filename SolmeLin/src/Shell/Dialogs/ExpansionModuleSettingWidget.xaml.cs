/*
 * Edits the expansion unit entries of an ExpansionModuleParams. A list box selects one child, and
 * the GD_Unit panel is bound to that child. Selection changes, Ctrl-drag moves and MoveUp/MoveDown
 * all go through LB_Units.SelectedIndex, whose handler rebinds the panel. Moves swap two
 * neighbouring entries in core.Children along with their IDs, relying on each ID being its list
 * position plus one.
 */
using SolmeLin.Core.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolmeLin.Utility;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// ExpansionModuleSettingWidget.xaml 的交互逻辑
    /// </summary>
    public partial class ExpansionModuleSettingWidget : UserControl, IDisposable
    {
        ExpansionUnitModuleParams currentParams;

        public ExpansionUnitModuleParams CurrentParams
        {
            get { return currentParams; }
            // Setting this also rebinds GD_Unit; the selection handler sets GD_Unit's DataContext
            // directly and leaves this property unchanged.
            private set
            {
                currentParams = value;
                GD_Unit.DataContext = currentParams;
            }
        }

        ExpansionModuleParams core;
        public ExpansionModuleParams Core => core;
        public ExpansionModuleSettingWidget(ExpansionModuleParams _core)
        {
            InitializeComponent();
            core = _core;
            // core.Children must hold at least one entry, or this indexing throws.
            CurrentParams = core.Children[0];
            DataContext = core;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        public void Dispose()
        {
            IsVisibleChanged -= OnIsVisibleChanged;
            core = null;
            DataContext = null;
        }

        private void LB_Units_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = LB_Units.SelectedIndex;
            // An index of -1 (nothing selected) or one past the list yields null, which collapses
            // the unit panel.
            ExpansionUnitModuleParams parms = (index >= 0 && index < core.Children.Count) ? core.Children[index] : null;
            GD_Unit.Visibility = parms != null ? Visibility.Visible : Visibility.Collapsed;
            // The AI and AO lock calls bracket only the DataContext swap, and MaintainIndexs runs
            // after both are released.
            parms?.AI_Lock();
            parms?.AO_Lock();
            GD_Unit.DataContext = parms;
            parms?.AI_Unlock();
            parms?.AO_Unlock();
            parms?.MaintainIndexs();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only on a hidden-to-visible change; if nothing is selected then, selecting
            // index 0 raises SelectionChanged, which binds the panel.
            if (e.OldValue?.Equals(false) ?? false)
            {
                if ((e.NewValue?.Equals(true) ?? false) && LB_Units.SelectedIndex < 0)
                {
                    LB_Units.SelectedIndex = 0;
                }
            }
        }

        public void ChangeFocus()
        {
            IP_Channel.Focus();
        }

        public void ShowWidget(int index)
        {
            LB_Units.SelectedIndex = index;
        }

        private int GetUsedConut(int id)
        {
            if (core == null) return -1;

            return core.Children.Where(ex => ex.ID <= id && (ex.ModuleType.Type == ExpansionModuleType.AI
                                                          || ex.ModuleType.Type == ExpansionModuleType.AO
                                                          || ex.ModuleType.Type == ExpansionModuleType.AIO_V01
                                                          || ex.ModuleType.Type == ExpansionModuleType.AIO_V02)).Count();
        }

        #region ListBox Item Move
        public void MoveUp(int id)
        {
            // id is a list position; it must be at least 1 and below the enabled-unit count, and
            // both units must be enabled. Example: id 2 takes Children[2] (ID 3) and Children[1]
            // (ID 2).
            if (id <= 0 || id >= core.EnabledUnits.Count()) return;
            ExpansionUnitModuleParams parm1 = core.Children[id];
            ExpansionUnitModuleParams parm2 = core.Children[id - 1];
            if (!parm1.IsEnabled || !parm2.IsEnabled) return;
            // parm2.ID - 1 equals id - 1, so the example swaps positions 1 and 2, then the IDs
            // become 2 and 3 to keep ID equal to position plus one.
            core.Children.Reverse(parm2.ID - 1, 2);
            core.Children = core.Children.ToList();
            parm1.ID--;
            parm2.ID++;
            core.RaisePropertyChanged("ExpansionUnitParams");
            core.RaisePropertyChanged("EnabledUnits");
            LB_Units.SelectedIndex = id - 1;
        }

        public void MoveDown(int id)
        {
            // Mirror of MoveUp: id 1 swaps Children[1] (ID 2) with Children[2] (ID 3) via
            // Reverse(1, 2), gives them IDs 3 and 2, and selects index 2.
            if (id < 0 || id >= core.EnabledUnits.Count() - 1) return;
            ExpansionUnitModuleParams parm1 = core.Children[id];
            ExpansionUnitModuleParams parm2 = core.Children[id + 1];
            if (!parm1.IsEnabled || !parm2.IsEnabled) return;
            core.Children.Reverse(parm1.ID - 1, 2);
            core.Children = core.Children.ToList();
            parm1.ID++;
            parm2.ID--;
            core.RaisePropertyChanged("ExpansionUnitParams");
            core.RaisePropertyChanged("EnabledUnits");
            LB_Units.SelectedIndex = id + 1;
        }

        private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
        {
            // A Ctrl-held left-button drag leaving an item through its top edge moves it up,
            // through its bottom edge moves it down; ID - 1 turns the ID into a list position.
            if (Keyboard.Modifiers != ModifierKeys.Control) return;
            if (e.LeftButton != MouseButtonState.Pressed) return;
            ListBoxItem item = (ListBoxItem)sender;
            ExpansionUnitModuleParams p = (ExpansionUnitModuleParams)item.DataContext;
            Point pt = e.GetPosition(item);
            if (pt.Y <= 0)
            {
                MoveUp(p.ID - 1);
            }
            else if (pt.Y >= item.ActualHeight)
            {
                MoveDown(p.ID - 1);
            }
        }
        #endregion

        private void BT_Auto_Click(object sender, RoutedEventArgs e)
        {
            App.IFParent.MeasureExpansionModule(core);
            // Announces UsedUnits as changed after the measurement, so bindings re-read it.
            core.InvokePropertyChanged("UsedUnits");
        }
    }
}
