/*
 * WPF view for choosing which ladder diagrams are printed, built around a two-list selector.
 * Assigning Core fills the selector's lists from the settings' Others and Items and clears the
 * current selection. When the selector's selected entry in the printed list changes, that entry is
 * published through Selected if it is a PrintLadderItem.
 */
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
            CoreProperty = DependencyProperty.Register("Core", typeof(PrintLadderSettings), typeof(PrintLadderView), new PropertyMetadata(null, OnPropertyChanged_Core));
            SelectedProperty = DependencyProperty.Register("Selected", typeof(PrintLadderItem), typeof(PrintLadderView), new PropertyMetadata(null));
        }

        public PrintLadderView() : base()
        { InitializeComponent(); }

        public PrintLadderSettings Core
        {
            get { return GetValue(CoreProperty) as PrintLadderSettings; }
            set { SetValue(CoreProperty, value); }
        }

        /// <summary>
        /// The left list holds the diagrams not printed, the right one the printed diagrams in
        /// their order.
        /// </summary>
        static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as PrintLadderView;
            if (view == null) return;
            var core = e.NewValue as PrintLadderSettings;
            // Without settings both lists get an empty array, so the selector is never handed a
            // null list.
            view.UI_Select.Olds = (System.Collections.IList)core?.Others ?? new object[] { };
            view.UI_Select.News = (System.Collections.IList)core?.Items ?? new object[] { };
            // A selection from earlier settings is cleared so that it cannot outlive them.
            view.Selected = null;
        }

        public PrintLadderItem Selected
        {
            get { return GetValue(SelectedProperty) as PrintLadderItem; }
            set { SetValue(SelectedProperty, value); }
        }

        private void UI_Select_SelectedNewChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var s = UI_Select.SelectedNew as PrintLadderItem;
            // The item is frozen while it is assigned to Selected and unfrozen right after; a null
            // or non-PrintLadderItem selection skips both calls and clears Selected.
            s?.Freeze();
            Selected = s;
            s?.Unfreeze();
        }
    }
}
