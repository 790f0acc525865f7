/*
 * Draws a Curve as a chart on a Canvas in one of three modes chosen by EnumSelect: position,
 * velocity or acceleration against X. OnRender first fixes the pixel plot area from the size and
 * Padding. It then takes the data range from the curve's parameters, or for velocity and
 * acceleration from a sampling pass, and stores both ranges in the l* and v* fields that
 * DrawingFramework and L2V read. The curve is drawn as one polyline, followed by a marker on each
 * key point. Curve, Updated, mode, Padding and size changes all redraw.
 */
using Draverio.DALVATO.Curves;
using Draverio.DALVATO.Flys;
using Draverio.DALVATO.Follows;
using Draverio.DALVATO.Frees;
using SolmeLin.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;

namespace Draverio.DALVATO.Shell {
    public class XYPenning : Canvas {
        /// <summary>
        /// Plot margins in device-independent pixels. The left one leaves room for Y labels drawn
        /// at x = 0, and the bottom one for X labels drawn below the plot. They only supply the
        /// default of Padding.
        /// </summary>
        private static readonly double MarginLeft_Width = 48;
        private static readonly double MarginBottom_Height = 12;
        private static readonly double MarginRight_Width = 2;
        private static readonly double MarginTop_Height = 2;
        private static readonly double Spot_Width = 4;
        private static readonly double Scanpoint_Width = 8;
        private static readonly Typeface Font_Typeface = new Typeface(new FontFamily("微软雅黑"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        private static readonly double Font_Size = 9;
        /// <summary>
        /// The grid splits each axis into this many equal parts.
        /// </summary>
        private static readonly int Virt_XNumber = 10;
        private static readonly int Virt_YNumber = 10;
        private static readonly Brush Border_Brush = new SolidColorBrush(new Color { R = 16, G = 16, B = 16, A = 255 });
        private static readonly Brush Virt_Brush = new SolidColorBrush(new Color { R = 160, G = 160, B = 160, A = 255 });
        private static readonly Brush Line_Brush = new SolidColorBrush(new Color { R = 36, G = 74, B = 129, A = 255 });
        private static readonly Brush Spot_Brush = new SolidColorBrush(new Color { R = 64, G = 64, B = 64, A = 255 });
        private static readonly Brush Scanline_Brush = new SolidColorBrush(new Color { R = 186, G = 55, B = 82, A = 255 });
        private static readonly Brush Scanpoint_Brush = new SolidColorBrush(new Color { R = 186, G = 55, B = 82, A = 255 });
        private static readonly Brush Mouseline_Brush = new SolidColorBrush(new Color { R = 132, G = 134, B = 136, A = 255 });

        private static readonly Brush Border_Background = new SolidColorBrush(new Color { R = 252, G = 252, B = 255, A = 255 });
        private static readonly Brush Font_Background = new SolidColorBrush(new Color { R = 16, G = 16, B = 16, A = 255 });
        private static readonly Brush Spot_Background = new SolidColorBrush(new Color { R = 240, G = 240, B = 240, A = 255 });

        private static readonly Pen Border_Pen = new Pen(Border_Brush, 1.5);
        /// <summary>
        /// Dashed pen for the inner grid lines: dashes and gaps of 4, measured in multiples of the
        /// pen width.
        /// </summary>
        private static readonly Pen Virt_Pen = new Pen(Virt_Brush, 0.75) { DashStyle = new DashStyle(new List<double>() { 4, 4 }, 0) };
        private static readonly Pen Line_Pen = new Pen(Line_Brush, 1.5);
        private static readonly Pen Spot_Pen = new Pen(Spot_Brush, 0.75);

        /// <summary>
        /// The minimum size keeps a usable plot after the default 50 px of horizontal and 14 px of
        /// vertical padding are subtracted.
        /// </summary>
        public XYPenning() {
            MinHeight = 265;
            MinWidth = 600;
        }

        public static readonly DependencyProperty EnumSelectProperty = DependencyProperty.Register(
            "EnumSelect",
            typeof(Enum_XYPenningSelect),
            typeof(XYPenning),
            new PropertyMetadata(Enum_XYPenningSelect.Move, OnPropertyChanged_EnumSelect));

        public Enum_XYPenningSelect EnumSelect {
            get {
                return (Enum_XYPenningSelect)GetValue(EnumSelectProperty);
            }
            set {
                SetValue(EnumSelectProperty, value);
            }
        }

        private static void OnPropertyChanged_EnumSelect(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is XYPenning) {
                ((XYPenning)d).OnEnumSelectChanged(e);
            }
        }

        /// <summary>
        /// Both the axis labels and the drawn quantity depend on the mode, so the whole chart is
        /// redrawn.
        /// </summary>
        protected virtual void OnEnumSelectChanged(DependencyPropertyChangedEventArgs e) {
            InvalidateVisual();
        }

        public static readonly DependencyProperty CurveProperty = DependencyProperty.Register(
            "Curve",
            typeof(Curve),
            typeof(XYPenning),
            new PropertyMetadata(null, OnPropertyChanged_Curve));

        public Curve Curve {
            get {
                return (Curve)GetValue(CurveProperty);
            }
            set {
                SetValue(CurveProperty, value);
            }
        }

        private static void OnPropertyChanged_Curve(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is XYPenning) {
                ((XYPenning)d).OnCurveChanged(e);
            }
        }

