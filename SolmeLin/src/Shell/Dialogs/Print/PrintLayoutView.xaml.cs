/*
 * Exposes a PrintLayoutSettings object through the Core dependency property, registered once in
 * the static constructor with a null default. The code-behind adds no behaviour of its own, and
 * the change callback is left empty.
 */
using System.Windows;
using System.Windows.Controls;
using SolmeLin.Core.Print;

namespace SolmeLin.Shell.Dialogs.Print
{
    /// <summary>
    /// PrintLayoutView.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLayoutView : UserControl
    {
        /// <summary>
        /// The controls bind to Core (header, footer, lines, page number).
        /// </summary>
        public static readonly DependencyProperty CoreProperty;

        static PrintLayoutView()
        { CoreProperty = DependencyProperty.Register("Core", typeof(PrintLayoutSettings), typeof(PrintLayoutView), new PropertyMetadata(null, OnPropertyChanged_Core)); }

        public PrintLayoutView() : base()
        { InitializeComponent(); }

        public PrintLayoutSettings Core
        {
            // Returns null, without throwing, until a PrintLayoutSettings object is assigned.
            get { return GetValue(CoreProperty) as PrintLayoutSettings; }
            set { SetValue(CoreProperty, value); }
        }
        static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { }
    }
}
