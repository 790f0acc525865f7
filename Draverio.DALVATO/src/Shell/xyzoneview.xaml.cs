/*
 * Draws the outline and label for one curve zone, placed by its owner. Setting Rect moves the
 * control to the rectangle's corner through Canvas attached properties and sizes it to match,
 * which takes effect when its parent is a Canvas. Setting KeyPoint fills the TL_Name label from
 * that key point's zone string.
 */
using System.Windows;
using System.Windows.Controls;
using Draverio.DALVATO.Curves;

namespace Draverio.DALVATO.Shell
{
    /// <summary>
    /// Interaction logic for XYZoneView.xaml
    /// </summary>
    public partial class XYZoneView : UserControl
    {
        public XYZoneView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 目标矩形
        /// </summary>
        public System.Windows.Rect Rect
        {
            get { return (System.Windows.Rect)GetValue(RectProperty); }
            set { SetValue(RectProperty, value); }
        }

        /// <summary>
        /// 目标矩形的依赖属性
        /// </summary>
        public static readonly DependencyProperty RectProperty =
            DependencyProperty.Register("Rect", typeof(System.Windows.Rect), typeof(XYZoneView), new PropertyMetadata(default(System.Windows.Rect), OnPropertyChanged_Rect));

        private static void OnPropertyChanged_Rect(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XYZoneView _LA_Material = d as XYZoneView;
            if (_LA_Material != null)
                _LA_Material.OnRectChanged(e);
        }

        protected virtual void OnRectChanged(DependencyPropertyChangedEventArgs e)
        {
            // Left and top go into attached properties rather than a margin, so the Canvas parent
            // does the positioning. With the default rectangle the control sits at 0,0 with zero
            // size.
            Canvas.SetLeft(this, Rect.Left);
            Canvas.SetTop(this, Rect.Top);
            Width = Rect.Width;
            Height = Rect.Height;
        }

        /// <summary>
        /// 关键点
        /// </summary>
        public KeyPoint KeyPoint
        {
            get { return (KeyPoint)GetValue(KeyPointProperty); }
            set { SetValue(KeyPointProperty, value); }
        }

        /// <summary>
        /// 关键点的依赖属性
        /// </summary>
        public static readonly DependencyProperty KeyPointProperty =
            DependencyProperty.Register("KeyPoint", typeof(KeyPoint), typeof(XYZoneView), new PropertyMetadata(null, OnPropertyChanged_KeyPoint));

        private static void OnPropertyChanged_KeyPoint(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XYZoneView _LA_Material = d as XYZoneView;
            if (_LA_Material != null)
                _LA_Material.OnKeyPointChanged(e);
        }

        protected virtual void OnKeyPointChanged(DependencyPropertyChangedEventArgs e)
        {
            // The text is read again only when a different KeyPoint object is assigned; changes
            // inside the same key point do not refresh the label.
            TL_Name.Text = KeyPoint.GetZoneString();
        }
    }
}
