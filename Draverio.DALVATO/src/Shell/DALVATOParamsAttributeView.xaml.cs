/*
 * Hosts the attribute parameter editor as a UserControl. Its Params dependency property holds a
 * DALVATOAttributeParams, and the static metadata callback forwards each change to the instance's
 * virtual OnParamsChanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace Draverio.DALVATO.Shell
{
    /// <summary>
    /// Interaction logic for DALVATOParamsAttributeView.xaml
    /// </summary>
    public partial class DALVATOParamsAttributeView : UserControl
    {
        public DALVATOParamsAttributeView()
        {
            InitializeComponent();
        }

        public DALVATOAttributeParams Params
        {
            get { return (DALVATOAttributeParams)GetValue(ParamsProperty); }
            set { SetValue(ParamsProperty, value); }
        }

        public static readonly DependencyProperty ParamsProperty =
            DependencyProperty.Register("Params", typeof(DALVATOAttributeParams), typeof(DALVATOParamsAttributeView), new PropertyMetadata(null, OnPropertyChanged_Params));

        private static void OnPropertyChanged_Params(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DALVATOParamsAttributeView)
            {
                ((DALVATOParamsAttributeView)d).OnParamsChanged(e);
            }
        }

        /// <summary>
        /// This hook is empty here; an override can react when Params is replaced, and e carries
        /// the old and new values.
        /// </summary>
        protected virtual void OnParamsChanged(DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
