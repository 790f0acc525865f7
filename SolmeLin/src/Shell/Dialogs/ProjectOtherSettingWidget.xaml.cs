/*
 * Edits a project's watchdog time and power-down detection time through two range text boxes bound
 * directly to an OtherParams object. When the widget becomes visible, the power-down lower limit
 * and its label are set by whether the parent's new device is a Mini model. Save checks the
 * watchdog range and then writes both values back as ushort.
 */
using System;
using System.Windows;
using SolmeLin.Utility;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// ProjectOtherSettingWidget.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectOtherSettingWidget : UserControl, IDisposable
    {
        private Core.Models.OtherParams core;

        public ProjectOtherSettingWidget(Core.Models.OtherParams _core)
        {
            InitializeComponent();

            this.core = _core;
            this.DataContext = core;
            // These bindings write straight to the model. Save then re-reads the boxes to check
            // and store the final values.
            Binding binding;
            binding = new Binding();
            binding.Source = _core;
            binding.Path = new PropertyPath("WDG_Time");
            this.RTB_WDG.SetBinding(RangeTextBox.NowValueProperty, binding);
            binding = new Binding();
            binding.Source = _core;
            binding.Path = new PropertyPath("Power_Down_Detect_Time");
            this.RTB_PDDT.SetBinding(RangeTextBox.NowValueProperty, binding);

            // The real-time group box is removed whenever start information for SamDraw is
            // present.
            if (App.SamDrawStartInfo != null)
            {
                this.GB_RealTime.Visibility = Visibility.Collapsed;
            }
        }

        public void Dispose()
        {
            core = null;
            this.DataContext = null;
        }

        public Core.Models.OtherParams Core
        {
            get { return core; }
        }

        public bool Save()
        {
            try
            {
                ushort value;
                // The watchdog must be 200 to 32767. For example, 150 returns false before either
                // field is written. The power-down value is not range-checked here.
                if (RTB_WDG.NowValue < 200 || RTB_WDG.NowValue > 32767)
                {
                    return false;
                }
                value = (ushort)RTB_WDG.NowValue;
                core.WDG_Time = value;
                value = (ushort)RTB_PDDT.NowValue;
                core.Power_Down_Detect_Time = value;
            }
            catch (Exception)
            {
                // Any exception during conversion or assignment is reported as a failed save
                // rather than thrown to the caller.
                return false;
            }
            return true;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Runs only on the change from hidden to visible, so the device type is read again
            // each time the widget is shown.
            if (e.Property == IsVisibleProperty && !(bool)e.OldValue && (bool)e.NewValue)
            {
                this.RTB_PDDT.LowRange = this.core?.Parent?.NewDevice?.IsMini == true ? 5 : 30;
                this.TL_DetectRange.Text = this.core?.Parent?.NewDevice?.IsMini == true ? "× ms (5 ~ 1000)" : "× ms (30 ~ 1000)";
            }
        }
    }
}