        /// <summary>
        /// Detaching from the old curve stops its Updated event from redrawing this control after
        /// it has been replaced. Attaching to the new curve makes later edits of that curve redraw
        /// the chart.
        /// </summary>
        protected virtual void OnCurveChanged(DependencyPropertyChangedEventArgs e) {
            if (e.OldValue is Curve) {
                ((Curve)e.OldValue).Updated -= OnCurveUpdated;
            }
            if (e.NewValue is Curve) {
                ((Curve)e.NewValue).Updated += OnCurveUpdated;
            }
            InvalidateVisual();
        }

        /// <summary>
        /// The default Thickness is left 48, top 2, right 2, bottom 12.
        /// </summary>
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register(
            "Padding",
            typeof(Thickness),
            typeof(XYPenning),
            new PropertyMetadata(new Thickness(MarginLeft_Width, MarginTop_Height, MarginRight_Width, MarginBottom_Height), OnPropertyChanged_Padding));

        public Thickness Padding {
            get {
                return (Thickness)GetValue(PaddingProperty);
            }
            set {
                SetValue(PaddingProperty, value);
            }
        }

        private static void OnPropertyChanged_Padding(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is XYPenning) {
                ((XYPenning)d).OnPaddingChanged(e);
            }
        }

        protected virtual void OnPaddingChanged(DependencyPropertyChangedEventArgs e) {
            InvalidateVisual();
        }

        /// <summary>
        /// Data range (l) and matching pixel range (v) on each axis, set by OnRender. vy0 is the
        /// bottom edge and vy1 the top, so larger Y values are drawn higher.
        /// </summary>
        private double lx0;
        private double lx1;
        private double ly0;
        private double ly1;
        private double vx0;
        private double vx1;
        private double vy0;
        private double vy1;

        /// <summary>
        /// Maps a data point to pixels linearly on each axis. Example: lx0 0, lx1 100, vx0 48, vx1
        /// 648 turns x 50 into 48 + 50 × 600 / 100 = 348. With ly0 0, ly1 10, vy0 250, vy1 2, y 10
        /// becomes 2. Results hold only for the ranges set by the latest OnRender.
        /// </summary>
        protected void L2V(ref double x, ref double y) {
            x = vx0 + (x - lx0) * (vx1 - vx0) / (lx1 - lx0);
            y = vy0 + (y - ly0) * (vy1 - vy0) / (ly1 - ly0);
        }

        protected Point L2V(KeyPoint kp) {
            var x = kp.X;
            var y = kp.Y;
            L2V(ref x, ref y);
            return new Point(x, y);
        }

        protected Point L2V(MidPoint mp) {
            double x = mp.X;
            double y = mp.Y;
            L2V(ref x, ref y);
            return new Point(x, y);
        }

