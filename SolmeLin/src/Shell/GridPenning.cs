using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SolmeLin.Shell
{
    /// <summary>
    /// 曲线图控件：按数据源画出网格、刻度、线段、开关量标尺和扫描线，可缩放和平移
    /// </summary>
    public class GridPenning : FrameworkElement
    {
        #region 外形常量
        /// <summary>
        /// Left margin is left free for the Y labels.
        /// </summary>
        private const double MarginLeft = 60;
        /// <summary>
        /// Bottom margin holds the X labels, and each visible ruler adds one more row of
        /// RulerHeight below the plot.
        /// </summary>
        private const double MarginBottom = 20;
        private const double RulerHeight = 16;
        private const int GridCountX = 10;
        private const int GridCountY = 8;
        private static readonly Pen GridPen = new Pen(Brushes.LightGray, 1);
        private static readonly Pen AxisPen = new Pen(Brushes.Gray, 1);
        private static readonly Pen ScanPen = new Pen(Brushes.Red, 1);
        private static readonly Typeface Face = new Typeface("Arial");
        #endregion

        private IGridPenningSource source;
        /// <summary>显示的数据区域</summary>
        private Rect view;
        /// <summary>被用户缩放或平移过时不再跟随数据源的范围</summary>
        private bool isviewlocked;

        public GridPenning()
        {
            // Starting with a default source keeps source non-null, which OnRender relies on.
            DrawingSource = new DefaultGridPenningSource();
        }

        /// <summary>
        /// 数据源，更换时显示其全部范围
        /// </summary>
        public IGridPenningSource DrawingSource
        {
            get { return source; }
            set
            {
                // The old source is unhooked first, so its later events no longer redraw this
                // control.
                if (source is IGridPenningSourceEX oldex)
                {
                    oldex.EntityChanged -= OnSourceEntityChanged;
                    oldex.SizeChanged -= OnSourceSizeChanged;
                }
                // Null is replaced by the default source, so source is never null.
                source = value ?? new DefaultGridPenningSource();
                if (source is IGridPenningSourceEX newex)
                {
                    newex.EntityChanged += OnSourceEntityChanged;
                    newex.SizeChanged += OnSourceSizeChanged;
                }
                ResetView();
            }
        }

        /// <summary>当前显示的数据区域</summary>
        public Rect View { get { return view; } }

        /// <summary>
        /// 显示数据源的全部范围，并重新跟随数据源
        /// </summary>
        public void ResetView()
        {
            isviewlocked = false;
            view = SourceRect();
            InvalidateVisual();
        }

        private Rect SourceRect()
        {
            // Width and height are floored at 1e-6, so an empty or negative range never makes the
            // OnRender transforms divide by zero.
            return new Rect(source.XStart, source.YStart, Math.Max(1e-6, source.XLength), Math.Max(1e-6, source.YLength));
        }

        private void OnSourceEntityChanged(object sender, GridPenningEntityChangedEventArgs e)
        {
            InvalidateVisual();
        }

        private void OnSourceSizeChanged(object sender, GridPenningSizeChangedEventArgs e)
        {
            // Once the user has zoomed or panned, range changes from the source only trigger a
            // redraw and leave the view where it is.
            if (!isviewlocked) view = SourceRect();
            InvalidateVisual();
        }

        #region 缩放和平移
        /// <summary>
        /// 放大一倍，(rx, ry)为缩放中心在视图中的比例位置，0.5为中间
        /// </summary>
        public void ZoomIn(double rx, double ry)
        {
            // Example: a view from 0 to 100 with rx 0.5 gives cx 50 and a new view from 25 to 75.
            double cx = view.X + view.Width * rx;
            double cy = view.Y + view.Height * ry;
            SetView(new Rect(cx - view.Width / 4, cy - view.Height / 4, view.Width / 2, view.Height / 2));
        }

        /// <summary>
        /// 以视图中心缩小一倍
        /// </summary>
        public void ZoomOut()
        {
            // Example: a view from 0 to 100 becomes -50 to 150, so the centre stays at 50.
            SetView(new Rect(view.X - view.Width / 2, view.Y - view.Height / 2, view.Width * 2, view.Height * 2));
        }

        /// <summary>
        /// Each move shifts by a quarter of the view; Y grows upward on screen, so MoveUp adds to
        /// Y.
        /// </summary>
        public void MoveUp() { SetView(new Rect(view.X, view.Y + view.Height / 4, view.Width, view.Height)); }
        public void MoveDown() { SetView(new Rect(view.X, view.Y - view.Height / 4, view.Width, view.Height)); }
        public void MoveLeft() { SetView(new Rect(view.X - view.Width / 4, view.Y, view.Width, view.Height)); }
        public void MoveRight() { SetView(new Rect(view.X + view.Width / 4, view.Y, view.Width, view.Height)); }

        private void SetView(Rect rect)
        {
            isviewlocked = true;
            view = rect;
            InvalidateVisual();
        }
        #endregion

        #region 绘制
        protected override void OnRender(DrawingContext ctx)
        {
            // Rulers with a negative RulerID are hidden; space is reserved per visible ruler but
            // each row is placed by RulerID, so rows fit only when the IDs run 0 to count-1.
            var rulers = source.GetEntities(view).OfType<IGridPenningBoolRuler>().Where(r => r.RulerID >= 0).ToArray();
            double left = MarginLeft;
            // The plot size is kept at least one pixel so the mappings below stay finite on a tiny
            // control.
            double width = Math.Max(1, ActualWidth - MarginLeft);
            double height = Math.Max(1, ActualHeight - MarginBottom - RulerHeight * rulers.Length);
            var ex = source as IGridPenningSourceEX;
            // Example: view X from 0 to 10 and a width of 500 maps x 5 to left + 250.
            Func<double, double> tx = x => left + (x - view.X) / view.Width * width;
            // Y is flipped: view.Y maps to the bottom of the plot and view.Y + Height maps to its
            // top.
            Func<double, double> ty = y => height - (y - view.Y) / view.Height * height;
            double dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;

            ctx.DrawRectangle(Brushes.White, null, new Rect(0, 0, ActualWidth, ActualHeight));
            // This clip covers the whole control and is popped at the end of OnRender.
            ctx.PushClip(new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight)));
            // 网格与刻度
            for (int i = 0; i <= GridCountX; i++)
            {
                // The loop runs GridCountX + 1 times, so lines are drawn on both edges of the
                // view.
                double x = view.X + view.Width * i / GridCountX;
                ctx.DrawLine(GridPen, new Point(tx(x), 0), new Point(tx(x), height));
                string text = ex != null ? ex.GetXUnit(x) : x.ToString("g4");
                ctx.DrawText(new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Face, 10, Brushes.Black, dpi), new Point(tx(x) + 2, ActualHeight - MarginBottom + 4));
            }
            for (int i = 0; i <= GridCountY; i++)
            {
                double y = view.Y + view.Height * i / GridCountY;
                ctx.DrawLine(GridPen, new Point(left, ty(y)), new Point(left + width, ty(y)));
                string text = ex != null ? ex.GetYUnit(y) : y.ToString("g4");
                ctx.DrawText(new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Face, 10, Brushes.Black, dpi), new Point(2, ty(y) - 12));
            }
            ctx.DrawLine(AxisPen, new Point(left, 0), new Point(left, height));
            ctx.DrawLine(AxisPen, new Point(left, height), new Point(left + width, height));
            // 线段
            ctx.PushClip(new RectangleGeometry(new Rect(left, 0, width, height)));
            foreach (var line in source.GetEntities(view).OfType<IGridPenningLine>())
                ctx.DrawLine(GetPen(line.ColorID), new Point(tx(line.Start.X), ty(line.Start.Y)), new Point(tx(line.End.X), ty(line.End.Y)));
            if (ex != null && ex.IsScanXEnabled)
                ctx.DrawLine(ScanPen, new Point(tx(ex.ScanX), 0), new Point(tx(ex.ScanX), height));
            if (ex != null && ex.IsScanYEnabled)
                ctx.DrawLine(ScanPen, new Point(left, ty(ex.ScanY)), new Point(left + width, ty(ex.ScanY)));
            ctx.Pop();
            // 开关量标尺：每两个像素取一次区间状态
            foreach (var ruler in rulers)
            {
                double top = height + RulerHeight * ruler.RulerID;
                Brush brush = GetPen(ruler.ColorID).Brush;
                ctx.DrawText(new FormattedText(ruler.Name ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Face, 10, brush, dpi), new Point(2, top + 2));
                // One sample per two-pixel column, each covering that column's X range; a width of
                // 400 gives 200 samples per ruler.
                for (double px = 0; px < width; px += 2)
                {
                    double x1 = view.X + px / width * view.Width;
                    double x2 = view.X + (px + 2) / width * view.Width;
                    var result = GridPenningBoolRangeResults.OFF;
                    double sp = x1;
                    // When GetMsg returns false, nothing is drawn for that column.
                    if (!ruler.GetMsg(x1, x2, ref result, ref sp)) continue;
                    // OFF draws a 2-pixel bar; ON, POS, NEG and MIXED all draw the full bar, which
                    // leaves 2 pixels above and below it.
                    double h = result == GridPenningBoolRangeResults.OFF ? 2 : RulerHeight - 4;
                    ctx.DrawRectangle(brush, null, new Rect(left + px, top + RulerHeight - 2 - h, 2, h));
                }
            }
            ctx.Pop();
        }

        private static Pen GetPen(int colorid)
        {
            // The mask keeps any ColorID, negative ones included, at an index from 0 to 7; the top
            // byte is alpha, then red, green and blue.
            uint color = GridPenningPanel.RGBA_Pens[colorid & 7];
            var brush = new SolidColorBrush(Color.FromArgb((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color));
            return new Pen(brush, 1);
        }
        #endregion
    }
}
