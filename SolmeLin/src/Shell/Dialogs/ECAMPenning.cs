using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 电子凸轮曲线图：按主轴位置画从轴的位移，或由位移求出的速度、加速度
    /// </summary>
    public class ECAMPenning : FrameworkElement
    {
        /// <summary>
        /// 画哪一条曲线
        /// </summary>
        public enum Types
        {
            /// <summary>位移</summary>
            Data,
            /// <summary>速度</summary>
            VData,
            /// <summary>加速度</summary>
            AData
        }

        private static readonly Pen AxisPen = new Pen(Brushes.Gray, 1);
        private static readonly Pen CurvePen = new Pen(Brushes.Blue, 1.5);

        private IList<Point> points = new List<Point>();
        /// <summary>凸轮表：X为主轴位置（递增），Y为从轴位移</summary>
        public IList<Point> Points
        {
            get { return points; }
            set { points = value ?? new List<Point>(); InvalidateVisual(); }
        }

        private Types type;
        public Types Type
        {
            get { return type; }
            set { type = value; InvalidateVisual(); }
        }

        /// <summary>
        /// 对主轴位置求差商：位移求一次得速度，求两次得加速度
        /// </summary>
        public static IList<Point> Derive(IList<Point> source, Types type)
        {
            IList<Point> result = source;
            for (int n = 0; n < (int)type; n++)
            {
                var next = new List<Point>();
                for (int i = 1; i < result.Count; i++)
                {
                    double dx = result[i].X - result[i - 1].X;
                    if (dx <= 0) continue;
                    next.Add(new Point((result[i].X + result[i - 1].X) / 2, (result[i].Y - result[i - 1].Y) / dx));
                }
                result = next;
            }
            return result;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var rect = new Rect(0, 0, ActualWidth, ActualHeight);
            dc.DrawRectangle(Brushes.White, AxisPen, rect);
            var curve = Derive(points, type);
            if (curve.Count < 2) return;
            double xmin = curve.Min(p => p.X), xmax = curve.Max(p => p.X);
            double ymin = Math.Min(0, curve.Min(p => p.Y)), ymax = Math.Max(0, curve.Max(p => p.Y));
            if (xmax <= xmin || ymax <= ymin) { xmax = xmin + 1; ymax = ymin + 1; }
            Func<Point, Point> map = p => new Point((p.X - xmin) / (xmax - xmin) * rect.Width, rect.Height - (p.Y - ymin) / (ymax - ymin) * rect.Height);
            double zero = map(new Point(xmin, 0)).Y;
            dc.DrawLine(AxisPen, new Point(0, zero), new Point(rect.Width, zero));
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                ctx.BeginFigure(map(curve[0]), false, false);
                ctx.PolyLineTo(curve.Skip(1).Select(map).ToList(), true, false);
            }
            geometry.Freeze();
            dc.DrawGeometry(null, CurvePen, geometry);
        }
    }
}
