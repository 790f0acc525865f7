namespace SolmeLin.Shell.Dialogs.Print
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class PrintChartView : UserControl
    {
        #region Dependency Property

        public static readonly DependencyProperty CoreProperty = DependencyProperty.Register(
            "Core",
            typeof(Core.Print.PrintChartSettings),
            typeof(PrintChartView),
            new PropertyMetadata(null));

        #endregion

        #region Constructor

        /// <summary>
        /// The three buttons are given fixed layouts from PrintChartSettings in display order:
        /// stretch, divide into 2, divide into 3.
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
        /// Holds the chart settings this view edits. No change callback is registered, so assigning
        /// a value only stores it.
        /// </summary>
        public Core.Print.PrintChartSettings Core
        {
            get { return (Core.Print.PrintChartSettings)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }


        #endregion

    }
}
