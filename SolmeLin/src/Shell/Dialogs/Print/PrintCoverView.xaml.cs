/*
 * Exposes a PrintCoverSettings object through the Core dependency property for the view's
 * controls. The static constructor registers it once per type with a null default, and its change
 * callback does nothing, so assigning new settings takes no extra step here.
 */
using System.Windows;
using System.Windows.Controls;
using SolmeLin.Core.Print;

namespace SolmeLin.Shell.Dialogs.Print
{
    /// <summary>
    /// PrintCoverView.xaml 的交互逻辑
    /// </summary>
    public partial class PrintCoverView : UserControl
    {
        /// <summary>
        /// The controls bind to Core (title, author, date and their positions).
        /// </summary>
        public static readonly DependencyProperty CoreProperty;

        static PrintCoverView()
        { CoreProperty = DependencyProperty.Register("Core", typeof(PrintCoverSettings), typeof(PrintCoverView), new PropertyMetadata(null, OnPropertyChanged_Core)); }

        public PrintCoverView() : base()
        { InitializeComponent(); }

        public PrintCoverSettings Core
        {
            // The as cast yields null rather than throwing while Core is unset.
            get { return GetValue(CoreProperty) as PrintCoverSettings; }
            set { SetValue(CoreProperty, value); }
        }
        static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e) { }
    }
}
