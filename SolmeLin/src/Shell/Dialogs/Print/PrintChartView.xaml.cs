/*
 * Edits one chart-print settings object through three layout controls. The constructor fixes which
 * layout constant each control stands for. Setting Core passes the same settings object to all
 * three controls.
 */
namespace SolmeLin.Shell.Dialogs.Print
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class PrintChartView : UserControl
    {
        #region Dependency Property

        /// <summary>
        /// Defaults to null, and the change handler then passes null to all three layout controls.
        /// </summary>
        public static readonly DependencyProperty CoreProperty = DependencyProperty.Register(
            "Core",
            typeof(Core.Print.PrintChartSettings),
            typeof(PrintChartView),
            new PropertyMetadata(null, OnPropertyChanged_Core));

        /// <summary>
        /// The layout buttons edit the same settings: each shows whether its layout is chosen.
        /// </summary>
        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as PrintChartView;
            if (view == null) return;
            // A value that is not chart settings becomes null, so the layouts are cleared instead
            // of keeping the old settings.
            var core = e.NewValue as Core.Print.PrintChartSettings;
            view.UI_Layout1.Core = core;
            view.UI_Layout2.Core = core;
            view.UI_Layout3.Core = core;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The layout constants are assigned after InitializeComponent, because the UI_Layout
        /// fields exist only once the XAML has loaded.
        /// </summary>
        public PrintChartView()
        {
            InitializeComponent();
            UI_Layout1.Layout = SolmeLin.Core.Print.PrintChartSettings.Layout_Strecth;
            UI_Layout2.Layout = SolmeLin.Core.Print.PrintChartSettings.Layout_Divide2;
            UI_Layout3.Layout = SolmeLin.Core.Print.PrintChartSettings.Layout_Divide3;
        }

        #endregion

        #region Property

        /// <summary>
        /// Holds the chart settings this view edits; the layout buttons are given the same settings.
        /// </summary>
        public Core.Print.PrintChartSettings Core
        {
            // The get and set go through CoreProperty, so each set runs the handler that updates
            // the layouts.
            get { return (Core.Print.PrintChartSettings)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }


        #endregion

    }
}