        /// <summary>
        /// Draws the border and the dashed grid with axis labels from the current ranges, so it
        /// must run only after ly0 and ly1 hold their final values for the mode.
        /// </summary>
        protected void DrawingFramework(DrawingContext ctx) {
            ctx.DrawRoundedRectangle(Border_Background, Border_Pen, new Rect(vx0, vy1, vx1 - vx0, vy0 - vy1), 2, 2);
            // Index 0 draws no grid line because it lies on the border, but it still gets a label.
            // Labels sit at the start of each of the ten parts, so the far edge is unlabelled.
            // Example: an X range of 0..200 gives labels 0, 20, …, 180.
            for (int x = 0; x < Virt_XNumber; x++) {
                var lvalue = lx0 + (lx1 - lx0) * x / Virt_XNumber;
                var vvalue = vx0 + (vx1 - vx0) * x / Virt_XNumber;
                if (x > 0) {
                    ctx.DrawLine(Virt_Pen, new Point(vvalue, vy0), new Point(vvalue, vy1));
                }
                // The label is the value truncated toward zero, drawn with its top-left corner on
                // the bottom edge so it falls into the bottom padding.
                var formattedText = new FormattedText(((int)lvalue).ToString(), Thread.CurrentThread.CurrentUICulture, FlowDirection.LeftToRight, Font_Typeface, Font_Size, Font_Background);
                ctx.DrawText(formattedText, new Point(vvalue, vy0));
            }
            for (int y = 0; y < Virt_YNumber; y++) {
                var lvalue = ly0 + (ly1 - ly0) * y / Virt_YNumber;
                var vvalue = vy0 + (vy1 - vy0) * y / Virt_YNumber;
                if (y > 0) {
                    ctx.DrawLine(Virt_Pen, new Point(vx0, vvalue), new Point(vx1, vvalue));
                }
                // Position labels are truncated integers; velocity labels use two decimals and
                // acceleration labels three.
                string lstr = ((int)lvalue).ToString();
                if (EnumSelect == Enum_XYPenningSelect.Velocity) {
                    lstr = string.Format("{0:f2}", lvalue);
                }
                if (EnumSelect == Enum_XYPenningSelect.Accelerate) {
                    lstr = string.Format("{0:f3}", lvalue);
                }
                var formattedText = new FormattedText(lstr, Thread.CurrentThread.CurrentUICulture, FlowDirection.LeftToRight, Font_Typeface, Font_Size, Font_Background);
                // Y labels start at x = 0 inside the left padding and are raised by their own
                // height so they sit just above their grid line.
                ctx.DrawText(formattedText, new Point(0, vvalue - formattedText.Height));
            }
        }

        /// <summary>
        /// Returns the pixel band between key points id - 1 and id, using the ranges from the last
        /// render. Example: keys mapping to x 148 and 208 give a band 60 wide starting at 148. A
        /// null curve or null key point gives an empty Rect, and a reversed pair gives zero width.
        /// </summary>
        public Rect GetBounding(int id) {
            var p1 = Curve?.GetKeyPoint(id - 1);
            var p2 = Curve?.GetKeyPoint(id);
            if (p1 == null || p2 == null) {
                return new Rect();
            }
            var x1 = p1.X;
            var y1 = p1.Y;
            var x2 = p2.X;
            var y2 = p2.Y;
            L2V(ref x1, ref y1);
            L2V(ref x2, ref y2);
            // The band spans the plot height between the top and bottom padding.
            return new Rect(x1, Padding.Top, Math.Max(0, x2 - x1), Math.Max(0, ActualHeight - Padding.Top - Padding.Bottom));
        }

