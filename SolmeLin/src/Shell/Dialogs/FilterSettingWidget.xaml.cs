/*
 * Provides the filter settings panel bound to a FilterParams object, plus one expansion-filter box
 * for each enabled expansion module that uses a filter. The input-index combo box is filled from
 * the selected PLC type at construction, and refilled whenever the PLC device manager raises
 * PropertyChanged, so Dispose must be called to detach that handler. Expansion boxes are created
 * only when first needed and kept in a fixed array. Each time the panel becomes visible they are
 * given modules, and each time it is hidden they are released. The mode combo box switches which
 * of two sub-panels is shown.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;

using SolmeLin.Core.Models;
using SolmeLin.Device;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// FilterSettingWidget.xaml 的交互逻辑
    /// </summary>
    public partial class FilterSettingWidget : UserControl, IDisposable
    {
        /// <summary>
        /// Settings bound as DataContext; its Parent supplies the project and, through it, the
        /// expansion module list that is read on each show.
        /// </summary>
        private FilterParams core;
        private ProjectPropertyParams projcore;
        private ExpansionModuleParams expacore;
        /// <summary>
        /// Cache of expansion-filter boxes, filled without gaps from index 0; each box is added to
        /// SP_Main once when created and reused afterwards, so a null slot marks the end of the
        /// used part.
        /// </summary>
        private GroupBox_ExpansionFilter[] gb_exfilters;

        /// <summary>
        /// _core must have a Parent with PARAExpansion set, since both are dereferenced here.
        /// InitializeComponent comes first because InitializeCB fills CB_InputIndex, which it
        /// creates.
        /// </summary>
        public FilterSettingWidget(FilterParams _core)
        {
            InitializeComponent();

            InitializeCB(DeviceManager.GetPLCDeviceManager().SelectDevice.Type);

            core = _core;
            projcore = core.Parent;
            expacore = projcore.PARAExpansion;
            DataContext = core;
            // The subscription stays on the manager until Dispose removes it, and until then every
            // manager PropertyChanged refills the input list.
            DeviceManager.GetPLCDeviceManager().PropertyChanged += OnPLCTypeChanged;

            gb_exfilters = new GroupBox_ExpansionFilter[16];
        }
        /// <summary>
        /// Reacts to any property name, not only the device type, rebuilding the list each time,
        /// which also resets the selection to the first input.
        /// </summary>
        private void OnPLCTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            InitializeCB(DeviceManager.GetPLCDeviceManager().SelectDevice.Type);
        }
        /// <summary>
        /// Detaches from the device manager and drops the model references; the cached expansion
        /// boxes are left in SP_Main.
        /// </summary>
        public void Dispose()
        {
            DeviceManager.GetPLCDeviceManager().PropertyChanged -= OnPLCTypeChanged;
            core = null;
            projcore = null;
            expacore = null;
            DataContext = null;
        }
        public FilterParams Core
        {
            get { return core; }
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // handles visibility changed
            base.OnPropertyChanged(e);
            // Only IsVisible transitions are handled; changes to other dependency properties pass
            // straight through after the base call.
            if (e.Property == IsVisibleProperty && e.OldValue is bool && e.NewValue is bool)
            {
                if (!(bool)e.OldValue && (bool)e.NewValue)
                {
                    // Walks the modules in order and gives the i-th qualifying module to the i-th
                    // box; for example, if only the second and fifth modules are enabled with
                    // filters, boxes 0 and 1 receive them. Boxes beyond i keep the null Core set
                    // at the last hide and stay collapsed.
                    int i = 0;
                    foreach (ExpansionUnitModuleParams eumodule in expacore.Children)
                    {
                        if (!eumodule.IsEnabled || !eumodule.IsFilterUsed)
                            continue;
                        // A box is created only when a new highest count of qualifying modules is
                        // reached; later shows reuse it.
                        if (gb_exfilters[i] == null)
                        {
                            gb_exfilters[i] = new GroupBox_ExpansionFilter();
                            SP_Main.Children.Add(gb_exfilters[i]);
                        }
                        gb_exfilters[i++].Core = eumodule;
                    }
                }
                // On hide, every created box drops its module, which collapses it through its Core
                // change handler and releases the reference.
                if ((bool)e.OldValue && !(bool)e.NewValue)
                {
                    for (int i = 0; i < gb_exfilters.Length; i++)
                    {
                        // Slots fill from index 0 without gaps, so the first null means no further
                        // boxes exist.
                        if (gb_exfilters[i] == null)
                            break;
                        gb_exfilters[i].Core = null;
                    }
                }
            }
        }
        /// <summary>
        /// Index 0 collapses both sub-panels, 1 shows only SP_Whole and 2 shows only SP_Other; any
        /// other index, such as -1 with no selection, leaves the current visibility unchanged.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (CB_Mode.SelectedIndex)
            {
                case 0:
                    SP_Whole.Visibility = Visibility.Collapsed;
                    SP_Other.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    SP_Whole.Visibility = Visibility.Visible;
                    SP_Other.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    SP_Whole.Visibility = Visibility.Collapsed;
                    SP_Other.Visibility = Visibility.Visible;
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// Rebuilds the input choices from the group the PLC type falls into. The first group lists
        /// X0 to X7 (8 items), the second adds X10 to X17 (16), the third adds X20 to X27 (24) and
        /// the fourth adds X30 to X37 (32). No group has X8 or X9 entries, and a type in no group
        /// leaves the list empty.
        /// </summary>
        public void InitializeCB(PLCType type)
        {
            CB_InputIndex.Items.Clear();
            switch (type.Type)
            {
                case EnumPLCType.FKx_16MT_A_AC_DA:
                case EnumPLCType.FKx_16MR_A_AC_DA:
                case EnumPLCType.FKx_16ER_AD_AC_DA:
                case EnumPLCType.FKx_16EYR_AD_AC_DA:
                case EnumPLCType.FKx_16EX_AD_AC_DA:
                case EnumPLCType.FKx_16EYT_AD_AC_DA:
                case EnumPLCType.FKx_24MT_C1_D_AC_DA:
                case EnumPLCType.FKx_24MR_C1_D_AC_DA:
                case EnumPLCType.FLx_12MT_D_AC_DA:
                case EnumPLCType.FLx_12MR_D_AC_DA:
                case EnumPLCType.FLx_24MT_C2_A_AC_DC:
                case EnumPLCType.FGm_64MT_A_AC_DA:
                case EnumPLCType.FGm_64MR_A_AC_DA:
                case EnumPLCType.FGs_32MT_A_AC_DC:
                case EnumPLCType.FGs_32MR_A_AC_DC:
                case EnumPLCType.FGs_64MT_A_AC_DA:
                case EnumPLCType.FGs_64MR_A_AC_DA:
                case EnumPLCType.FGs_32ER_AD_AC_DC:
                case EnumPLCType.FGs_32EYR_AD_AC_DC:
                case EnumPLCType.FG1s_24MT_B_AC_DC:
                case EnumPLCType.FG1s_24MR_B_AC_DC:
                case EnumPLCType.FG1s_20MT_B_AC_DA:
                case EnumPLCType.FG1s_20MR_B_AC_DA:
                case EnumPLCType.FG1s_14MT_B_AC_DA:
                case EnumPLCType.FG1s_14MR_B_AC_DA:
                case EnumPLCType.FG1p_30MT_B_AC_DC:
                case EnumPLCType.FG1p_30MR_B_AC_DC:
                case EnumPLCType.FG1p_60MT_B_AC_DA:
                case EnumPLCType.FG1p_60MR_B_AC_DA:
                case EnumPLCType.FG1p_32ER_A_AC_DA:
                case EnumPLCType.FG1p_32EYR_A_AC_DA:
                case EnumPLCType.U_24MT_B_AC_DA:
                case EnumPLCType.U_24MR_B_AC_DA:
                case EnumPLCType.U_36MT_A_AC_DA:
                case EnumPLCType.U_36MR_A_AC_DA:
                case EnumPLCType.U_32ER_AD_A_AC_DC:
                case EnumPLCType.U_32EYR_AD_A_AC_DC:
                case EnumPLCType.FG1_14MT_A_AC_DC:
                case EnumPLCType.FG1_14MR_A_AC_DC:
                case EnumPLCType.FG1_22MT_A_AC_DA:
                case EnumPLCType.FG1_22MR_A_AC_DA:
                case EnumPLCType.FG1_24MR_C1_AC_DC:
                case EnumPLCType.FG1_36MR_C1_AC_DC:
                case EnumPLCType.FG1_16ER_AD_AC_DC:
                case EnumPLCType.FG1_16EYR_AD_AC_DC:
                    for (int i = 0; i < 8; i++)
                    {
                        ComboBoxItem item1 = new ComboBoxItem();
                        item1.Content = string.Format("X{0}", i);
                        CB_InputIndex.Items.Add(item1);
                    }
                    break;
                case EnumPLCType.FLx_14M_A_AC_DC:
                case EnumPLCType.FLx_14M_A_AC_RLY:
                case EnumPLCType.FG1_36MT_C1_AC_DC:
                case EnumPLCType.FG1_24MT_A_AC_DA:
                case EnumPLCType.FG1_24MR_A_AC_DA:
                case EnumPLCType.FG1_32ER_A_AC_DC:
                case EnumPLCType.FG1_32EYR_A_AC_DC:
                case EnumPLCType.U_24MT_A_AC_DA:
                case EnumPLCType.U_24MR_A_AC_DA:
                    for (int i = 0; i < 8; i++)
                    {
                        ComboBoxItem item1 = new ComboBoxItem();
                        item1.Content = string.Format("X{0}", i);
                        CB_InputIndex.Items.Add(item1);
                    }
                    for (int i = 10; i < 18; i++)
                    {
                        ComboBoxItem item2 = new ComboBoxItem();
                        item2.Content = string.Format("X{0}", i);
                        CB_InputIndex.Items.Add(item2);
                    }
                    break;
                case EnumPLCType.FKx_32MT_A_DC_DC:
                case EnumPLCType.FKx_32MT_C_DC_DC:
                case EnumPLCType.FKx_32MT_C1_DC_DC:
                case EnumPLCType.FKx_32MR_C1_A_DC_DC:
                case EnumPLCType.FKx_22MT_D_DC_DC:
                case EnumPLCType.FKx_22MT_D_DC_RLY:
                case EnumPLCType.FGs_32MT_A_DC_DC:
                case EnumPLCType.FGs_32MR_A_DC_DC:
                case EnumPLCType.FG1s_24MT_B_DC_DC:
                case EnumPLCType.FG1s_24MR_B_DC_DC:
                case EnumPLCType.FG1_14MT_A_DC_DC:
                case EnumPLCType.FG1_14MR_A_DC_DC:
                case EnumPLCType.FG1_24MR_C1_DC_DC:
                case EnumPLCType.FG1_36MR_C1_DC_DC:
                    for (int i = 0; i < 8; i++)
                    {
                        ComboBoxItem item1 = new ComboBoxItem();
                        item1.Content = string.Format("X{0}", i);
                        CB_InputIndex.Items.Add(item1);
                    }
                    for (int i = 10; i < 18; i++)
                    {
                        ComboBoxItem item2 = new ComboBoxItem();
                        item2.Content = string.Format("X{0}", i);
                        CB_InputIndex.Items.Add(item2);
                    }
                    for (int i = 20; i < 28; i++)
                    {
                        ComboBoxItem item3 = new ComboBoxItem();
                        item3.Content = string.Format("X{0}", i);
                        CB_InputIndex.Items.Add(item3);
                    }
                    break;
                case EnumPLCType.FLx_24M_C2_D_DC_DC:
                case EnumPLCType.FLx_24M_C2_D_DC_RLY:
                case EnumPLCType.FLx_32MT_A_DC_DC:
                case EnumPLCType.FLx_32MR_A_DC_DC:
                case EnumPLCType.FG1_24MT_A_DC_DC:
                case EnumPLCType.FG1_24MR_A_DC_DC:
                case EnumPLCType.FG1_32ER_A_DC_DC:
                case EnumPLCType.FG1_32EYR_A_DC_DC:
                case EnumPLCType.U_24MT_A_DC_DC:
                case EnumPLCType.U_24MR_A_DC_DC:
                    for (int i = 0; i < 8; i++)
                    {
                        ComboBoxItem item1 = new ComboBoxItem();
                        item1.Content = string.Format("X{0}", i);
                        CB_InputIndex.Items.Add(item1);
                    }
                    for (int i = 10; i < 18; i++)
                    {
                        ComboBoxItem item2 = new ComboBoxItem();
                        item2.Content = string.Format("X{0}", i);
                        CB_InputIndex.Items.Add(item2);
                    }
                    for (int i = 20; i < 28; i++)
                    {
                        ComboBoxItem item3 = new ComboBoxItem();
                        item3.Content = string.Format("X{0}", i);
                        CB_InputIndex.Items.Add(item3);
                    }
                    for (int i = 30; i < 38; i++)
                    {
                        ComboBoxItem item4 = new ComboBoxItem();
                        item4.Content = string.Format("X{0}", i);
                        CB_InputIndex.Items.Add(item4);
                    }
                    break;
            }
            // Selection is reset to the first entry, so an earlier choice is lost whenever the
            // list is rebuilt.
            CB_InputIndex.SelectedIndex = 0;
            // The hardware sub-panel is shown only for PLCType.FGm_64MT_A and collapsed for every
            // other type.
            if (type == PLCType.FGm_64MT_A)
            {
                SP_Hardware.Visibility = Visibility.Visible;
                return;
            }
            SP_Hardware.Visibility = Visibility.Collapsed;
        }
    }
}
