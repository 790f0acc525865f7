using SolmeLin.Core.Print;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs.Print
{
    /// <summary>
    /// PrintSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class PrintSelectView : UserControl
    {
        /// <summary>
        /// Wraps a single PrintBackItemsView editing the section lists of Core.
        /// </summary>
        public PrintSelectView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty CoreProperty = DependencyProperty.Register(
            "Core", typeof(PrintSelectSettings), typeof(PrintSelectView),
            new PropertyMetadata(null, OnPropertyChanged_Core));

        public PrintSelectSettings Core
        {
            get { return (PrintSelectSettings)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }

        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PrintSelectView)
            {
                ((PrintSelectView)d).OnCoreChanged(e);
            }
        }

        /// <summary>
        /// The left list holds the sections not printed, the right one the printed sections in
        /// their order.
        /// </summary>
        protected virtual void OnCoreChanged(DependencyPropertyChangedEventArgs e)
        {
            UI_Select.Olds = (System.Collections.IList)Core?.Others ?? new object[] { };
            UI_Select.News = (System.Collections.IList)Core?.Items ?? new object[] { };
        }
    }
}
