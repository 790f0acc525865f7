/*
 * Hosts the editor for a DALVATOParams. Whenever the Params dependency property changes, the
 * static callback forwards to OnParamsChanged, which repaints the control and shows or hides named
 * panels according to the runtime type of the new value.
 */
using Draverio.DALVATO.Frees;
using System.Windows;
using System.Windows.Controls;

namespace Draverio.DALVATO.Shell
{
    /// <summary>
    /// DALVATOParamsView.xaml 的交互逻辑
    /// </summary>
    public partial class DALVATOParamsView : UserControl
    {
        public DALVATOParamsView()
        {
            InitializeComponent();
        }
        
        public DALVATOParams Params
        {
            get { return (DALVATOParams)GetValue(ParamsProperty); }
            set { SetValue(ParamsProperty, value); }
        }

        public static readonly DependencyProperty ParamsProperty =
            DependencyProperty.Register("Params", typeof(DALVATOParams), typeof(DALVATOParamsView), new PropertyMetadata(null, OnPropertyChanged_Params));

        private static void OnPropertyChanged_Params(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DALVATOParamsView)
            {
                ((DALVATOParamsView)d).OnParamsChanged(e);
            }
        }

        protected virtual void OnParamsChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InvalidateVisual();
            // The power and unit panels show only for FreeParams, and collapse for any other type,
            // including null.
            SP_XPower.Visibility = SP_YPower.Visibility = SP_Unit.Visibility = (Params is FreeParams) ? Visibility.Visible : Visibility.Collapsed;
            SP_MiddleIndex.Visibility = (Params is MidParams) ? Visibility.Visible : Visibility.Collapsed;
            // These relative move and pulse panels are the inverse of the middle-index panel. They
            // are hidden for MidParams and shown otherwise, so a null Params shows these and hides
            // both the FreeParams and MidParams panels.
            SP_XRMov.Visibility = SP_XRPls.Visibility = SP_YRMov.Visibility = SP_YRPls.Visibility
                = (Params is MidParams) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
