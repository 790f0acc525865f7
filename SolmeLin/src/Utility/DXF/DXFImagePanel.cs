using System;
using System.Windows;
using System.Windows.Media;

namespace SolmeLin.Utility.DXF
{
    /// <summary>
    /// 画出DXF图纸，Scale为每个图纸单位的像素数，IsShowDash为是否画出虚线
    /// </summary>
    public class DXFImagePanel : FrameworkElement
    {
        private static readonly Pen SolidPen = new Pen(Brushes.Black, 1);
        private static readonly Pen DashPen = new Pen(Brushes.Gray, 1) { DashStyle = DashStyles.Dash };
        private readonly DXFModel model;
        private double scale = 1;
        private bool isshowdash = true;

        public DXFImagePanel(DXFModel _model)
        {
            model = _model;
        }

        public double Scale
        {
            get { return scale; }
            // Scale changes the panel size, so measure and render are both invalidated; IsShowDash
            // only affects drawing.
            set { scale = value; InvalidateMeasure(); InvalidateVisual(); }
        }

        public bool IsShowDash
        {
            get { return isshowdash; }
            set { isshowdash = value; InvalidateVisual(); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Rect b = model.Bounds;
            // Adds a 10 px margin on each side, matching the +10 in OnRender; bounds 100×50 at
            // scale 2 give 220×120.
            return b.IsEmpty ? new Size(0, 0) : new Size(b.Width * scale + 20, b.Height * scale + 20);
        }

        protected override void OnRender(DrawingContext ctx)
        {
            Rect b = model.Bounds;
            if (b.IsEmpty) return;
            // 图纸Y轴向上，屏幕Y轴向下
            Func<Point, Point> map = p => new Point((p.X - b.Left) * scale + 10, (b.Bottom - p.Y) * scale + 10);
            foreach (var e in model.Entities)
            {
                // When IsShowDash is off, dashed entities are skipped entirely rather than drawn
                // solid.
                if (e.IsDash && !isshowdash) continue;
                Pen pen = e.IsDash ? DashPen : SolidPen;
                switch (e.Type)
                {
                    case "CIRCLE":
                        ctx.DrawEllipse(null, pen, map(e.Center), e.Radius * scale, e.Radius * scale);
                        break;
                    case "ARC":
                        double a1 = e.StartAngle * Math.PI / 180, a2 = e.EndAngle * Math.PI / 180;
                        // DXF angles are in degrees counterclockwise; an end below start crosses
                        // 0°, so 350°→10° becomes 350°→370°, a 20° sweep.
                        if (a2 < a1) a2 += Math.PI * 2;
                        var start = map(new Point(e.Center.X + e.Radius * Math.Cos(a1), e.Center.Y + e.Radius * Math.Sin(a1)));
                        var end = map(new Point(e.Center.X + e.Radius * Math.Cos(a2), e.Center.Y + e.Radius * Math.Sin(a2)));
                        var geometry = new StreamGeometry();
                        using (var gctx = geometry.Open())
                        {
                            gctx.BeginFigure(start, false, false);
                            // Start and end points alone fit two arcs, so the large-arc flag is
                            // set when the sweep exceeds 180°.
                            gctx.ArcTo(end, new Size(e.Radius * scale, e.Radius * scale), 0, a2 - a1 > Math.PI, SweepDirection.Counterclockwise, true, false);
                        }
                        ctx.DrawGeometry(null, pen, geometry);
                        break;
                    default:
                        // LINE and LWPOLYLINE land here; consecutive points are joined, and fewer
                        // than two points draw nothing.
                        for (int i = 1; i < e.Points.Count; i++)
                            ctx.DrawLine(pen, map(e.Points[i - 1]), map(e.Points[i]));
                        // The closing segment needs three or more points; with two it would redraw
                        // the only segment.
                        if (e.IsClosed && e.Points.Count > 2)
                            ctx.DrawLine(pen, map(e.Points[e.Points.Count - 1]), map(e.Points[0]));
                        break;
                }
            }
        }
    }
}
