/*
 * Draws a monitoring chart in WPF from three retained-mode visuals: a vertical value ruler, a
 * horizontal time ruler, and a curve area. Each is a DrawingVisual hosted by its own panel, which
 * redraws it whenever the panel's rendered size changes. Every visual reads its ranges and data
 * from a shared parent diagram object. It repaints by opening a fresh DrawingContext and handing
 * it to short-lived MonitorDiagramDrawer instances. A drawer either draws each line at once or, in
 * a batching mode, collects lines of one kind into a StreamGeometry that is stroked once on
 * Dispose, so drawers are used inside using blocks.
 */
using SolmeLin.Utility;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 绘图单位
    /// </summary>
    public class MonitorDiagramDrawer : IDisposable
    {
        /// <summary>
        /// 绘图模式
        /// </summary>
        public enum Modes
        {
            /// <summary>
            /// 非控件
            /// </summary>
            Normal = 0,
            /// <summary>
            /// 标尺主刻度线
            /// </summary>
            Ruler_HeavyLine = 1,
            /// <summary>
            /// 标尺次刻度线
            /// </summary>
            Ruler_SlightLine = 2,
            /// <summary>
            /// 控件网格线
            /// </summary>
            Chart_Grid = 3,
            /// <summary>
            /// 控件曲线端
            /// </summary>
            Chart_Line = 4,
        }
        /// <summary>
        /// Target of every draw call. The drawer does not open or close it, and it is set to null
        /// on Dispose, so any draw call after Dispose throws.
        /// </summary>
        private DrawingContext ctx;
        /// <summary>
        /// Fixed at construction. It decides which calls are appended to the shared geometry and
        /// which are drawn immediately.
        /// </summary>
        private Modes mode;
        /// <summary>
        /// 绘图模式
        /// </summary>
        public Modes Mode
        {
            get
            {
                return mode;
            }
        }
        /// <summary>
        /// Used only in Chart_Line mode. It selects which curve's segments are batched and which
        /// brush strokes the batch, so it must index Diagram_TendencyLineBrushes (0 to 9) when
        /// Dispose runs in that mode.
        /// </summary>
        private int id;
        /// <summary>
        /// 绘图区域
        /// </summary>
        public int ID
        {
            get
            {
                return id;
            }
        }
        /// <summary>
        /// Created and opened only when mode is not Normal. Matching calls append open, unfilled
        /// figures through geoctx, and Dispose strokes the whole geometry once.
        /// </summary>
        private StreamGeometry geo;
        private StreamGeometryContext geoctx;
        /// <summary>
        /// Pens and sizes are static, so every drawer and every ruler shares them.
        /// </summary>
        private static Pen Ruler_HeavyLinePen = new Pen(Brushes.White, 3);
        private static Pen Ruler_SlightLinePen = new Pen(Brushes.White, 1.5);
        /// <summary>
        /// Heavy ticks are twice as long as slight ticks, 20 versus 10 units.
        /// </summary>
        private static double Ruler_HeavyLineLength = 20;
        private static double Ruler_SlightLineLength = 10;
        private static FontFamily Ruler_FontFamily = new FontFamily("Consolas");
        /// <summary>
        /// The label font size also serves as the offset that lifts each label off its reference
        /// edge or tick.
        /// </summary>
        private static double Ruler_FontSize = 10;
        /// <summary>
        /// Passed as MaxTextWidth, so a label wider than 120 units wraps instead of running on.
        /// </summary>
        private static double Ruler_HFontWidth = 120;
        private static double Ruler_VFontWidth = 120;
        private static Brush Ruler_ForeGround = Brushes.White;
        private static FontWeight Ruler_FontWeight = FontWeights.Regular;

        /// <summary>
        /// Opaque mid grey, stroked at half a unit so the grid stays behind the curves visually.
        /// </summary>
        private static Brush Diagram_GridLineBrush = new SolidColorBrush(new Color() { A = 255, R = 128, G = 128, B = 128 });
        private static Pen Diagram_GridLinePen = new Pen(Diagram_GridLineBrush, 0.5);
        /// <summary>
        /// 扫描线Pen
        /// </summary>
        public static Pen Diagram_ScanLinePen = new Pen(Brushes.White, 1.5);

        /// <summary>
        /// 曲线Pen
        /// </summary>
        public static Brush[] Diagram_TendencyLineBrushes = new Brush[]
        {
            new SolidColorBrush(new Color() {A = 255, R = 255, G = 255, B = 255}),
            new SolidColorBrush(new Color() {A = 255, R = 255, G = 128, B = 128}),
            new SolidColorBrush(new Color() {A = 255, R = 192, G = 255, B = 192}),
            new SolidColorBrush(new Color() {A = 255, R = 128, G = 128, B = 255}),
            new SolidColorBrush(new Color() {A = 255, R = 255, G = 255, B = 128}),
            new SolidColorBrush(new Color() {A = 255, R = 255, G = 128, B = 255}),
            new SolidColorBrush(new Color() {A = 255, R = 128, G = 255, B = 255}),
            new SolidColorBrush(new Color() {A = 255, R = 255, G = 192, B = 000}),
            new SolidColorBrush(new Color() {A = 255, R = 096, G = 175, B = 064}),
            new SolidColorBrush(new Color() {A = 255, R = 128, G = 000, B = 255}),
        };
        /// <summary>
        /// 曲线增量绘制
        /// </summary>
        private double lasttendx = double.NaN;
        /// <summary>
        /// End point of the previous segment given to DrawingDiagram_TendencySegment. It is NaN
        /// until the first call, which forces that call to begin a new figure.
        /// </summary>
        private double lasttendy = double.NaN;
        /// <summary>
        /// 初始化一个<see cref="MonitorDiagramDrawer"/>类的新实例
        /// </summary>
        /// <param name="_ctx">绘图区上下文</param>
        /// <param name="_mode">绘图模式</param>
        /// <param name="_id">绘图区域</param>
        public MonitorDiagramDrawer(DrawingContext _ctx, Modes _mode = Modes.Normal, int _id = 0)
        {
            // The caller must keep ctx open until this drawer is disposed, because Dispose may
            // still draw into it.
            ctx = _ctx;
            mode = _mode;
            id = _id;
            // Normal mode needs no geometry. Every other mode gathers all matching lines into one
            // StreamGeometry so they cost a single DrawGeometry call.
            if (mode != Modes.Normal)
            {
                geo = new StreamGeometry();
                geoctx = geo.Open();
            }
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // geoctx must be closed before DrawGeometry, because a StreamGeometry's figures are
            // not usable until its context is closed.
            if (mode != Modes.Normal)
            {
                geoctx.Close();
                geoctx = null;
                // The pen follows the mode. Only Chart_Line builds a pen here, from the brush at
                // index ID, because that pen depends on the curve.
                switch (mode)
                {
                    case Modes.Ruler_HeavyLine: ctx.DrawGeometry(null, Ruler_HeavyLinePen, geo); break;
                    case Modes.Ruler_SlightLine: ctx.DrawGeometry(null, Ruler_SlightLinePen, geo); break;
                    case Modes.Chart_Grid: ctx.DrawGeometry(null, Diagram_GridLinePen, geo); break;
                    case Modes.Chart_Line: { Pen pen = new Pen(Diagram_TendencyLineBrushes[ID], 1); ctx.DrawGeometry(null, pen, geo); } break;
                }
                geo = null;
            }
            // Cleared in every mode, including Normal, so a disposed drawer cannot draw again.
            ctx = null;
        }

        /// <summary>
        /// 绘制直线
        /// </summary>
        /// <param name="pen">画笔</param>
        /// <param name="x1">直线起点横坐标</param>
        /// <param name="x2">直线终点横坐标</param>
        /// <param name="y1">直线起点纵坐标</param>
        /// <param name="y2">直线终点纵坐标</param>
        public void DrawingLine(Pen pen, double x1, double x2, double y1, double y2)
        {
            // The argument order is x1, x2, y1, y2, not point by point. The line runs from (x1,
            // y1) to (x2, y2).
            ctx.DrawLine(pen, new Point(x1, y1), new Point(x2, y2));
        }
        /// <summary>
        /// 绘制纵向直线
        /// </summary>
        /// <param name="pen">画笔</param>
        /// <param name="x">直线横坐标</param>
        /// <param name="y1">直线起点纵坐标</param>
        /// <param name="y2">直线终点纵坐标</param>
        public void DrawingLineV(Pen pen, double x, double y1, double y2)
        {
            // A vertical line: both ends share x.
            DrawingLine(pen, x, x, y1, y2);
        }
        /// <summary>
        /// 绘制横向直线
        /// </summary>
        /// <param name="pen">画笔</param>
        /// <param name="y">直线纵坐标</param>
        /// <param name="x1">直线起点横坐标</param>
        /// <param name="x2">直线终点横坐标</param>
        public void DrawingLineH(Pen pen, double y, double x1, double x2)
        {
            // Here y comes before x1 and x2; both ends share y.
            DrawingLine(pen, x1, x2, y, y);
        }

        /// <summary>
        /// 绘制文本
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="x">文本左上角横坐标</param>
        /// <param name="y">文本左上角纵坐标</param>
        /// <param name="width">文本宽度</param>
        /// <param name="fontsize">文本字体尺寸</param>
        /// <param name="fontfamily">文本字体种类</param>
        /// <param name="fontweight">文本字体样式</param>
        /// <param name="foreground">文本字体画刷</param>
        public void DrawingText(string text, double x, double y, double width, double fontsize, FontFamily fontfamily, FontWeight fontweight, Brush foreground)
        {
            // Wraps the family and weight in a Typeface with normal style and stretch. It fixes
            // left-to-right flow and left alignment.
            DrawingText(text, x, y, width, fontsize, new Typeface(fontfamily, FontStyles.Normal, fontweight, FontStretches.Normal), foreground, FlowDirection.LeftToRight, TextAlignment.Left);
        }
        /// <summary>
        /// 绘制文本
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="x">文本左上角横坐标</param>
        /// <param name="y">文本左上角纵坐标</param>
        /// <param name="width">文本宽度</param>
        /// <param name="fontsize">文本字体尺寸</param>
        /// <param name="face">文本字型样式</param>
        /// <param name="foreground">文本字体画刷</param>
        /// <param name="flowdirection">文本流向模式</param>
        /// <param name="alignment">文本对齐方式</param>
        public void DrawingText(string text, double x, double y, double width, double fontsize, Typeface face, Brush foreground, FlowDirection flowdirection, TextAlignment alignment)
        {
            // Text is shaped with the current UI culture. MaxTextWidth makes it wrap at width, and
            // no trimming is applied. (x, y) is the top-left corner of the text.
            FormattedText ft = new FormattedText(text, System.Globalization.CultureInfo.CurrentUICulture, flowdirection, face, fontsize, foreground);
            ft.MaxTextWidth = width;
            ft.TextAlignment = alignment;
            ft.Trimming = TextTrimming.None;
            ctx.DrawText(ft, new Point(x, y));
        }

        /// <summary>
        /// 绘制垂直标尺的主刻度线
        /// </summary>
        /// <param name="vruler">提供大小参数的垂直标尺</param>
        /// <param name="id">分区编号</param>
        public void DrawingVerticalRuler_HeavyLine(MonitorDiagramVerticalRuler vruler, int id)
        {
            // Heavy ticks are placed from the top and hug the right edge, running 20 units left
            // from x = Width. With Height 200 and id 3, y = 200 * 3 / 10 = 60.
            double y = vruler.Height * id / MonitorDiagramVerticalRuler.SegmentNumber;
            double x1 = vruler.Width;
            double x2 = x1 - Ruler_HeavyLineLength;
            // In Ruler_HeavyLine mode the tick becomes a figure in the shared geometry and is
            // stroked on Dispose. Any other mode draws it at once with the heavy pen.
            if (mode == Modes.Ruler_HeavyLine)
            {
                geoctx.BeginFigure(new Point(x2, y), false, false);
                geoctx.LineTo(new Point(x1, y), true, false);
                return;
            }
            DrawingLineH(Ruler_HeavyLinePen, y, x2, x1);
        }
        /// <summary>
        /// 绘制垂直标尺的次刻度线
        /// </summary>
        /// <param name="vruler">提供大小参数的垂直标尺</param>
        /// <param name="id">主分区编号</param>
        /// <param name="sid">子分区编号</param>
        public void DrawingVerticalRuler_SlightLine(MonitorDiagramVerticalRuler vruler, int id, int sid)
        {
            double y = vruler.Height * id / MonitorDiagramVerticalRuler.SegmentNumber;
            // Adds the offset inside the major segment, which is split into SubsegNumber parts.
            // With Height 200, id 2 and sid 3: 40 + 200 * 3 / 50 = 52. When sid is 0, the tick
            // lands exactly on the major tick.
            y += vruler.Height * sid / (MonitorDiagramVerticalRuler.SegmentNumber * MonitorDiagramVerticalRuler.SubsegNumber);
            double x1 = vruler.Width;
            double x2 = x1 - Ruler_SlightLineLength;
            // Batched only in Ruler_SlightLine mode; otherwise drawn immediately with the slight
            // pen.
            if (mode == Modes.Ruler_SlightLine)
            {
                geoctx.BeginFigure(new Point(x2, y), false, false);
                geoctx.LineTo(new Point(x1, y), true, false);
                return;
            }
            DrawingLineH(Ruler_SlightLinePen, y, x2, x1);
        }
        /// <summary>
        /// 绘制垂直标尺的主刻度值文本
        /// </summary>
        /// <param name="vruler">提供大小参数的垂直标尺</param>
        /// <param name="id">分区编号</param>
        /// <param name="valuetext">值文本</param>
        public void DrawingVerticalRuler_ValueText(MonitorDiagramVerticalRuler vruler, int id, string valuetext)
        {
            // Labels count from the bottom while ticks count from the top, so label id sits at
            // tick SegmentNumber - id. The font size is then subtracted to lift the text above
            // that tick. With Height 200 and id 3: 200 - 60 - 10 = 130, just above the tick at
            // 140.
            double y = vruler.Height - vruler.Height * id / MonitorDiagramVerticalRuler.SegmentNumber;
            y -= Ruler_FontSize;
            // Labels start at the left edge (x = 0) and use the shared ruler font, size and
            // colour.
            DrawingText(valuetext, 0, y, Ruler_VFontWidth, Ruler_FontSize, Ruler_FontFamily, Ruler_FontWeight, Ruler_ForeGround);
        }

        /// <summary>
        /// 绘制水平标尺的主刻度线
        /// </summary>
        /// <param name="hruler">提供大小参数的水平标尺</param>
        /// <param name="id">分区编号</param>
        public void DrawingHorizontalRuler_HeavyLine(MonitorDiagramHorizontalRuler hruler, int id)
        {
            // Horizontal ticks hang down from the top edge (y = 0). With Width 500 and id 4, x =
            // 200.
            double x = hruler.Width * id / MonitorDiagramHorizontalRuler.SegmentNumber;
            double y1 = 0;
            double y2 = y1 + Ruler_HeavyLineLength;
            if (mode == Modes.Ruler_HeavyLine)
            {
                geoctx.BeginFigure(new Point(x, y1), false, false);
                geoctx.LineTo(new Point(x, y2), true, false);
                return;
            }
            DrawingLineV(Ruler_HeavyLinePen, x, y1, y2);
        }
        /// <summary>
        /// 绘制水平标尺的次刻度线
        /// </summary>
        /// <param name="hruler">提供大小参数的水平标尺</param>
        /// <param name="id">主分区编号</param>
        /// <param name="sid">子分区编号</param>
        public void DrawingHorizontalRuler_SlightLine(MonitorDiagramHorizontalRuler hruler, int id, int sid)
        {
            double x = hruler.Width * id / MonitorDiagramHorizontalRuler.SegmentNumber;
            // With Width 500, id 4 and sid 2: 200 + 500 * 2 / 50 = 220.
            x += hruler.Width * sid / (MonitorDiagramHorizontalRuler.SegmentNumber * MonitorDiagramHorizontalRuler.SubsegNumber);
            double y1 = 0;
            double y2 = y1 + Ruler_SlightLineLength;
            if (mode == Modes.Ruler_SlightLine)
            {
                geoctx.BeginFigure(new Point(x, y1), false, false);
                geoctx.LineTo(new Point(x, y2), true, false);
                return;
            }
            DrawingLineV(Ruler_SlightLinePen, x, y1, y2);
        }
        /// <summary>
        /// 绘制水平标尺的主刻度值文本
        /// </summary>
        /// <param name="hruler">提供大小参数的水平标尺</param>
        /// <param name="id">分区编号</param>
        /// <param name="valuetext">值文本</param>
        public void DrawingHorizontalRuler_ValueText(MonitorDiagramHorizontalRuler hruler, int id, string valuetext)
        {
            // Label id starts at its heavy tick's x. It sits one font size above the bottom edge
            // of the ruler.
            double x = hruler.Width * id / MonitorDiagramHorizontalRuler.SegmentNumber;
            double y = hruler.Height - Ruler_FontSize;
            DrawingText(valuetext, x, y, Ruler_HFontWidth, Ruler_FontSize, Ruler_FontFamily, Ruler_FontWeight, Ruler_ForeGround);
        }

        /// <summary>
        /// 绘制垂直网格线
        /// </summary>
        /// <param name="drawing">提供大小参数的曲线区</param>
        /// <param name="id">分区编号</param>
        public void DrawingDiagram_VerticalGridLine(MonitorDiagramDrawing drawing, int id)
        {
            // The grid uses a fixed 10 columns, independent of the ruler constants. With Width 500
            // and id 3, x = 150, and the line spans the full height.
            double x = drawing.Width * id / 10;
            double y1 = 0;
            double y2 = drawing.Height;
            // Batched only in Chart_Grid mode; otherwise drawn at once with the grid pen.
            if (mode == Modes.Chart_Grid)
            {
                geoctx.BeginFigure(new Point(x, y1), false, false);
                geoctx.LineTo(new Point(x, y2), true, false);
                return;
            }
            DrawingLineV(Diagram_GridLinePen, x, y1, y2);
        }
        /// <summary>
        /// 绘制水平网格线
        /// </summary>
        /// <param name="drawing">提供大小参数的曲线区</param>
        /// <param name="id">分区编号</param>
        public void DrawingDiagram_HorizontalGridLine(MonitorDiagramDrawing drawing, int id)
        {
            // Rows are counted from the top. With Height 200 and id 3, y = 60, and the line spans
            // the full width.
            double y = drawing.Height * id / 10;
            double x1 = 0;
            double x2 = drawing.Width;
            if (mode == Modes.Chart_Grid)
            {
                geoctx.BeginFigure(new Point(x1, y), false, false);
                geoctx.LineTo(new Point(x2, y), true, false);
                return;
            }
            DrawingLineH(Diagram_GridLinePen, y, x1, x2);
        }
        /// <summary>
        /// 绘制曲线段
        /// </summary>
        /// <param name="drawing">提供大小参数的曲线区</param>
        /// <param name="_id">曲线编号</param>
        /// <param name="x1">曲线段起点横坐标</param>
        /// <param name="x2">曲线段终点横坐标</param>
        /// <param name="y1">曲线段起点纵坐标</param>
        /// <param name="y2">曲线段终点纵坐标</param>
        public void DrawingDiagram_TendencySegment(MonitorDiagramDrawing drawing, int _id, double x1, double x2, double y1, double y2)
        {
            // This pen is used only when the segment is drawn directly. _id must be 0 to 9 to
            // index the brush table.
            Pen pen = new Pen(Diagram_TendencyLineBrushes[_id], 1);

            // Only segments of the curve selected by ID are batched in Chart_Line mode. Every
            // other case strokes the segment at once with its own pen.
            if (mode == Modes.Chart_Line && ID == _id)
            {
                // 增量单元处理
                if (double.IsNaN(lasttendx) || double.IsNaN(lasttendy) ||
                    Math.Abs(x1 - lasttendx) > 1 ||
                    Math.Abs(y1 - lasttendy) > 1)
                {
                    // A new figure starts when there is no previous end point, or when the new
                    // start is more than 1 unit away on either axis. With a previous end of (100,
                    // 50), a start of (100.5, 50.8) continues the figure, while (102, 50) begins a
                    // new one.
                    geoctx.BeginFigure(new Point(x1, y1), false, false);
                    geoctx.LineTo(new Point(x2, y2), true, true);
                }
                else
                {
                    // Continuing the figure chains the segments into one polyline, stroked with
                    // smooth joins.
                    geoctx.LineTo(new Point(x2, y2), true, true);
                }

            }
            else
            {
                DrawingLine(pen, x1, x2, y1, y2);
            }
            // Recorded on every call, batched or not and whatever the curve, so the next call
            // compares against whichever segment was handled last.
            lasttendx = x2;
            lasttendy = y2;
        }

        /// <summary>
        /// 绘制扫描线
        /// </summary>
        /// <param name="drawing">提供大小参数的曲线区</param>
        /// <param name="x">扫描线横坐标</param>
        public void DrawingDiagram_ScanLine(MonitorDiagramDrawing drawing, double x)
        {
            // The scan line spans the full height at a pixel x the caller has already mapped. It
            // is always drawn directly with the shared scan pen, whatever the mode.
            double y1 = 0;
            double y2 = drawing.Height;
            DrawingLineV(Diagram_ScanLinePen, x, y1, y2);
        }

    }

    //--------------------------------------------------------------------------------

    /// <summary>
    /// 垂直标尺控件
    /// </summary>
    public class MonitorDiagramVerticalRuler : DrawingVisual
    {
        /// <summary>
        /// 分区个数
        /// </summary>
        public const int SegmentNumber = 10;
        /// <summary>
        /// 子分区个数
        /// </summary>
        public const int SubsegNumber = 5;

        /// <summary>
        /// Source of YStart and YEnd, read each time the labels are drawn.
        /// </summary>
        private MonitorDiagram parent;
        /// <summary>
        /// Hosts this visual, and its ActualWidth and ActualHeight size the ruler.
        /// </summary>
        private MonitorDiagramVerticalRulerContainer container;

        /// <summary>
        /// Suffix appended to every label.
        /// </summary>
        private string unit = "Hz";
        /// <summary>
        /// With toint set, values below 1000 are truncated to whole numbers. With tok also set,
        /// values from 1000 up are divided by 1000 and shown with a K before the unit.
        /// </summary>
        private bool toint = true;
        private bool tok = true;

        /// <summary>
        /// 初始化一个<see cref="MonitorDiagramVerticalRuler"/>类的新实例
        /// </summary>
        /// <param name="_parent">父级的波形图控件</param>
        public MonitorDiagramVerticalRuler(MonitorDiagram _parent)
        {
            parent = _parent;
            // Creating the container here also attaches this visual as the container's only child,
            // pairing the two one to one.
            container = new MonitorDiagramVerticalRulerContainer(this);
        }

        /// <summary>
        /// 垂直标尺容器
        /// </summary>
        public MonitorDiagramVerticalRulerContainer Container
        {
            get
            {
                return container;
            }
        }
        /// <summary>
        /// 标尺宽度
        /// </summary>
        public double Width
        {
            get
            {
                // Reads 0 until the container has been laid out, so drawing before layout
                // collapses everything to the edges.
                return container.ActualWidth;
            }
        }
        /// <summary>
        /// 标尺高度
        /// </summary>
        public double Height
        {
            get
            {
                return container.ActualHeight;
            }
        }
        /// <summary>
        /// 标记单位
        /// </summary>
        public string Unit
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
            }
        }
        /// <summary>
        /// 参数值转换为整数
        /// </summary>
        public bool ToInt
        {
            get
            {
                return toint;
            }
            set
            {
                toint = value;
            }
        }
        /// <summary>
        /// 过千的参数转化为K显示
        /// </summary>
        public bool ToK
        {
            get
            {
                return tok;
            }
            set
            {
                tok = value;
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void Update()
        {
            // RenderOpen replaces the visual's previous content, so each Update redraws
            // everything: ticks first, then labels on top.
            using (DrawingContext ctx = RenderOpen())
            {
                DrawingFramework(ctx);
                DrawingText(ctx);
            }
        }

        /// <summary>
        /// 绘制标尺框架
        /// </summary>
        /// <param name="ctx">绘图区上下文</param>
        private void DrawingFramework(DrawingContext ctx)
        {
            // Heavy and slight ticks use separate drawers. Each kind is batched into one geometry
            // and stroked once when its using block ends.
            using (MonitorDiagramDrawer drawer = new MonitorDiagramDrawer(ctx, MonitorDiagramDrawer.Modes.Ruler_HeavyLine))
            {
                // i runs to SegmentNumber inclusive, giving 11 heavy ticks that include both ends
                // of the ruler.
                for (int i = 0; i <= SegmentNumber; i++)
                {
                    drawer.DrawingVerticalRuler_HeavyLine(this, i);
                }
            }
            using (MonitorDiagramDrawer drawer = new MonitorDiagramDrawer(ctx, MonitorDiagramDrawer.Modes.Ruler_SlightLine))
            {
                // 10 × 5 gives 50 slight ticks. Those with j = 0 fall on heavy-tick positions.
                for (int i = 0; i < SegmentNumber; i++)
                {
                    for (int j = 0; j < SubsegNumber; j++)
                    {
                        drawer.DrawingVerticalRuler_SlightLine(this, i, j);
                    }
                }
            }
        }
        /// <summary>
        /// 绘制标尺文本
        /// </summary>
        /// <param name="ctx">绘图区上下文</param>
        private void DrawingText(DrawingContext ctx)
        {
            // A Normal-mode drawer, so each label is drawn as soon as it is formatted.
            using (MonitorDiagramDrawer drawer = new MonitorDiagramDrawer(ctx))
            {
                // Labels cover i = 0 to 9, so the value YEnd itself gets no label.
                for (int i = 0; i < SegmentNumber; i++)
                {
                    // Interpolates across the Y range. With YStart 0, YEnd 5000 and i 3, the value
                    // is 1500.
                    double value = parent.YStart + (parent.YEnd - parent.YStart) * i / SegmentNumber;
                    string valuetext = null;
                    if (toint)
                    {
                        // 1500 becomes Math.Round(1.5, 3) = 1.5, shown as 1.5KHz with the default
                        // unit. 1234.5678 is shown as 1.235K.
                        if (tok && value >= 1000)
                        {
                            valuetext = string.Format("{0}K{1:s}", Math.Round((double)value / 1000, 3), unit);
                        }
                        else
                        {
                            // The cast truncates toward zero: 999.7 shows as 999Hz, and -0.5 as
                            // 0Hz. Negative values always take this branch.
                            valuetext = string.Format("{0:d}{1:s}", (int)value, unit);
                        }
                    }
                    else
                    {
                        // Without toint, the raw double is printed with default formatting,
                        // including any fraction.
                        valuetext = string.Format("{0}{1:s}", value, unit);
                    }

                    drawer.DrawingVerticalRuler_ValueText(this, i, valuetext);
                }
            }
        }
    }
    /// <summary>
    /// 垂直标尺容器
    /// </summary>
    public class MonitorDiagramVerticalRulerContainer : Canvas
    {
        /// <summary>
        /// The single visual this panel hosts. It is registered as both a visual and a logical
        /// child.
        /// </summary>
        MonitorDiagramVerticalRuler content;
        /// <summary>
        /// 初始化一个<see cref="MonitorDiagramVerticalRulerContainer"/>类的实例
        /// </summary>
        /// <param name="_content">垂直标尺实例</param>
        public MonitorDiagramVerticalRulerContainer(MonitorDiagramVerticalRuler _content)
        {
            content = _content;
            // AddVisualChild alone does not make WPF render the visual. The two overrides below
            // must also report it as child 0.
            AddVisualChild(content);
            AddLogicalChild(content);
        }
        /// <summary>
        /// 获取可视化对象个数
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                // content is assigned in the constructor, so the count is 1 once construction has
                // finished.
                if (content == null)
                {
                    return 0;
                }
                return 1;
            }
        }
        /// <summary>
        /// 按照提供的索引获取容器内可视化对象
        /// </summary>
        /// <param name="index">提供的索引</param>
        /// <returns>控件内可视化对象</returns>
        protected override Visual GetVisualChild(int index)
        {
            // index is ignored. With a count of 1, WPF only asks for index 0.
            return content;
        }
        /// <summary>
        /// 控件尺寸变化
        /// </summary>
        /// <param name="sizeInfo">控件尺寸变化信息</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // After the base handler runs, the ruler redraws. It reads the new size back through
            // its Width and Height properties, so ticks and labels follow every resize.
            base.OnRenderSizeChanged(sizeInfo);
            content.Update();
        }
    }

    //--------------------------------------------------------------------------------

    /// <summary>
    /// 水平标尺控件
    /// </summary>
    public class MonitorDiagramHorizontalRuler : DrawingVisual
    {
        /// <summary>
        /// 分区个数
        /// </summary>
        public const int SegmentNumber = 10;
        /// <summary>
        /// 子分区个数
        /// </summary>
        public const int SubsegNumber = 5;

        /// <summary>
        /// Source of XStart and XEnd for the time labels.
        /// </summary>
        private MonitorDiagram parent;
        private MonitorDiagramHorizontalRulerContainer container;
        /// <summary>
        /// Unit for labels below 1000, or for all labels when tok is off.
        /// </summary>
        private string unit = "ms";
        /// <summary>
        /// Unit for values from 1000 up, which are divided by 1000. If it is null, those values
        /// fall back to a K prefix before unit.
        /// </summary>
        private string kunit = "s";
        private bool toint = true;
        private bool tok = true;
        /// <summary>
        /// With tok set and kunit not null, values from 60000 up are split into whole minutes and
        /// remaining seconds.
        /// </summary>
        private bool tomin = true;

        /// <summary>
        /// 初始化一个<see cref="MonitorDiagramHorizontalRuler"/>类的新实例
        /// </summary>
        /// <param name="_parent">父级的波形图控件</param>
        public MonitorDiagramHorizontalRuler(MonitorDiagram _parent)
        {
            parent = _parent;
            // Pairs this visual with its hosting panel, as the vertical ruler does.
            container = new MonitorDiagramHorizontalRulerContainer(this);
        }

        /// <summary>
        /// 水平标尺容器
        /// </summary>
        public MonitorDiagramHorizontalRulerContainer Container
        {
            get
            {
                return container;
            }
        }
        /// <summary>
        /// 标尺宽度
        /// </summary>
        public double Width
        {
            get
            {
                // Reads 0 until layout has run.
                return container.ActualWidth;
            }
        }
        /// <summary>
        /// 标尺高度
        /// </summary>
        public double Height
        {
            get
            {
                return container.ActualHeight;
            }
        }
        /// <summary>
        /// 标记单位
        /// </summary>
        public string Unit
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
            }
        }
        /// <summary>
        /// 高位标记单位
        /// </summary>
        public string KUnit
        {
            get
            {
                return kunit;
            }
            set
            {
                kunit = value;
            }
        }
        /// <summary>
        /// 参数值转换为整数
        /// </summary>
        public bool ToInt
        {
            get
            {
                return toint;
            }
            set
            {
                toint = value;
            }
        }
        /// <summary>
        /// 过千的参数转化为K或高位单位显示
        /// </summary>
        public bool ToK
        {
            get
            {
                return tok;
            }
            set
            {
                tok = value;
            }
        }
        /// <summary>
        /// 超过一分钟的参数以分钟显示
        /// </summary>
        public bool ToMin
        {
            get
            {
                return tomin;
            }
            set
            {
                tomin = value;
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void Update()
        {
            // Redraws from scratch: ticks, then labels on top.
            using (DrawingContext ctx = RenderOpen())
            {
                DrawingFramework(ctx);
                DrawingText(ctx);
            }
        }

        /// <summary>
        /// 绘制标尺框架
        /// </summary>
        /// <param name="ctx">绘图区上下文</param>
        private void DrawingFramework(DrawingContext ctx)
        {
            // Heavy ticks are batched and stroked once when this block ends; the slight ticks get
            // a drawer of their own.
            using (MonitorDiagramDrawer drawer = new MonitorDiagramDrawer(ctx, MonitorDiagramDrawer.Modes.Ruler_HeavyLine))
            {
                // 11 heavy ticks, covering both the left and the right edge.
                for (int i = 0; i <= SegmentNumber; i++)
                {
                    drawer.DrawingHorizontalRuler_HeavyLine(this, i);
                }
            }
            using (MonitorDiagramDrawer drawer = new MonitorDiagramDrawer(ctx, MonitorDiagramDrawer.Modes.Ruler_SlightLine))
            {
                // 50 slight ticks; those with j = 0 share positions with heavy ticks.
                for (int i = 0; i < SegmentNumber; i++)
                {
                    for (int j = 0; j < SubsegNumber; j++)
                    {
                        drawer.DrawingHorizontalRuler_SlightLine(this, i, j);
                    }
                }
            }
        }
        /// <summary>
        /// 绘制标尺文本
        /// </summary>
        /// <param name="ctx">绘图区上下文</param>
        private void DrawingText(DrawingContext ctx)
        {
            // Labels are drawn immediately; as on the vertical ruler, XEnd itself gets no label.
            using (MonitorDiagramDrawer drawer = new MonitorDiagramDrawer(ctx))
            {
                for (int i = 0; i < SegmentNumber; i++)
                {
                    // With XStart 0, XEnd 100000 and i 9, the value is 90000.
                    double value = parent.XStart + (parent.XEnd - parent.XStart) * i / SegmentNumber;
                    string valuetext = null;
                    if (toint)
                    {
                        if (tok && value >= 1000)
                        {
                            if (kunit != null)
                            {
                                // Reached only when toint and tok are set, value ≥ 1000, and kunit
                                // is not null.
                                if (tomin && value >= 1000 * 60)
                                {
                                    // For 90000: min = 1 and sec = Math.Round(90 - 60, 3) = 30,
                                    // giving 1min30s. For 61500: 1min1.5s.
                                    int min = (int)(value / (1000 * 60));
                                    double sec = Math.Round(value / 1000 - (min * 60), 3);
                                    valuetext = string.Format("{0}min{1}{2:s}", min, sec, kunit);
                                }
                                else
                                {
                                    // 1500 gives 1.5s with the default kunit.
                                    valuetext = string.Format("{0}{1:s}", Math.Round((double)value / 1000, 3), kunit);
                                }
                            }
                            else
                            {
                                // With kunit null, 1500 gives 1.5Kms under the default unit.
                                valuetext = string.Format("{0}K{1:s}", Math.Round((double)value / 1000, 3), unit);
                            }
                        }
                        else
                        {
                            // Truncates toward zero: 999.9 shows as 999ms.
                            valuetext = string.Format("{0:d}{1:s}", (int)value, unit);
                        }
                    }
                    else
                    {
                        // The raw double with its fraction, in unit, regardless of size.
                        valuetext = string.Format("{0}{1:s}", value, unit);
                    }

                    drawer.DrawingHorizontalRuler_ValueText(this, i, valuetext);
                }
            }
        }
    }
    /// <summary>
    /// 水平标尺容器
    /// </summary>
    public class MonitorDiagramHorizontalRulerContainer : Canvas
    {
        /// <summary>
        /// The single hosted ruler visual, registered as both a visual and a logical child.
        /// </summary>
        MonitorDiagramHorizontalRuler content;
        /// <summary>
        /// 初始化一个<see cref="MonitorDiagramHorizontalRulerContainer"/>类的实例
        /// </summary>
        /// <param name="_content">水平标尺实例</param>
        public MonitorDiagramHorizontalRulerContainer(MonitorDiagramHorizontalRuler _content)
        {
            content = _content;
            // The overrides below report this visual as the panel's only child so WPF renders it.
            AddVisualChild(content);
            AddLogicalChild(content);
        }
        /// <summary>
        /// 获取可视化对象个数
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                // 1 once the constructor has stored content.
                if (content == null)
                {
                    return 0;
                }
                return 1;
            }
        }
        /// <summary>
        /// 按照提供的索引获取容器内可视化对象
        /// </summary>
        /// <param name="index">提供的索引</param>
        /// <returns>控件内可视化对象</returns>
        protected override Visual GetVisualChild(int index)
        {
            // index is ignored, since only index 0 is ever valid.
            return content;
        }
        /// <summary>
        /// 控件尺寸变化
        /// </summary>
        /// <param name="sizeInfo">控件尺寸变化信息</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Redraws the ruler at the new size, which it reads through its Width and Height
            // properties.
            content.Update();
        }
    }

    //--------------------------------------------------------------------------------

    /// <summary>
    /// 曲线区控件
    /// </summary>
    public class MonitorDiagramDrawing : DrawingVisual
    {
        /// <summary>
        /// Supplies Core, the ranges, YRangeMin, XScan and SetYRange.
        /// </summary>
        private MonitorDiagram parent;
        private MonitorDiagramDrawingContainer container;
        /// <summary>
        /// One flag per curve index, all false at first, so no curve shows until it is made
        /// visible. The array has 10 entries to match the brush table, so Core may hold at most 10
        /// curve lists.
        /// </summary>
        private bool[] visibilities;
        /// <summary>
        /// When true, each pair of points is drawn as a step: the earlier value is held until the
        /// later time, then jumps. When false, a straight sloped segment joins the two points.
        /// </summary>
        private bool islinear;

        /// <summary>
        /// 初始化一个<see cref="MonitorDiagramDrawing"/>类的新实例
        /// </summary>
        /// <param name="_parent">父级的波形图控件</param>
        public MonitorDiagramDrawing(MonitorDiagram _parent)
        {
            parent = _parent;
            // Pairs this visual with the panel that hosts and sizes it.
            container = new MonitorDiagramDrawingContainer(this);
            visibilities = new bool[10];
        }

        /// <summary>
        /// 曲线区容器
        /// </summary>
        public MonitorDiagramDrawingContainer Container
        {
            get
            {
                return container;
            }
        }
        /// <summary>
        /// 曲线区宽度
        /// </summary>
        public double Width
        {
            get
            {
                return container.ActualWidth;
            }
        }
        /// <summary>
        /// 曲线区高度
        /// </summary>
        public double Height
        {
            get
            {
                return container.ActualHeight;
            }
        }
        /// <summary>
        /// 波形数据曲线是否可见
        /// </summary>
        /// <param name="id">波形数据曲线编号</param>
        /// <returns>波形数据曲线是否可见</returns>
        public bool IsTendencyVisible(int id)
        {
            // id must be 0 to 9.
            return visibilities[id];
        }
        /// <summary>
        /// 设置波形数据曲线的可见性
        /// </summary>
        /// <param name="id">波形数据曲线编号</param>
        /// <param name="_visible">波形数据曲线是否可见</param>
        public void SetTendencyVisible(int id, bool _visible)
        {
            // Changing a curve's visibility re-fits the Y range to the curves now visible. Update
            // is not called directly here.
            visibilities[id] = _visible;
            PreviewUpdate();
        }
        /// <summary>
        /// 是否绘制直线
        /// </summary>
        public bool IsLinear
        {
            get
            {
                return islinear;
            }
            set
            {
                islinear = value;
            }
        }

        /// <summary>
        /// 更新搜索纵坐标范围
        /// </summary>
        public void PreviewUpdate()
        {
            // Walks the same clipped segments that DrawingTendency draws, over visible curves
            // only. It passes their lowest and highest values to the parent as the new Y range.
            MonitorDiagramModel data = parent.Core;
            double min = 0;
            // The range starts as [0, YRangeMin], so it always contains 0 and max never falls
            // below YRangeMin. Visible values between 20 and 80 with YRangeMin 100 give (0, 100).
            double max = min + parent.YRangeMin;
            // With no data, the method returns before SetYRange, so the current Y range stays as
            // it was.
            if (data == null)
            {
                return;
            }
            for (int i = 0; i < data.Lists.Count; i++)
            {
                if (visibilities[i])
                {
                    PulsePointList list = data.Lists[i];
                    if (list.Count() > 0)
                    {
                        int i1 = -1;
                        int i2 = -1;
                        // i1 is the start index and i2 the end index. A negative index after a
                        // call is taken to mean no point was found. The window edges are truncated
                        // to int first, so an XStart of 10.7 is searched as 10.
                        PulsePoint p1 = list.FindLess((int)parent.XStart, ref i1);
                        PulsePoint p2 = list.FindMore((int)parent.XEnd, ref i2);
                        // If the first search finds nothing, the opposite direction is tried, so
                        // the span can still start or end inside the window.
                        if (i1 < 0)
                        {
                            p1 = list.FindMore((int)parent.XStart, ref i1);
                        }
                        if (i2 < 0)
                        {
                            p2 = list.FindLess((int)parent.XEnd, ref i2);
                        }
                        // Both indexes must be found. If i1 >= i2, the loop runs zero times and
                        // the curve adds nothing.
                        if (i1 >= 0 && i2 >= 0)
                        {
                            for (int j = i1 + 1; j <= i2; j++)
                            {
                                p2 = list[j];
                                // Each pair of points is clipped in time to [XStart, XEnd].
                                double x1 = Math.Max(parent.XStart, p1.Time);
                                double x2 = Math.Min(parent.XEnd, p2.Time);
                                double y1 = 0;
                                double y2 = 0;
                                if (islinear)
                                {
                                    // In step mode the raw values are used, since the held value
                                    // does not change inside the segment.
                                    y1 = p1.Freq;
                                    y2 = p2.Freq;
                                }
                                else
                                {
                                    // Interpolates the value at each clipped time. With p1 at (0,
                                    // 100), p2 at (10, 200) and XStart 5: x1 = 5 and y1 = 100 +
                                    // 100 * 5 / 10 = 150.
                                    y1 = p1.Freq + (p2.Freq - p1.Freq) * (x1 - p1.Time) / (p2.Time - p1.Time);
                                    y2 = p1.Freq + (p2.Freq - p1.Freq) * (x2 - p1.Time) / (p2.Time - p1.Time);
                                }
                                min = Math.Min(min, y1);
                                min = Math.Min(min, y2);
                                max = Math.Max(max, y1);
                                max = Math.Max(max, y2);
                                // The end point becomes the start of the next segment.
                                p1 = p2;
                            }
                        }
                    }
                }

            }
            // Hands the widened range to the parent; what happens next is up to SetYRange.
            parent.SetYRange(min, max);
        }
        /// <summary>
        /// 刷新曲线
        /// </summary>
        public void Update()
        {
            // The drawing order puts the scan line over the curves and the curves over the grid.
            using (DrawingContext ctx = RenderOpen())
            {
                DrawingFramework(ctx);
                DrawingTendency(ctx);
                DrawingScan(ctx);
            }
        }

        /// <summary>
        /// 绘制网格线
        /// </summary>
        /// <param name="ctx">绘图区上下文</param>
        private void DrawingFramework(DrawingContext ctx)
        {
            // Draws 9 vertical and 9 horizontal lines (i from 1 to 9) into one grid geometry. The
            // area's own edges get no grid line.
            using (MonitorDiagramDrawer drawer = new MonitorDiagramDrawer(ctx, MonitorDiagramDrawer.Modes.Chart_Grid))
            {
                for (int i = 1; i < 10; i++)
                {
                    drawer.DrawingDiagram_VerticalGridLine(this, i);
                }
                for (int i = 1; i < 10; i++)
                {
                    drawer.DrawingDiagram_HorizontalGridLine(this, i);
                }
            }
        }
        /// <summary>
        /// 绘制曲线
        /// </summary>
        /// <param name="ctx">绘图区上下文</param>
        private void DrawingTendency(DrawingContext ctx)
        {
            // Uses the same search and clipping as PreviewUpdate, then maps each clipped segment
            // to pixels.
            MonitorDiagramModel data = parent.Core;
            if (data == null)
                return;
            // A Normal-mode drawer, so each segment is stroked at once with its curve's brush.
            using (MonitorDiagramDrawer drawer = new MonitorDiagramDrawer(ctx))
            {
                for (int i = 0; i < data.Lists.Count; i++)
                {
                    if (visibilities[i])
                    {
                        PulsePointList list = data.Lists[i];
                        if (list.Count() > 0)
                        {
                            // 搜索第一个有效参数的绘图起始坐标
                            int i1 = -1;
                            int i2 = -1;
                            PulsePoint p1 = list.FindLess((int)parent.XStart, ref i1);
                            PulsePoint p2 = list.FindMore((int)parent.XEnd, ref i2);
                            if (i1 < 0)
                            {
                                p1 = list.FindMore((int)parent.XStart, ref i1);
                            }
                            if (i2 < 0)
                            {
                                p2 = list.FindLess((int)parent.XEnd, ref i2);
                            }
                            if (i1 >= 0 && i2 >= 0)
                            {
                                // Visits each neighbouring pair from i1 to i2; p1 carries over
                                // between iterations.
                                for (int j = i1 + 1; j <= i2; j++)
                                {
                                    p2 = list[j];
                                    double x1 = Math.Max(parent.XStart, p1.Time);
                                    double x2 = Math.Min(parent.XEnd, p2.Time);
                                    double y1 = 0;
                                    double y2 = 0;
                                    if (islinear)
                                    {
                                        y1 = p1.Freq;
                                        y2 = p2.Freq;
                                    }
                                    else
                                    {
                                        y1 = p1.Freq + (p2.Freq - p1.Freq) * (x1 - p1.Time) / (p2.Time - p1.Time);
                                        y2 = p1.Freq + (p2.Freq - p1.Freq) * (x2 - p1.Time) / (p2.Time - p1.Time);
                                    }
                                    // Time maps left to right. With XStart 0, XEnd 1000 and width
                                    // 500, time 250 lands at x = 125.
                                    x1 = (x1 - parent.XStart) * container.ActualWidth / (parent.XEnd - parent.XStart);
                                    x2 = (x2 - parent.XStart) * container.ActualWidth / (parent.XEnd - parent.XStart);
                                    // Values map down from YEnd. With YStart 0, YEnd 1000 and
                                    // height 200, a value of 250 lands at y = (1000 - 250) * 200 /
                                    // 1000 = 150, so larger values appear higher.
                                    y1 = (parent.YEnd - y1) * container.ActualHeight / (parent.YEnd - parent.YStart);
                                    y2 = (parent.YEnd - y2) * container.ActualHeight / (parent.YEnd - parent.YStart);
                                    if (islinear)
                                    {
                                        // A step is drawn as a horizontal run at the earlier
                                        // value, followed by a vertical jump at x2 to the later
                                        // value.
                                        drawer.DrawingDiagram_TendencySegment(this, i, x1, x2, y1, y1);
                                        drawer.DrawingDiagram_TendencySegment(this, i, x2, x2, y1, y2);
                                    }
                                    else
                                    {
                                        // A sloped segment straight between the two mapped points.
                                        drawer.DrawingDiagram_TendencySegment(this, i, x1, x2, y1, y2);
                                    }
                                    p1 = p2;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 绘制扫描线
        /// </summary>
        /// <param name="ctx">绘图区上下文</param>
        private void DrawingScan(DrawingContext ctx)
        {
            using (MonitorDiagramDrawer drawer = new MonitorDiagramDrawer(ctx))
            {
                // Drawn only when XScan lies in the visible window, using the same time-to-pixel
                // mapping as the curves.
                if (parent.InXView(parent.XScan))
                    drawer.DrawingDiagram_ScanLine(this, (parent.XScan - parent.XStart) * container.ActualWidth / (parent.XEnd - parent.XStart));
            }
        }
    }

    /// <summary>
    /// 曲线区容器
    /// </summary>
    public class MonitorDiagramDrawingContainer : Panel
    {
        /// <summary>
        /// The hosted curve visual. This container derives from Panel but uses the same one-child
        /// hosting pattern as the ruler containers.
        /// </summary>
        MonitorDiagramDrawing content;
        /// <summary>
        /// 初始化一个<see cref="MonitorDiagramDrawingContainer"/>类的实例
        /// </summary>
        /// <param name="_content">曲线区实例</param>
        public MonitorDiagramDrawingContainer(MonitorDiagramDrawing _content)
        {
            content = _content;
            // The two overrides below expose this visual as child 0 so WPF renders it.
            AddVisualChild(content);
            AddLogicalChild(content);
        }
        /// <summary>
        /// 获取可视化对象个数
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                // 1 once the constructor has stored content.
                if (content == null)
                {
                    return 0;
                }
                return 1;
            }
        }
        /// <summary>
        /// 按照提供的索引获取容器内可视化对象
        /// </summary>
        /// <param name="index">提供的索引</param>
        /// <returns>控件内可视化对象</returns>
        protected override Visual GetVisualChild(int index)
        {
            // index is ignored; only index 0 is requested.
            return content;
        }
        /// <summary>
        /// 控件尺寸变化
        /// </summary>
        /// <param name="sizeInfo">控件尺寸变化信息</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Redraws the grid, curves and scan line at the new size, because all pixel mapping
            // reads ActualWidth and ActualHeight.
            base.OnRenderSizeChanged(sizeInfo);
            content.Update();
        }
    }
}
