using System.Windows;
using System.Windows.Controls;
using SolmeLin.Core.Print;

namespace SolmeLin.Shell.Dialogs.Print
{
    /// <summary>
    /// PrintLadderView.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLadderView : UserControl
    {
        public static readonly DependencyProperty CoreProperty, SelectedProperty;

        static PrintLadderView()
        {
            CoreProperty = DependencyProperty.Register("Core", typeof(PrintLadderSettings), typeof(PrintLadderView), new PropertyMetadata(null));
            SelectedProperty = DependencyProperty.Register("Selected", typeof(PrintLadderItem), typeof(PrintLadderView), new PropertyMetadata(null));
        }

        public PrintLadderView() : base()
        { InitializeComponent(); }

        public PrintLadderSettings Core
        {
            get { return GetValue(CoreProperty) as PrintLadderSettings; }
            set { SetValue(CoreProperty, value); }
        }

        public PrintLadderItem Selected
        {
            get { return GetValue(SelectedProperty) as PrintLadderItem; }
            set { SetValue(SelectedProperty, value); }
        }

        /// <summary>
        /// Freezes the new item while it is assigned to Selected, then unfreezes it. A null item
        /// just clears Selected.
        /// </summary>
        private void UI_Select_SelectedNewChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var s = UI_Select.SelectedNew as PrintLadderItem;
            s?.Freeze();
            Selected = s;
            s?.Unfreeze();
        }
    }
}
