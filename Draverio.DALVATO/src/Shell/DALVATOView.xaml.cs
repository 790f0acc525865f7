/*
 * Shows a DALVATOParams object in a user control and derives a Curve from it. Setting Params runs
 * OnParamsChanged. That method builds a new Curve, passes the object to the base panel, and hands
 * it to each of the fly, follow, free and mid panels only when it is of that panel's type. It then
 * collapses the group box of every panel that received null. Curve has a protected setter, so
 * derived views react to it through OnCurveChanged.
 */
using Microsoft.Win32;
using Draverio.DALVATO.Curves;
using Draverio.DALVATO.Flys;
using Draverio.DALVATO.Follows;
using Draverio.DALVATO.Frees;
using SolmeLin.Utility;
using System.Windows;
using System.Windows.Controls;

namespace Draverio.DALVATO.Shell {
    /// <summary>
    /// DALVATOView.xaml 的交互逻辑
    /// </summary>
    public partial class DALVATOView : UserControl {
        public static readonly DependencyProperty ParamsProperty = DependencyProperty.Register(
            "Params",
            typeof(DALVATOParams),
            typeof(DALVATOView),
            new PropertyMetadata(null, OnPropertyChanged_Params));

        public DALVATOView() {
            InitializeComponent();
        }

        public DALVATOParams Params {
            get {
                return (DALVATOParams)GetValue(ParamsProperty);
            }
            set {
                SetValue(ParamsProperty, value);
            }
        }

        private static void OnPropertyChanged_Params(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is DALVATOView) {
                ((DALVATOView)d).OnParamsChanged(e);
            }
        }

        protected virtual void OnParamsChanged(DependencyPropertyChangedEventArgs e) {
            // A new Curve is built on every Params change, and setting Params to null clears
            // Curve, which in turn raises OnCurveChanged.
            Curve = Params == null ? null : new Curve(Params);
            UI_BaseParams.Params = Params;
            // Each type test is separate, so an object that matches several of these types fills
            // each matching panel.
            UI_FlyParams.Params = Params is FlyParams ? (FlyParams)Params : null;
            UI_FollowParams.Params = Params is FollowParams ? (FollowParams)Params : null;
            UI_FreeParams.Params = Params is FreeParams ? (FreeParams)Params : null;
            UI_MidParams.Params = Params is MidParams ? (MidParams)Params : null;
            // Visibility is read back from the panel after assignment, so a group box shows
            // exactly when its panel received a non-null object.
            GB_FlyParams.Visibility = UI_FlyParams.Params == null ? Visibility.Collapsed : Visibility.Visible;
            GB_FollowParams.Visibility = UI_FollowParams.Params == null ? Visibility.Collapsed : Visibility.Visible;
            GB_FreeParams.Visibility = UI_FreeParams.Params == null ? Visibility.Collapsed : Visibility.Visible;
            GB_MidParams.Visibility = UI_MidParams.Params == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public static readonly DependencyProperty CurveProperty = DependencyProperty.Register(
            "Curve",
            typeof(Curve),
            typeof(DALVATOView),
            new PropertyMetadata(null, OnPropertyChanged_Curve));
        
        public Curve Curve {
            get {
                return (Curve)GetValue(CurveProperty);
            }
            // Only OnParamsChanged or a derived class can assign Curve, keeping it in step with
            // Params.
            protected set {
                SetValue(CurveProperty, value);
            }
        }

        private static void OnPropertyChanged_Curve(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is DALVATOView) {
                ((DALVATOView)d).OnCurveChanged(e);
            }
        }

        protected virtual void OnCurveChanged(DependencyPropertyChangedEventArgs e) {
        }
    }
}
