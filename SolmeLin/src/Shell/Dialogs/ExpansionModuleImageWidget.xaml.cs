/*
 * Edits the ordered list of expansion units held in an ExpansionModuleParams. One PLC button and
 * one button per unit slot are built over core.Children, and their insert, remove, move and click
 * events rewrite those slots in place. Remove, Insert, Up and Down copy values between the
 * existing child objects with Load rather than replacing them, so each button keeps wrapping the
 * same slot object and only its contents change. After each edit every button and this widget
 * re-raise their property notifications, so the add combo box, the add button and the slot visuals
 * follow core. Dispose detaches the handlers hooked in the constructor.
 */
using SolmeLin.Core.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// ExpansionModuleImageWidget.xaml 的交互逻辑
    /// </summary>
    public partial class ExpansionModuleImageWidget : UserControl, IDisposable, INotifyPropertyChanged
    {
        #region Constructor

        private ExpansionModuleParams core;
        private ProjectPropertyDialog parent;
        /// <summary>
        /// Index 0 is the PLC button, which wraps the same first child as index 1; index i from 1
        /// to UNIT_COUNT wraps core.Children[i - 1].
        /// </summary>
        private ExpansionModuleUnitButton[] btUnits;
        public ExpansionModuleImageWidget(ProjectPropertyDialog _parent, ExpansionModuleParams _core)
        {
            // Starts with an empty handler so PropertyChanged can be raised without a null check,
            // including by the InvokeAllPropertiesChanged call below, before any binding
            // subscribes.
            PropertyChanged = (sender, e) => { };
            InitializeComponent();

            parent = _parent;
            core = _core;

            btUnits = new ExpansionModuleUnitButton[ExpansionModuleParams.UNIT_COUNT + 1];
            // The PLC button also gets the first child, so removing through it removes the first
            // unit, while inserting through it always targets slot 0.
            btUnits[0] = new ExpansionModuleUnitButton(core.Children.FirstOrDefault(), ExpansionModuleUnitButton.Types.PLC);
            for (int i = 1; i <= ExpansionModuleParams.UNIT_COUNT; i++)
            {
                // Only IsEnabled changes are acted on (see OnUnitPropertyChanged); they refresh
                // the add controls.
                core.Children[i - 1].PropertyChanged += OnUnitPropertyChanged;
                btUnits[i] = new ExpansionModuleUnitButton(core.Children[i - 1], ExpansionModuleUnitButton.Types.Unit);
            }
            foreach (var bt in btUnits)
            {
                bt.Click += OnUnitButtonClick;
                bt.InsertClick += UnitButton_OnInsertClick;
                bt.RemoveClick += UnitButton_OnRemoveClick;
                bt.UpClick += UnitButton_OnUpClick;
                bt.DownClick += UnitButton_OnDownClick;

                SP_Units.Children.Add(bt);
            }
            core.PropertyChanged += OnCorePropertyChanged;

            DataContext = this;
            InvokeAllPropertiesChanged();
            // Automatic detection is enabled only in offline ladder mode; if the facade or its
            // project is null, the comparison is false and the button stays disabled.
            BT_Auto.IsEnabled = ((InteractionFacade)SolmeLin.Utility.App.IFParent)?.MDProj?.LadderMode == Shell.Models.LadderModes.Offline;
        }

        #endregion

        #region Destruction

        /// <summary>
        /// Reverses the constructor's subscriptions so core and its children keep no reference to
        /// this widget; core and btUnits are nulled, so no other member may be used afterwards.
        /// </summary>
        public void Dispose()
        {
            DataContext = null;
            SP_Units.Children.Clear();
            foreach (var bt in btUnits) 
            {
                bt.Click -= OnUnitButtonClick;
                bt.InsertClick -= UnitButton_OnInsertClick;
                bt.RemoveClick -= UnitButton_OnRemoveClick;
                bt.UpClick -= UnitButton_OnUpClick;
                bt.DownClick -= UnitButton_OnDownClick;
                bt.Dispose();
            }
            foreach (var unit in core.Children)
            {
                unit.PropertyChanged -= OnUnitPropertyChanged;
            }
            core.PropertyChanged -= OnCorePropertyChanged;
            core = null;
            btUnits = null;
        }

        #endregion

        #region Properties

        public ExpansionModuleParams Core { get { return core; } }

        /// <summary>
        /// 父窗口
        /// </summary>
        public InteractionFacade IFParent { get { return (InteractionFacade)parent.IFParent; } }

        /// <summary>
        /// 是否使用拓展模块
        /// </summary>
        public bool UseExpansionModule
        {
            get { return core.UseExpansionModule; }
            set { core.UseExpansionModule = value; }
        }

        /// <summary>
        /// 是否可以添加模块
        /// 判断是否已经超过拓展模块上限
        /// </summary>
        public bool IsAddEnabled
        {
            get
            {
                // Mini devices accept at most 4 units, others UNIT_COUNT; for example, a mini
                // device with ExistCount 4 returns false.
                if (core.Parent.NewDevice.IsMini)
                    return core.ExistCount < 4;
                else
                    return core.ExistCount < ExpansionModuleParams.UNIT_COUNT;
            }
        }

        /// <summary>
        /// 获取插入选定位置模块下拉菜单所允许的模块种类。
        /// </summary>
        /// <remarks>
        /// 已经达到模块数量上限时返回空枚举。
        /// </remarks>
        public System.Collections.Generic.IEnumerable<ExpansionUnitModuleFormat> AllowedAddTypes
        {
            get
            {
                var last = core.AddLast;
                // A null AddLast yields an empty array rather than null, so the combo box binding
                // always receives a list.
                if (last == null)
                    return new ExpansionUnitModuleFormat[0];
                return last.AllowdModuleTypes;
            }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Closes the gap left by unit by copying each later slot's values one step forward, then
        /// disables the last slot. ID is 1-based, so ID - 1 is the unit's slot index. Example with
        /// slots A, B, C and B removed (ID 2): slot 1 loads C, giving A, C, C, and slot 2 is
        /// disabled.
        /// </summary>
        protected void Remove(ExpansionUnitModuleParams unit)
        {
            for (int i = unit.ID - 1; i < core.Children.Count() - 1; i++)
            {
                core.Children[i].Load(core.Children[i + 1]);
            }
            core.Children.LastOrDefault().IsEnabled = false;
            core.ExistCount--;
        }

        /// <summary>
        /// Opens slot index by loading each slot from the end back to index + 1 with its
        /// predecessor, which drops the last slot's old values. It then enables slot index with the
        /// format found in Formats at the enum's integer value. Example with A, B, C, empty and
        /// index 1: the slots become A, B, B, C, then slot 1 takes the new type.
        /// </summary>
        protected void Insert(int index, ExpansionModuleType type)
        {
            for (int i = core.Children.Count() - 1; i > index; i--)
            {
             core.Children[i].Load(core.Children[i - 1]);
            }
            core.Children[index].IsEnabled = true;
            core.Children[index].ModuleType = ExpansionUnitModuleParams.Formats[(int)type];
            core.ExistCount++;
        }

        /// <summary>
        /// Swaps the values of slot index and slot index - 1 through a temporary params object,
        /// which is disposed afterwards; the slot objects themselves stay where they are.
        /// </summary>
        protected void Up(int index)
        {
            var replace = new ExpansionUnitModuleParams(core, index + 1);
            replace.Load(core.Children[index - 1]);
            core.Children[index - 1].Load(core.Children[index]);
            core.Children[index].Load(replace);
            replace.Dispose();
        }

        /// <summary>
        /// Same three-way copy as Up, but with slot index + 1.
        /// </summary>
        protected void Down(int index)
        {
            var replace = new ExpansionUnitModuleParams(core, index + 1);
            replace.Load(core.Children[index + 1]);
            core.Children[index + 1].Load(core.Children[index]);
            core.Children[index].Load(replace);
            replace.Dispose();
        }

        /// <summary>
        /// 提醒所有模块：属性值变更。
        /// </summary>
        /// <item>
        /// 滚动菜单需要从COMBOBOX中移除失效的项目，此时这种赋值的方式不会改变SelectedIndex的值，导致清除失败。
        /// 我们需要先把滚动菜单的索引设置为非法值（-1），然后再重新设置索引，才能完成更新。
        /// </item>
        public void InvokeAllPropertiesChanged()
        {
            CB_Types.SelectedIndex = -1;

            PropertyChanged(this, new PropertyChangedEventArgs("IsAddEnabled"));
            PropertyChanged(this, new PropertyChangedEventArgs("AllowedAddTypes"));

            // Re-selecting index 0 picks the first allowed type once the refreshed list is bound.
            CB_Types.SelectedIndex = 0;
        }

        #endregion

        #region Event Handler

        public event PropertyChangedEventHandler PropertyChanged;

        private void BT_Add_Click(object sender, RoutedEventArgs e)
        {
            if (!IsAddEnabled) return;
            // The new unit goes into the first slot after the ExistCount enabled ones.
            var next = core.Children[core.ExistCount];
            if (next == null) return;
            var item = CB_Types.SelectedItem;
            // Without a selected format, the slot keeps whatever ModuleType it already holds.
            if (item is ExpansionUnitModuleFormat)
                next.ModuleType = (ExpansionUnitModuleFormat)item;
            next.IsEnabled = true;
            core.ExistCount++;
            // The widget and every button are refreshed because the add limit, the allowed types
            // and the slot visuals can all change.
            InvokeAllPropertiesChanged();
            foreach (var i in btUnits)
                i.InvokeAllPropertiesChanged();
        }

        private void BT_Auto_Click(object sender, RoutedEventArgs e)
        {
            var ifp = IFParent;
            // The facade's MeasureExpansionModule is run on core before everything is refreshed.
            ifp.MeasureExpansionModule(core);
            InvokeAllPropertiesChanged();
            foreach (var i in btUnits)
                i.InvokeAllPropertiesChanged();
            // Selects core.Parent.NewDevice.Type in the parent dialog's device list so that list
            // shows the type held by core after measuring.
            parent.WGDevice.MainList.SelectedItem = core.Parent.NewDevice.Type;
        }

        private void OnCorePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // UseExpansionModule is forwarded for its binding; an ExistCount change refreshes the
            // add controls.
            switch (e.PropertyName)
            {
                case "UseExpansionModule":
                    PropertyChanged(this, new PropertyChangedEventArgs("UseExpansionModule"));
                    break;
                case "ExistCount":
                    InvokeAllPropertiesChanged();
                    break;
            }
        }

        private void OnUnitPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsEnabled")
                InvokeAllPropertiesChanged();
        }

        /// <summary>
        /// Edits a clone of the clicked unit, so changes reach the real slot only when Ensure
        /// copies them back with Load. Cancel discards them, and Remove deletes the original slot.
        /// Clicks on the PLC button are ignored.
        /// </summary>
        private void OnUnitButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is ExpansionModuleUnitButton)
            {
                var bt = sender as ExpansionModuleUnitButton;
                if (bt.Type == ExpansionModuleUnitButton.Types.Unit)
                {
                    var unit = bt.Core;
                    var clone = unit.Clone(unit.Parent);
                    using (var dialog = new ExpansionModuleUnitSettingDialog(clone))
                    {
                        dialog.Owner = Window.GetWindow(this);
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dialog.Remove += (sender1, e1) =>
                        {
                            Remove(unit);
                            dialog.Close();
                        };
                        dialog.Ensure += (sender1, e1) =>
                        {
                            unit.Load(clone);
                            dialog.Close();
                        };
                        dialog.Cancel += (sender1, e1) =>
                        {
                            dialog.Close();
                        };
                        dialog.ShowDialog();
                    }
                    // The clone is disposed after the modal ShowDialog returns, however the dialog
                    // was closed.
                    clone.Dispose();
                    foreach (var i in btUnits)
                        i.InvokeAllPropertiesChanged();
                    InvokeAllPropertiesChanged();
                }
            }
        }

        private void UnitButton_OnInsertClick(object sender, RoutedEventArgs e)
        {
            if (sender is ExpansionModuleUnitButton && CB_Types.SelectedItem is ExpansionUnitModuleFormat)
            {
                var bt = (ExpansionModuleUnitButton)sender;
                // The PLC button inserts at slot 0. A unit button passes its 1-based ID, which is
                // the slot just after it; for example, unit ID 2 inserts at slot 2.
                int index = bt.Type == ExpansionModuleUnitButton.Types.PLC ? 0 : bt.Core.ID;
                Insert(index, ((ExpansionUnitModuleFormat)CB_Types.SelectedItem).Type);
                foreach (var i in btUnits)
                    i.InvokeAllPropertiesChanged();
                InvokeAllPropertiesChanged();
            }
        }

        private void UnitButton_OnRemoveClick(object sender, RoutedEventArgs e)
        {
            if (sender is ExpansionModuleUnitButton)
            {
                var bt = (ExpansionModuleUnitButton)sender;
                Remove(bt.Core);
                foreach (var i in btUnits)
                    i.InvokeAllPropertiesChanged();
                InvokeAllPropertiesChanged();
            }
        }

        private void UnitButton_OnUpClick(object sender, RoutedEventArgs e)
        {
            if (sender is ExpansionModuleUnitButton)
            {
                var bt = (ExpansionModuleUnitButton)sender;
                // The PLC button maps to slot 0; a unit maps to its own slot, ID - 1, which Up
                // swaps with the slot before it.
                int index = bt.Type == ExpansionModuleUnitButton.Types.PLC ? 0 : bt.Core.ID - 1;
                Up(index);
                foreach (var i in btUnits)
                    i.InvokeAllPropertiesChanged();
                InvokeAllPropertiesChanged();
            }
        }

        private void UnitButton_OnDownClick(object sender, RoutedEventArgs e)
        {
            if (sender is ExpansionModuleUnitButton)
            {
                var bt = (ExpansionModuleUnitButton)sender;
                // Same mapping as the Up handler; Down swaps the slot with the one after it.
                int index = bt.Type == ExpansionModuleUnitButton.Types.PLC ? 0 : bt.Core.ID - 1;
                Down(index);
                foreach (var i in btUnits)
                    i.InvokeAllPropertiesChanged();
                InvokeAllPropertiesChanged();
            }
        }

        #endregion
    }
}
