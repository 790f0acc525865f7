/*
 * Drives a WPF tile for one slot in an expansion chain: either the controller (Types.PLC) or one
 * expansion unit. It exposes read-only properties for XAML bindings, such as the name, picture,
 * register messages and the insert, remove and move enable flags, and re-raises its inner button
 * clicks as its own events. The constructor subscribes to PropertyChanged on three models: the
 * project parameters two Parent levels above the unit, the unit's parent and the unit itself. Each
 * handler maps model property names to the tile properties they affect. Dispose unhooks these
 * handlers and drops both model references, so it is the last call a tile should receive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// ExpansionModuleUnitButton.xaml 的交互逻辑
    /// </summary>
    public partial class ExpansionModuleUnitButton : UserControl, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Selects which kind of slot the tile shows; every derived property switches on it.
        /// </summary>
        public enum Types
        {
            PLC,
            Unit
        }

        /// <summary>
        /// Shared opaque highlight brush used by UnitHintBackground to mark the controller tile
        /// and, when the parent has mini IO, unit 1.
        /// </summary>
        public static readonly System.Windows.Media.Brush Brush_PLCGroup = new System.Windows.Media.SolidColorBrush(new Color() { A = 255, R = 0xF4, G = 0xEA, B = 0xC2 });

        /// <summary>
        /// Project parameters reached through core.Parent.Parent; set in the constructor and nulled
        /// by Dispose.
        /// </summary>
        private Core.Models.ProjectPropertyParams para;
        private Core.Models.ExpansionUnitModuleParams core;
        private Types type;

        public ExpansionModuleUnitButton(Core.Models.ExpansionUnitModuleParams _core, Types _type)
        {
            InitializeComponent();

            // The project parameters sit two Parent levels above the unit model.
            para = _core?.Parent?.Parent;
            core = _core;
            type = _type;

            // Each of these three subscriptions is removed in Dispose; while they stay attached,
            // the models hold a reference to this tile through its handlers.
            para.PropertyChanged += OnParaPropertyChanged;
            core.Parent.PropertyChanged += OnCoreParentPropertyChanged;
            core.PropertyChanged += OnCorePropertyChanged;

            // Bindings in the XAML resolve against the tile's own properties rather than against
            // the model.
            DataContext = this;
            // Runs after InitializeComponent because UpdateCover writes to named elements created
            // there.
            InvokeAllPropertiesChanged();
            UpdateCover();
        }

        public void Dispose()
        {
            // Detaching bindings first stops them from reading properties after core and para are
            // set to null below.
            DataContext = null;

            para.PropertyChanged -= OnParaPropertyChanged;
            core.Parent.PropertyChanged -= OnCoreParentPropertyChanged;
            core.PropertyChanged -= OnCorePropertyChanged;
            // After this, almost every getter dereferences a null field, so the tile must not be
            // bound or queried again.
            para = null;
            core = null;
        }

        public Core.Models.ProjectPropertyParams Para
        {
            get { return para; }
        }

        public Core.Models.ExpansionUnitModuleParams Core
        {
            get { return core; }
        }

        public Types Type
        {
            get { return type; }
        }

        public bool IsUnitExisted
        {
            get
            {
                switch (type)
                {
                    // IDs are compared against the parent's ExistCount: with ExistCount 3, ID 3
                    // counts as existing and ID 4 does not.
                    case Types.Unit: return core.ID <= core.Parent.ExistCount;
                    // The controller slot is always present.
                    case Types.PLC: return true;
                    default: return false;
                }
            }
        }

        public bool IsUnitEnabled
        {
            get
            {
                switch (type)
                {
                    // Only a unit tile reflects the model's IsEnabled; the controller is always
                    // shown enabled.
                    case Types.Unit: return core.IsEnabled;
                    case Types.PLC: return true;
                    default: return false;
                }
            }
        }

        public String TypeName
        {
            get
            {
                switch (type)
                {
                    case Types.Unit: return core.ShowName;
                    // The controller's name comes from the project's NewDevice type rather than
                    // from the unit model.
                    case Types.PLC: return para.NewDevice.Type.ToString();
                    default: return string.Empty;
                }
            }
        }

        public String Register1
        {
            get
            {
                switch (type)
                {
                    // The controller has no register messages, so both register properties are
                    // empty for it.
                    case Types.Unit: return core.UsedRegistersMessage1;
                    default: return string.Empty;
                }
            }
        }

        public String Register2
        {
            get
            {
                switch (type)
                {
                    case Types.Unit: return core.UsedRegistersMessage2;
                    default: return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns a relative resource path. Several module types share one picture (_8T and _8TN;
        /// _AD2DA2, _AM6AE2DA2 and _TM2DA), and any module type not listed falls back to Unit.png.
        /// </summary>
        public String ImageSource
        {
            get
            {
                switch (type)
                {
                    case Types.Unit:
                        switch (core.ModuleType.Type)
                        {
                            case SolmeLin.Core.Models.ExpansionModuleType._16XR_E: return "/Resources/Image/Expansion/E8X8R.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._16XR_A: return $"/Resources/Image/Expansion/A8X8R.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._16XT_E: return $"/Resources/Image/Expansion/E8X8T.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._16XT_A: return $"/Resources/Image/Expansion/A8X8T.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._16DT_E: return $"/Resources/Image/Expansion/E16T.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._16DT_A: return $"/Resources/Image/Expansion/A16T.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._16DR_E: return $"/Resources/Image/Expansion/E16X.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._16DR_A: return $"/Resources/Image/Expansion/A16X.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._16RN_E:return $"/Resources/Image/Expansion/E12R.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._16RN_A: return $"/Resources/Image/Expansion/A12R.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._8T: case SolmeLin.Core.Models.ExpansionModuleType._8TN: return $"/Resources/Image/Expansion/E4TC.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._8X_E: return $"/Resources/Image/Expansion/E8X.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._8X_A: return $"/Resources/Image/Expansion/A8X.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._8R_E: return $"/Resources/Image/Expansion/E8R.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._8R_A: return $"/Resources/Image/Expansion/A8R.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._8T_E: return $"/Resources/Image/Expansion/E8T.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._8T_A: return $"/Resources/Image/Expansion/A8T.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._8AI_E: return $"/Resources/Image/Expansion/E8AI.png";
                            case SolmeLin.Core.Models.ExpansionModuleType._AD2DA2:
                            case SolmeLin.Core.Models.ExpansionModuleType._AM6AE2DA2:
                            case SolmeLin.Core.Models.ExpansionModuleType._TM2DA:
                                return $"/Resources/Image/Expansion/E4AI2AO.png";
                            default:
                                return $"/Resources/Image/Expansion/Unit.png";
                        }
                    case Types.PLC:
                        // The controller picture depends on the PLC type; any type not listed gets
                        // the same picture as LE2B64TBT1_MA.
                        switch (para.NewDevice.Type.Type)
                        {
                            case Device.EnumPLCType.LE5A40TAT_MA:
                                return $"/Resources/Image/Expansion/C8X8T_4.png";
                            case Device.EnumPLCType.LE3B40TAT_MA:
                            case Device.EnumPLCType.LE2B64TAT1_MA:
                                return $"/Resources/Image/Expansion/C8X8T_4.png";
                            case Device.EnumPLCType.LE2B64TBT1_MA:
                                return $"/Resources/Image/Expansion/C8X8T_2.png";
                            case Device.EnumPLCType.LE2B64TAR1_M:
                                return $"/Resources/Image/Expansion/C8X8R.png";
                            default:
                                return $"/Resources/Image/Expansion/C8X8T_2.png";
                        }
                    default:
                        return $"/Resources/Image/Expansion/Unit.png";
                }
            }
        }

        public System.Windows.Media.Brush UnitHintBackground
        {
            get
            {
                switch (type)
                {
                    case Types.Unit:
                        // With mini IO, unit 1 gets the controller's highlight and so is grouped
                        // visually with it; every other unit stays transparent.
                        return (core.Parent.HasMiniIO && core.ID == 1) ? Brush_PLCGroup : Brushes.Transparent;
                    case Types.PLC:
                        return Brush_PLCGroup;
                    default:
                        return Brushes.Transparent;
                }
            }
        }

        public bool IsInsertEnabled
        {
            get
            {
                // Insert is allowed while the parent's ExistCount is below the limit: 4 for a mini
                // device, otherwise UNIT_COUNT. It is also blocked on the controller tile when the
                // parent has mini IO. For example, on a mini device with ExistCount 4 the flag is
                // false on every tile. None of the model handlers re-raise this flag, so its
                // binding refreshes only when InvokeAllPropertiesChanged runs.
                return ((para.NewDevice.IsMini ? core.Parent.ExistCount < 4 : core.Parent.ExistCount < SolmeLin.Core.Models.ExpansionModuleParams.UNIT_COUNT) && (type != Types.PLC || core.Parent.HasMiniIO == false));
            }
        }

        public bool IsRemoveEnabled
        {
            get
            {
                // The controller tile can never be removed.
                return type == Types.Unit;
            }
        }

        public bool IsUpEnabled
        {
            get
            {
                switch (type)
                {
                    case Types.Unit:
                        // With mini IO, unit 1 keeps its place, so unit 2 cannot move up into it.
                        // For example, with HasMiniIO, ID 2 gives false and ID 3 gives true;
                        // without mini IO, every ID above 1 gives true.
                        return core.Parent.HasMiniIO ? core.ID > 2 : core.ID > 1;
                    default:
                        return false;
                }
            }
        }

        public bool IsDownEnabled
        {
            get
            {
                switch (type)
                {
                    case Types.Unit:
                        // With mini IO, unit 1 cannot move down either.
                        if (core.Parent.HasMiniIO && core.ID <= 1)
                            return false;
                        // The last existing unit cannot move further down: with ExistCount 3, ID 2
                        // gives true and ID 3 gives false.
                        return core.ID < core.Parent.ExistCount;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The covers are set directly on named elements instead of through bindings. They only
        /// change when this method runs: here that is in the constructor and when ModuleType or
        /// the project's NewDevice changes.
        /// </summary>
        protected void UpdateCover()
        {
            // A unit tile always shows all six cover elements and labels them with its module
            // type.
            switch(type)
            {
                case Types.Unit:
                    RN_Cover_0.Visibility = RN_Cover_1.Visibility = RN_Cover_2.Visibility = TB_Cover_0.Visibility = TB_Cover_1.Visibility = TB_Cover_2.Visibility = Visibility.Visible;
                    TB_Cover_0.Text = TB_Cover_1.Text = TB_Cover_2.Text = this.Core.ModuleType.ToString();
                    break;
                case Types.PLC:
                    // The controller covers are shown only when the PLC type's enum name differs
                    // from its display string, and are hidden when the two match. The cover text
                    // is set in both cases.
                    if (!para.NewDevice.Type.Type.ToString().Equals(para.NewDevice.Type.ToString()))
                    {
                        RN_Cover_0.Visibility = RN_Cover_1.Visibility = RN_Cover_2.Visibility = TB_Cover_0.Visibility = TB_Cover_1.Visibility = TB_Cover_2.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        RN_Cover_0.Visibility = RN_Cover_1.Visibility = RN_Cover_2.Visibility = TB_Cover_0.Visibility = TB_Cover_1.Visibility = TB_Cover_2.Visibility = Visibility.Hidden;
                    }
                    TB_Cover_0.Text = TB_Cover_1.Text = TB_Cover_2.Text = para.NewDevice.Type.ToString();
                    break;
            }
        }

        #region EventHanlders
        //  Click
        public event RoutedEventHandler Click = new RoutedEventHandler((a, b) => { });

        private void BT_Click_Click(object sender, RoutedEventArgs e)
        {
            // The tile forwards itself as the sender, so subscribers receive the tile and its
            // model instead of the inner button.
            Click(this, e);
        }

        //  Insert
        public event RoutedEventHandler InsertClick = new RoutedEventHandler((a, b) => { });

        private void BT_Insert_Click(object sender, RoutedEventArgs e)
        {
            InsertClick(this, e);
        }

        //  Remove
        public event RoutedEventHandler RemoveClick = new RoutedEventHandler((a, b) => { });

        private void BT_Remove_Click(object sender, RoutedEventArgs e)
        {
            RemoveClick(this, e);
        }

        //  Up
        public event RoutedEventHandler UpClick = new RoutedEventHandler((a, b) => { });

        private void BT_Up_Click(object sender, RoutedEventArgs e)
        {
            UpClick(this, e);
        }

        //  Down
        public event RoutedEventHandler DownClick = new RoutedEventHandler((a, b) => { });

        private void BT_Down_Click(object sender, RoutedEventArgs e)
        {
            DownClick(this, e);
        }

        //  PropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = new System.ComponentModel.PropertyChangedEventHandler((a, b) => { });

        /// <summary>
        /// Only NewDevice affects this tile. It changes the controller's name, picture and covers.
        /// </summary>
        private void OnParaPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to any other project property are ignored by the tile.
            switch (e.PropertyName)
            {
                case "NewDevice":
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TypeName"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ImageSource"));
                    UpdateCover();
                    break;
            }
        }

        private void OnCoreParentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ExistCount":
                    // Only IsUnitExisted follows ExistCount here; the insert and move flags that
                    // also read ExistCount are refreshed only through InvokeAllPropertiesChanged.
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsUnitExisted"));
                    break;
            }
        }

        private void OnCorePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsEnabled":
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsUnitEnabled"));
                    // TypeName is raised again together with IsUnitEnabled whenever the unit's
                    // IsEnabled changes.
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TypeName"));
                    break;
                case "ModuleType":
                    // A new module type changes the unit's name, picture and background, and its
                    // covers are rewritten directly.
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TypeName"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ImageSource"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("UnitHintBackground"));
                    UpdateCover();
                    break;

                // Each register message maps one-to-one to its Register property.
                case "UsedRegistersMessage1":
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Register1"));
                    break;
                case "UsedRegistersMessage2":
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Register2"));
                    break;
                default: break;
            }
        }
        #endregion

        /// <summary>
        /// Raises change notifications for every derived property except IsUnitExisted, Para, Core
        /// and Type. Because it is public, an owner can call it to refresh the enable flags, which
        /// the model handlers do not raise.
        /// </summary>
        public void InvokeAllPropertiesChanged()
        {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsUnitEnabled"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsInsertEnabled"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsRemoveEnabled"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsUpEnabled"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsDownEnabled"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TypeName"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Register1"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Register2"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ImageSource"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("UnitHintBackground"));
        }
    }

    /// <summary>
    /// Maps an enabled flag to an opacity: true gives 1.0, and false, null or any non-bool value
    /// gives 0.3.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(double))]
    public class ExpansionModuleUnitButton_BoolToOpacityConverter : System.Windows.Data.IValueConverter
    {

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return ((value is bool && (bool)value) ? (1.0) : (0.3));
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a double of 1.0 or more converts back to true, so the 0.3 produced by Convert
            // round-trips to false.
            return (value is double && (double)value >= 1.0);
        }
    }
}
