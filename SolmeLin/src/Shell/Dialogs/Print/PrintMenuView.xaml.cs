/*
 * Lets the user toggle whether network and function menu labels are shown. Two check boxes write
 * IsVisible on the Network and Func formats of the bound PrintMenuSettings, and a preview image
 * switches among four static pictures to match. When Core is replaced, the check boxes are loaded
 * from its formats first and the preview is redrawn after. Each check box handler updates its
 * format before calling UpdateShow.
 */
using SolmeLin.Core.Print;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolmeLin.Shell.Dialogs.Print
{
    /// <summary>
    /// PrintMenuView.xaml 的交互逻辑
    /// </summary>
    public partial class PrintMenuView : UserControl
    {
        public PrintMenuView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded once from application resources through pack URIs and shared by all instances.
        /// </summary>
        private static readonly ImageSource Im_All = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Image/Print/Menu_All.png"));
        private static readonly ImageSource Im_NoN = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Image/Print/Menu_NoN.png"));
        private static readonly ImageSource Im_NoF = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Image/Print/Menu_NoF.png"));
        private static readonly ImageSource Im_NoAll = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Image/Print/Menu_NoAll.png"));

        /// <summary>
        /// The change callback routes through OnCoreChanged, so a derived view can react by
        /// overriding it.
        /// </summary>
        public static readonly DependencyProperty CoreProperty = DependencyProperty.Register(
            "Core", typeof(PrintMenuSettings), typeof(PrintMenuView),
            new PropertyMetadata(null, OnPropertyChanged_Core));

        public PrintMenuSettings Core
        {
            get { return (PrintMenuSettings)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }

        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PrintMenuView)
            {
                ((PrintMenuView)d).OnCoreChanged(e);
            }
        }

        protected virtual void OnCoreChanged(DependencyPropertyChangedEventArgs e)
        {
            if (Core == null)
            {
                return;
            }
            MenuLabelFormat netFormat = Core?.GetFormat(Enum_MenuLabel.Network);
            MenuLabelFormat funcFormat = Core?.GetFormat(Enum_MenuLabel.Func);
            // Setting IsChecked raises the Checked or Unchecked handler when the value changes;
            // that handler writes the same visibility back and refreshes the preview. A missing
            // format leaves its box unchecked.
            this.CK_Net.IsChecked = netFormat?.IsVisible ?? false;
            this.CK_Func.IsChecked = funcFormat?.IsVisible ?? false;
            UpdateShow();
        }

        protected void UpdateShow()
        {
            // Returns early if IM_Show is not yet assigned or no settings are bound.
            if (IM_Show == null || Core == null)
            {
                return;
            }
            MenuLabelFormat netFormat = Core?.GetFormat(Enum_MenuLabel.Network);
            MenuLabelFormat funcFormat = Core?.GetFormat(Enum_MenuLabel.Func);
            if (netFormat == null || funcFormat == null)
            {
                return;
            }
            bool isNet = netFormat.IsVisible;
            bool isFunc = funcFormat.IsVisible;
            // Example: network visible and function hidden selects Im_NoF, while both hidden
            // selects Im_NoAll.
            this.IM_Show.Source = isNet && isFunc ? Im_All :
                                isNet && !isFunc ? Im_NoF :
                                !isNet && isFunc ? Im_NoN : Im_NoAll;
        }

        private void CK_Net_Checked(object sender, RoutedEventArgs e)
        {
            // With no Core or no Network format, only the preview refresh runs, and it then
            // returns early.
            MenuLabelFormat netFormat = Core?.GetFormat(Enum_MenuLabel.Network);
            if (netFormat != null)
            {
                netFormat.IsVisible = true;
            }
            UpdateShow();
        }

        private void CK_Net_Unchecked(object sender, RoutedEventArgs e)
        {
            MenuLabelFormat netFormat = Core?.GetFormat(Enum_MenuLabel.Network);
            if (netFormat != null)
            {
                netFormat.IsVisible = false;
            }
            UpdateShow();
        }

        /// <summary>
        /// Mirrors the network handlers for the Func format; the four handlers differ only in which
        /// format they touch and which value they set.
        /// </summary>
        private void CK_Func_Checked(object sender, RoutedEventArgs e)
        {
            MenuLabelFormat funcFormat = Core?.GetFormat(Enum_MenuLabel.Func);
            if (funcFormat != null)
            {
                funcFormat.IsVisible = true;
            }
            UpdateShow();
        }

        private void CK_Func_Unchecked(object sender, RoutedEventArgs e)
        {
            MenuLabelFormat funcFormat = Core?.GetFormat(Enum_MenuLabel.Func);
            if (funcFormat != null)
            {
                funcFormat.IsVisible = false;
            }
            UpdateShow();
        }
    }
}