        protected override void OnRender(DrawingContext ctx) {
            base.OnRender(ctx);
            var w = ActualWidth;
            var h = ActualHeight;

            StreamGeometry sg = new StreamGeometry();
            StreamGeometryContext sgc = sg.Open();

            // Computes the plot area in pixels: left and right edges come from Padding, and Y runs
            // downward, so vy0 is the bottom edge.
            vx0 = Padding.Left;
            vx1 = w - Padding.Right;
            vy0 = h - Padding.Bottom;
            vy1 = Padding.Top;
            // With no room left after padding, or with no curve, nothing beyond the base rendering
            // is drawn.
            if (vx0 >= vx1) {
                return;
            }
            if (vy0 <= vy1) {
                return;
            }
            if (Curve == null) {
                return;
            }

            // Data ranges come from the curve's parameters. The Y bounds are then scaled by 1.1,
            // so 0..100 becomes 0..110 and -20..80 becomes -22..88.
            Curve?.Para?.GetDimension(out lx0, out lx1, out ly0, out ly1);
            ly0 *= 1.1;
            ly1 *= 1.1;

            switch (EnumSelect) {
                // Position mode draws one polyline from key point 0 through each segment's mid
                // points to the next key point. Segment i covers mid indices from
                // GetKeyPointMidIndex(i - 1) up to, but not including, GetKeyPointMidIndex(i).
                // Example: starts 0, 3, 5 give mids 0–2 to segment 1 and 3–4 to segment 2.
                case Enum_XYPenningSelect.Move:
                    DrawingFramework(ctx);
                    sgc.BeginFigure(L2V(Curve.GetKeyPoint(0)), false, false);
                    for (int i = 1; i < Curve.GetKeyPointCount(); i++) {
                        int mFrom = Curve.GetKeyPointMidIndex(i - 1);
                        int mTo = Curve.GetKeyPointMidIndex(i);
                        for (int mIndex = mFrom; mIndex < mTo; mIndex++) {
                            sgc.LineTo(L2V(Curve.GetMidPoint(mIndex)), true, false);
                        }
                        sgc.LineTo(L2V(Curve.GetKeyPoint(i)), true, false);
                    }
                    break;
                case Enum_XYPenningSelect.Velocity: {
                        // The first pass samples velocity at every mid point and segment end. It
                        // keeps the range symmetric about zero, set by the largest magnitude.
                        // Example: samples 2, -5, 3 give -5..5, which becomes -5.5..5.5 after the
                        // 1.1 factor. The first key point's K value is used as its velocity.
                        double vmax = 0;
                        double vmin = 0;
                        var x0 = Curve.GetKeyPoint(0).X;
                        var v0 = Curve.GetKeyPoint(0).K;
                        vmin = Math.Min(vmin, -Math.Abs(v0));
                        vmax = Math.Max(vmax, Math.Abs(v0));
                        for (int i = 1; i < Curve.GetKeyPointCount(); i++) {
                            int mFrom = Curve.GetKeyPointMidIndex(i - 1);
                            int mTo = Curve.GetKeyPointMidIndex(i);
                            for (int mIndex = mFrom; mIndex < mTo; mIndex++) {
                                var mx = Curve.GetMidPoint(mIndex).X;
                                // Velocity is evaluated with the index i of the segment being
                                // walked, including at that segment's end point.
                                var mv = Curve.GetVelocity(i, mx);
                                vmin = Math.Min(vmin, -Math.Abs(mv));
                                vmax = Math.Max(vmax, Math.Abs(mv));
                            }
                            {
                                var xn = Curve.GetKeyPoint(i).X;
                                var vn = Curve.GetVelocity(i, xn);
                                vmin = Math.Min(vmin, -Math.Abs(vn));
                                vmax = Math.Max(vmax, Math.Abs(vn));
                            }
                        }
                        // This replaces the position Y range from GetDimension before the grid is
                        // drawn, so the labels show velocity. A curve with zero velocity
                        // everywhere would give 0..0, so it is drawn on -1..1.
                        if (vmax <= vmin) {
                            vmin = -1;
                            vmax = 1;
                        }
                        ly0 = vmin * 1.1;
                        ly1 = vmax * 1.1;
                        DrawingFramework(ctx);
                        // The second pass draws the same samples in the same order, now mapped
                        // through the velocity range.
                        var x = Curve.GetKeyPoint(0).X;
                        v0 = Curve.GetKeyPoint(0).K;
                        var dvx = x;
                        var dvy = v0;
                        L2V(ref dvx, ref dvy);
                        sgc.BeginFigure(new Point(dvx, dvy), false, false);
                        for (int i = 1; i < Curve.GetKeyPointCount(); i++) {
                            int mFrom = Curve.GetKeyPointMidIndex(i - 1);
                            int mTo = Curve.GetKeyPointMidIndex(i);
                            for (int mIndex = mFrom; mIndex < mTo; mIndex++) {
                                var mx = Curve.GetMidPoint(mIndex).X;
                                var mv = Curve.GetVelocity(i, mx);
                                dvx = mx;
                                dvy = mv;
                                L2V(ref dvx, ref dvy);
                                sgc.LineTo(new Point(dvx, dvy), true, false);
                            }
                            x = Curve.GetKeyPoint(i).X;
                            var v = Curve.GetVelocity(i, x);
                            dvx = x;
                            dvy = v;
                            L2V(ref dvx, ref dvy);
                            sgc.LineTo(new Point(dvx, dvy), true, false);
                        }
                        break;
                    }
                case Enum_XYPenningSelect.Accelerate: {
                        // Acceleration is sampled at each segment's start key point, its mid
                        // points and its end key point, all with segment index i. An interior key
                        // point is therefore sampled once for each adjacent segment, so a jump in
                        // acceleration shows as a vertical step. The range is made symmetric about
                        // zero, as in velocity mode.
                        double amax = 0;
                        double amin = 0;
                        _ = Curve.GetKeyPoint(0).X;
                        for (int i = 1; i < Curve.GetKeyPointCount(); i++) {
                            int mFrom = Curve.GetKeyPointMidIndex(i - 1);
                            int mTo = Curve.GetKeyPointMidIndex(i);
                            var pm = Curve.GetKeyPoint(i - 1).X;
                            var am = Curve.GetAccelerate(i, pm);
                            amin = Math.Min(amin, -Math.Abs(am));
                            amax = Math.Max(amax, Math.Abs(am));
                            for (int mIndex = mFrom; mIndex < mTo; mIndex++) {
                                var mx = Curve.GetMidPoint(mIndex).X;
                                var ma = Curve.GetAccelerate(i, mx);
                                amin = Math.Min(amin, -Math.Abs(ma));
                                amax = Math.Max(amax, Math.Abs(ma));
                            }
                            var pn = Curve.GetKeyPoint(i).X;
                            var an = Curve.GetAccelerate(i, pn);
                            amin = Math.Min(amin, -Math.Abs(an));
                            amax = Math.Max(amax, Math.Abs(an));
                        }
                        if (amax <= amin) {
                            amin = -1;
                            amax = 1;
                        }
                        ly0 = amin * 1.1;
                        ly1 = amax * 1.1;
                        DrawingFramework(ctx);
                        // The acceleration line starts at zero at the first key point's X, then
                        // moves to the first sampled value.
                        var px = Curve.GetKeyPoint(0).X;
                        double py = 0;
                        L2V(ref px, ref py);
                        sgc.BeginFigure(new Point(px, py), false, false);
                        for (int i = 1; i < Curve.GetKeyPointCount(); i++) {
                            int mFrom = Curve.GetKeyPointMidIndex(i - 1);
                            int mTo = Curve.GetKeyPointMidIndex(i);
                            var pm = Curve.GetKeyPoint(i - 1).X;
                            var am = Curve.GetAccelerate(i, pm);
                            px = pm;
                            py = am;
                            L2V(ref px, ref py);
                            sgc.LineTo(new Point(px, py), true, false);
                            for (int mIndex = mFrom; mIndex < mTo; mIndex++) {
                                var mx = Curve.GetMidPoint(mIndex).X;
                                var ma = Curve.GetAccelerate(i, mx);
                                px = mx;
                                py = ma;
                                L2V(ref px, ref py);
                                sgc.LineTo(new Point(px, py), true, false);
                            }
                            var pn = Curve.GetKeyPoint(i).X;
                            var an = Curve.GetAccelerate(i, pn);
                            px = pn;
                            py = an;
                            L2V(ref px, ref py);
                            sgc.LineTo(new Point(px, py), true, false);
                        }
                        break;
                    }
            }
            // The geometry must be closed before drawing, because a StreamGeometry's content is
            // complete only after its context is closed.
            sgc.Close();
            ctx.DrawGeometry(null, Line_Pen, sg);
            // Each marker is a 4-pixel square centred on a key point. Its height is the key
            // point's Y, velocity or acceleration, depending on the mode; the latter two are
            // evaluated with the key point's own index.
            for (int i = 0; i < Curve.GetKeyPointCount(); i++) {
                var kp = Curve.GetKeyPoint(i);
                var px = kp.X;
                var py = kp.Y;
                if (EnumSelect == Enum_XYPenningSelect.Velocity) {
                    py = Curve.GetVelocity(i, px);
                }
                if (EnumSelect == Enum_XYPenningSelect.Accelerate) {
                    py = Curve.GetAccelerate(i, px);
                }
                L2V(ref px, ref py);
                ctx.DrawRectangle(Spot_Background, Spot_Pen, new Rect(px - Spot_Width * 0.5, py - Spot_Width * 0.5, Spot_Width, Spot_Width));
            }
        }

        /// <summary>
        /// Clips drawing to the control's bounds so lines outside the range stay inside it. The
        /// chart is then redrawn because every pixel range depends on the size.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);
            Clip = new RectangleGeometry(new Rect(sizeInfo.NewSize));
            InvalidateVisual();
        }

        /// <summary>
        /// Raised by the attached curve when it changes; the chart is redrawn and the ranges are
        /// recomputed.
        /// </summary>
        private void OnCurveUpdated(object sender, EventArgs e) {
            InvalidateVisual();
        }
    }
}
