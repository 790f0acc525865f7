/*
 * Shows a thumbnail of one chart print layout inside a 4-pixel border and lets the user pick that
 * layout by clicking it, which writes this control's Layout into the shared PrintChartSettings
 * held in Core. The border shows state: dark blue when Core's current layout has the same E as
 * this control's Layout, grey while the mouse is over it, and none otherwise. Each control listens
 * to Core's PropertyChanged, so when any control bound to the same settings changes Core.Layout,
 * this one re-evaluates its own border. Changing Layout swaps the thumbnail and sizes it to half
 * the bitmap's size.
 */
using SolmeLin.Core.Print;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolmeLin.Shell.Dialogs.Print
{
    public class PrintChartLayoutButton : UserControl
    {
        /// <summary>
        /// The border is the control's whole content and wraps the image, so the border brush alone
        /// marks selection and hover.
        /// </summary>
        private Border bd;
        private Image im;

        public static readonly DependencyProperty CoreProperty;
        public static readonly DependencyProperty LayoutProperty;

        static PrintChartLayoutButton()
        {
            // Both properties carry change callbacks: Core rewires the settings subscription, and
            // Layout redraws the thumbnail.
            CoreProperty = DependencyProperty.Register("Core", typeof(PrintChartSettings), typeof(PrintChartLayoutButton), new PropertyMetadata(null, OnPropertyChanged_Core));
            LayoutProperty = DependencyProperty.Register("Layout", typeof(PrintChartLayout), typeof(PrintChartLayoutButton), new PropertyMetadata(null, OnPropertyChanged_Layout));
        }

        public PrintChartLayoutButton()
            : base()
        {
            bd = new Border() { BorderThickness = new Thickness(4) };
            im = new Image();

            bd.Child = im;
            Content = bd;
        }

        public PrintChartSettings Core
        {
            get { return GetValue(CoreProperty) as PrintChartSettings; }
            set { SetValue(CoreProperty, value); }
        }
        static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { if (d is PrintChartLayoutButton) { (d as PrintChartLayoutButton).OnCoreChanged(e); }}
        protected virtual void OnCoreChanged(DependencyPropertyChangedEventArgs e)
        {
            // The handler is moved from the old settings object to the new one, so only the
            // settings currently assigned can change this border.
            if (e.OldValue is PrintChartSettings)
            { (e.OldValue as PrintChartSettings).PropertyChanged -= new PropertyChangedEventHandler(OnCorePropertyChanged); }
            if (e.NewValue is PrintChartSettings)
            { (e.NewValue as PrintChartSettings).PropertyChanged += new PropertyChangedEventHandler(OnCorePropertyChanged); }
            // The border is recomputed at once, because the new settings may already hold this
            // control's layout.
            UpdateStatus();
        }

        public PrintChartLayout Layout
        {
            get { return GetValue(LayoutProperty) as PrintChartLayout; }
            set { SetValue(LayoutProperty, value); }
        }
        static void OnPropertyChanged_Layout(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { if (d is PrintChartLayoutButton) { (d as PrintChartLayoutButton).OnLayoutChanged(e); } }
        protected virtual void OnLayoutChanged(DependencyPropertyChangedEventArgs e)
        { UpdateImage(); }

        /// <summary>
        /// The thumbnails are loaded once from application resources and shared by every instance.
        /// </summary>
        private static readonly ImageSource Im_1 = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Image/Print/Chart_1.png"));
        private static readonly ImageSource Im_2 = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Image/Print/Chart_2.png"));
        private static readonly ImageSource Im_3 = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Image/Print/Chart_3.png"));

        public void UpdateImage()
        {
            // A null Layout gives a null E, which falls to the default case and clears the image.
            switch (Layout?.E)
            {
                case Enum_PrintChartLayout.Strecth: im.Source = Im_1; break;
                case Enum_PrintChartLayout.Divide2: im.Source = Im_2; break;
                case Enum_PrintChartLayout.Divide3: im.Source = Im_3; break;
                default: im.Source = null; break;
            }
            if (im.Source != null)
            {
                // The image is shown at half the bitmap's size, so a 200 by 120 thumbnail is
                // displayed at 100 by 60.
                im.Width = im.Source.Width * 0.5;
                im.Height = im.Source.Height * 0.5;
            }
        }
        private static readonly Brush Border_Select = new SolidColorBrush(Color.FromArgb(255, 16, 16, 128));
        private static readonly Brush Border_MouseOver = new SolidColorBrush(Color.FromArgb(255, 160, 160, 160));

        public void UpdateStatus()
        {
            // Selection is checked before hover, so a selected control keeps its dark border even
            // while the mouse is over it.
            if (Core?.Layout?.E == Layout?.E)
            { bd.BorderBrush = Border_Select; }
            else if (IsMouseOver)
            { bd.BorderBrush = Border_MouseOver; }
            else
            { bd.BorderBrush = null; }
        }
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Hover is read from IsMouseOver, so enter and leave only need to recompute the
            // border.
            UpdateStatus();
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateStatus();
        }
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the settings are changed here; the border itself updates when the settings
            // raise a Layout change that reaches OnCorePropertyChanged.
            if (Core != null && Layout != null)
            { Core.Layout = Layout; }
        }
        private void OnCorePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other settings property are ignored, since only Layout affects the
            // border.
            if (e.PropertyName.Equals("Layout"))
            { UpdateStatus(); }
        }
    }
}
