using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace SolmeLin.Shell.Dialogs.Progress
{
    /// <summary>
    /// 进度条：按Percentage填充并显示百分数；IsScrolling时画一段来回滚动的色块
    /// </summary>
    public class PercentageBar : FrameworkElement
    {
        private static readonly Brush BarBrush = new SolidColorBrush(Color.FromArgb(255, 6, 176, 37));
        private static readonly Pen BorderPen = new Pen(Brushes.Gray, 1);

        private DispatcherTimer timer;
        private double offset;

        private double percentage;
        /// <summary>0~100</summary>
        public double Percentage
        {
            get { return percentage; }
            set { percentage = Math.Max(0, Math.Min(100, value)); InvalidateVisual(); }
        }

        private bool isscrolling;
        public bool IsScrolling
        {
            get { return isscrolling; }
            set
            {
                if (isscrolling == value) return;
                isscrolling = value;
                if (isscrolling)
                {
                    timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(40) };
                    timer.Tick += (sender, e) => { offset = (offset + 0.02) % 1.0; InvalidateVisual(); };
                    timer.Start();
                }
                else
                {
                    timer?.Stop();
                    timer = null;
                }
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            var rect = new Rect(0, 0, ActualWidth, ActualHeight);
            dc.DrawRectangle(Brushes.White, BorderPen, rect);
            if (isscrolling)
            {
                double w = rect.Width / 4;
                double x = (rect.Width + w) * offset - w;
                dc.PushClip(new RectangleGeometry(rect));
                dc.DrawRectangle(BarBrush, null, new Rect(x, 0, w, rect.Height));
                dc.Pop();
                return;
            }
            dc.DrawRectangle(BarBrush, null, new Rect(0, 0, rect.Width * percentage / 100, rect.Height));
            var text = new FormattedText(string.Format("{0:0}%", percentage), System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, new Typeface("Arial"), Math.Max(8, rect.Height * 0.7), Brushes.Black);
            dc.DrawText(text, new Point((rect.Width - text.Width) / 2, (rect.Height - text.Height) / 2));
        }
    }
}
