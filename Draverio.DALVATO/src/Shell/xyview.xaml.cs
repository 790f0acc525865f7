/*
 * Shows a curve plot with a chooser among move, velocity and accelerate views, and highlights the
 * curve zone under the mouse. Three dependency properties hold the state: EnumSelect stays in step
 * with three radio buttons in both directions, Curve is the plotted curve, and ZoneIndex names the
 * zone under the pointer. Mouse enter and move test the pointer against each zone's bounds from
 * UI_Penning and write ZoneIndex, while leaving the control or swapping the curve resets it to -1.
 * Each ZoneIndex change either collapses the UI_Zone overlay or places it on that zone and gives
 * it the zone's key point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Draverio.DALVATO.Shell
{
    /// <summary>
    /// Interaction logic for XYView.xaml
    /// </summary>
    public partial class XYView : UserControl
    {
        public XYView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 查看选择
        /// </summary>
        public Enum_XYPenningSelect EnumSelect
        {
            get { return (Enum_XYPenningSelect)GetValue(EnumSelectProperty); }
            set { SetValue(EnumSelectProperty, value); }
        }

        /// <summary>
        /// 查看选择的依赖属性
        /// </summary>
        public static readonly DependencyProperty EnumSelectProperty =
            DependencyProperty.Register("EnumSelect", typeof(Enum_XYPenningSelect), typeof(XYView), new PropertyMetadata(Enum_XYPenningSelect.Move, OnPropertyChanged_EnumSelect));

        private static void OnPropertyChanged_EnumSelect(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XYView _LA_Material = d as XYView;
            if (_LA_Material != null)
                _LA_Material.OnEnumSelectChanged(e);
        }

        protected virtual void OnEnumSelectChanged(DependencyPropertyChangedEventArgs e)
        {
            // Checks the radio button that matches the new value, so code that sets EnumSelect
            // updates the buttons too. The Checked handlers then write the same value back, and
            // WPF raises no change callback for an unchanged value, so the round trip ends there.
            switch (EnumSelect)
            {
                case Enum_XYPenningSelect.Move:
                    RB_Move.IsChecked = true;
                    break;
                case Enum_XYPenningSelect.Velocity:
                    RB_Velocity.IsChecked = true;
                    break;
                case Enum_XYPenningSelect.Accelerate:
                    RB_Accelerate.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// 曲线
        /// </summary>
        public Curves.Curve Curve
        {
            get { return (Curves.Curve)GetValue(CurveProperty); }
            set { SetValue(CurveProperty, value); }
        }

        /// <summary>
        /// 曲线的依赖属性
        /// </summary>
        public static readonly DependencyProperty CurveProperty =
            DependencyProperty.Register("Curve", typeof(Curves.Curve), typeof(XYView), new PropertyMetadata(null, OnPropertyChanged_Curve));

        private static void OnPropertyChanged_Curve(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XYView _LA_Material = d as XYView;
            if (_LA_Material != null)
                _LA_Material.OnCurveChanged(e);
        }

        /// <summary>
        /// The plot takes the curve through its binding; the zone outline of the old curve is
        /// hidden.
        /// </summary>
        protected virtual void OnCurveChanged(DependencyPropertyChangedEventArgs e)
        {
            ZoneIndex = -1;
        }

        /// <summary>
        /// 区间索引
        /// </summary>
        public int ZoneIndex
        {
            get { return (int)GetValue(ZoneIndexProperty); }
            set { SetValue(ZoneIndexProperty, value); }
        }

        /// <summary>
        /// 区间索引的依赖属性
        /// </summary>
        public static readonly DependencyProperty ZoneIndexProperty =
            DependencyProperty.Register("ZoneIndex", typeof(int), typeof(XYView), new PropertyMetadata(-1, OnPropertyChanged_ZoneIndex));

        private static void OnPropertyChanged_ZoneIndex(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XYView _LA_Material = d as XYView;
            if (_LA_Material != null)
                _LA_Material.OnZoneIndexChanged(e);
        }

        protected virtual void OnZoneIndexChanged(DependencyPropertyChangedEventArgs e)
        {
            // Valid zones run from 1 to the key point count minus one, the same range IvMouse
            // searches; 0, -1 and anything at or past the count hide the overlay. For example,
            // with four key points only zones 1, 2 and 3 can show.
            if (Curve == null || ZoneIndex <= 0 || ZoneIndex >= Curve.GetKeyPointCount())
                UI_Zone.Visibility = System.Windows.Visibility.Collapsed;
            else
            {
                UI_Zone.Visibility = System.Windows.Visibility.Visible;
                // The overlay takes the same bounds that IvMouse tested the pointer against.
                UI_Zone.Rect = UI_Penning.GetBounding(ZoneIndex);
                UI_Zone.KeyPoint = Curve.GetKeyPoint(ZoneIndex);
            }
        }

        private void RB_Move_Checked(object sender, RoutedEventArgs e)
        {
            EnumSelect = Enum_XYPenningSelect.Move;
        }

        private void RB_Velocity_Checked(object sender, RoutedEventArgs e)
        {
            EnumSelect = Enum_XYPenningSelect.Velocity;
        }

        private void RB_Accelerate_Checked(object sender, RoutedEventArgs e)
        {
            EnumSelect = Enum_XYPenningSelect.Accelerate;
        }

        protected void IvMouse(MouseEventArgs e)
        {
            if (Curve == null) return;
            // The pointer is taken relative to UI_Penning and compared directly with the
            // rectangles from its GetBounding.
            System.Windows.Point _UI_LocalPos = e.GetPosition(UI_Penning);
            int _INT_Index = -1;
            // Zones are tried in order from 1 and the first one containing the point wins. Edges
            // count as inside, so a point lying exactly on a border shared by two zones goes to
            // the lower zone. With fewer than two key points the loop never runs and ZoneIndex
            // becomes -1.
            for (int _INT_Zone = 1; _INT_Zone < Curve.GetKeyPointCount(); ++_INT_Zone)
            {
                System.Windows.Rect _TP_Rect = UI_Penning.GetBounding(_INT_Zone);
                if (_UI_LocalPos.X < _TP_Rect.Left || _UI_LocalPos.X > _TP_Rect.Right) continue;
                if (_UI_LocalPos.Y < _TP_Rect.Top || _UI_LocalPos.Y > _TP_Rect.Bottom) continue;
                _INT_Index = _INT_Zone;
                break;
            }
            // Written on every call, but the overlay only refreshes when the value actually
            // differs.
            ZoneIndex = _INT_Index;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            IvMouse(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Clears the hover so the overlay collapses once the pointer is outside the control.
            ZoneIndex = -1;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            IvMouse(e);
        }

    }
}
