/*
 * Runs a scrolling plot control: a vertical ruler, a horizontal ruler, a drawing area and a
 * horizontal scroll strip, all driven by two nested intervals per axis. The outer interval
 * (xmin..xmax, ymin..ymax) is the actual range, and its length is held between the range limits.
 * The inner interval (xstart..xend, ystart..yend) is the visible view, and its length is held
 * between the view limits. Range setters rescale the view in proportion and pass it to SetXView or
 * SetYView, which clamp it according to an edit mode and then refresh the rulers, the drawing and
 * the scroll strip. Mouse handlers on the scroll strip turn pixel drags into value deltas, and
 * XScanTo moves a scan position, shifting the range or view so they follow it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using SolmeLin.Shell.Models;

namespace SolmeLin.Shell.Windows
{
    public partial class MonitorDiagram : UserControl, IViewModel, IDisposable
    {
        #region 构造函数
        /// <summary>
        /// 创建控件示波器控件
        /// </summary>
        public MonitorDiagram()
        {
            // InitializeComponent must run first so the GD_VRuler, GD_HRuler, GD_Drawing and
            // CV_HScroll elements exist before anything is added to them or measured.
            InitializeComponent();
            // The rulers and the drawing are built before any range is set, because SetXView and
            // SetYView call hruler, vruler and drawing and would throw on null fields.
            this.vruler = new MonitorDiagramVerticalRuler(this);
            this.vcontainer = this.vruler.Container;
            this.hruler = new MonitorDiagramHorizontalRuler(this);
            this.hcontainer = this.hruler.Container;
            this.drawing = new MonitorDiagramDrawing(this);
            this.dcontainer = this.drawing.Container;
            // A Z-index of -1 places each generated container behind sibling elements of the grid
            // that keep the default index of 0.
            Panel.SetZIndex(this.vcontainer, -1);
            Panel.SetZIndex(this.hcontainer, -1);
            Panel.SetZIndex(this.dcontainer, -1);
            GD_VRuler.Children.Add(this.vcontainer);
            GD_HRuler.Children.Add(this.hcontainer);
            GD_Drawing.Children.Add(this.dcontainer);
            // With these limits, X range and view lengths stay within 1000..120000, and Y range
            // and view lengths are at least 100. Tracing SetXRange(0, 120000) from all-zero fields
            // gives a range and a view of 0..120000. Y is first set to 0..double.MaxValue.
            SetRangeAndViewLimit(1000.0, 120000.0, 100.0, double.MaxValue, 1000.0, 120000.0, 100.0, double.MaxValue);
            // Tracing SetYRange(0, 100): the length 100 passes the limits, both old fractions are
            // 0, so the range and the view both become 0..100. This also meets the Y view minimum
            // of 100 exactly.
            SetYRange(0, 100);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Assigning null goes through the Core setter, so the old model's View is cleared as
            // well. After the fields below are nulled, any call that reaches SetXView, SetYView or
            // XScanTo dereferences them, so those calls must not be made after Dispose.
            Core = null;
            vruler = null;
            vcontainer = null;
            hruler = null;
            hcontainer = null;
            drawing = null;
            dcontainer = null;
        }
        #endregion

        #region 模型与父子控件
        /// <summary>
        /// 模型
        /// </summary>
        private MonitorDiagramModel core;

        /// <summary>
        /// 模型
        /// </summary>
        public MonitorDiagramModel Core
        {
            get
            {
                return core;
            }
            set
            {
                // Returns early when the same model is assigned again, so the model is not
                // detached and then reattached.
                if (core == value) return;
                MonitorDiagramModel modelold = core;
                // core is null while the old model is being detached, so this control reports no
                // model during that step.
                core = null;
                if(modelold != null && modelold.View != null)
                {
                    modelold.View = null;
                }
                core = value;
                // The View check avoids assigning the model's View when it already points at this
                // control.
                if(core != null && core.View != this)
                {
                    core.View = this;
                }
            }
        }

        /// <summary>
        /// 模型
        /// </summary>
        SolmeLin.Core.Models.IModel IViewModel.Core { get => Core; set => Core = (MonitorDiagramModel)value; }

        /// <summary>
        /// 父模型视图，为空表示该模型为根节点
        /// </summary>
        IViewModel IViewModel.ViewParent => core?.Parent?.View;
        #endregion

        #region 子模块访问
        /// <summary>
        /// 纵坐标尺画板
        /// </summary>
        private MonitorDiagramVerticalRuler vruler;

        /// <summary>
        /// 横坐标尺画板
        /// </summary>
        private MonitorDiagramHorizontalRuler hruler;

        /// <summary>
        /// 绘图画板
        /// </summary>
        private MonitorDiagramDrawing drawing;

        /// <summary>
        /// 纵坐标尺容器
        /// </summary>
        private MonitorDiagramVerticalRulerContainer vcontainer;

        /// <summary>
        /// 横坐标尺容器
        /// </summary>
        private MonitorDiagramHorizontalRulerContainer hcontainer;

        /// <summary>
        /// 绘图容器
        /// </summary>
        private MonitorDiagramDrawingContainer dcontainer;

        /// <summary>
        /// 纵坐标尺画板
        /// </summary>
        public MonitorDiagramVerticalRuler VRuler { get => vruler; }

        /// <summary>
        /// 横坐标尺画板
        /// </summary>
        public MonitorDiagramHorizontalRuler HRuler { get => hruler; }

        /// <summary>
        /// 绘图画板
        /// </summary>
        public MonitorDiagramDrawing Drawing { get => drawing; }

        /// <summary>
        /// 纵坐标尺容器
        /// </summary>
        public MonitorDiagramVerticalRulerContainer VContainer { get => vcontainer; }

        /// <summary>
        /// 横坐标尺容器
        /// </summary>
        public MonitorDiagramHorizontalRulerContainer HContainer { get => hcontainer; }

        /// <summary>
        /// 绘图容器
        /// </summary>
        public MonitorDiagramDrawingContainer DContainer { get => dcontainer; }
        #endregion

        #region 视口相关
        /// <summary>
        /// X可见范围起始位置
        /// </summary>
        private double xstart;

        /// <summary>
        /// X可见范围结束位置
        /// </summary>
        private double xend;

        /// <summary>
        /// Y可见范围起始位置
        /// </summary>
        private double ystart;

        /// <summary>
        /// Y可见范围结束位置
        /// </summary>
        private double yend;

        /// <summary>
        /// 最大X可见范围最小范围
        /// </summary>
        private double xviewmin;

        /// <summary>
        /// 最大X可见范围最大范围
        /// </summary>
        private double xviewmax;

        /// <summary>
        /// 最大Y可见范围最小范围
        /// </summary>
        private double yviewmin;

        /// <summary>
        /// 最大Y可见范围最大范围
        /// </summary>
        private double yviewmax;


        /// <summary>
        /// X可见范围起始位置
        /// </summary>
        public double XStart { get => xstart; }

        /// <summary>
        /// X可见范围结束位置
        /// </summary>
        public double XEnd { get => xend; }

        /// <summary>
        /// Y可见范围起始位置
        /// </summary>
        public double YStart { get => ystart; }

        /// <summary>
        /// Y可见范围结束位置
        /// </summary>
        public double YEnd { get => yend; }

        /// <summary>
        /// 最大X可见范围最小范围
        /// </summary>
        public double XViewMin { get => xviewmin; }

        /// <summary>
        /// 最大X可见范围最大范围
        /// </summary>
        public double XViewMax { get => xviewmax; }

        /// <summary>
        /// 最大Y可见范围最小范围
        /// </summary>
        public double YViewMin { get => yviewmin; }

        /// <summary>
        /// 最大Y可见范围最大范围
        /// </summary>
        public double YViewMax { get => yviewmax; }
        #endregion

        #region 实际范围相关
        /// <summary>
        /// X实际范围起始位置
        /// </summary>
        private double xmin;

        /// <summary>
        /// X实际范围结束位置
        /// </summary>
        private double xmax;

        /// <summary>
        /// Y实际范围起始位置
        /// </summary>
        private double ymin;

        /// <summary>
        /// Y实际范围结束位置
        /// </summary>
        private double ymax;

        /// <summary>
        /// 最小X范围的最小范围
        /// </summary>
        private double xrangemin;

        /// <summary>
        /// 最小X范围的最大范围
        /// </summary>
        private double xrangemax;

        /// <summary>
        /// 最小Y范围的最小范围
        /// </summary>
        private double yrangemin;

        /// <summary>
        /// 最小Y范围的最大范围
        /// </summary>
        private double yrangemax;

        /// <summary>
        /// X实际范围起始位置
        /// </summary>
        public double XMin { get => xmin; }

        /// <summary>
        /// X实际范围结束位置
        /// </summary>
        public double XMax { get => xmax; }

        /// <summary>
        /// Y实际范围起始位置
        /// </summary>
        public double YMin { get => ymin; }

        /// <summary>
        /// Y实际范围结束位置
        /// </summary>
        public double YMax { get => ymax; }

        /// <summary>
        /// 最小X范围的最小范围
        /// </summary>
        public double XRangeMin { get => xrangemin; }

        /// <summary>
        /// 最小X范围的最大范围
        /// </summary>
        public double XRangeMax { get => xrangemax; }

        /// <summary>
        /// 最小Y范围的最小范围
        /// </summary>
        public double YRangeMin { get => yrangemin; }

        /// <summary>
        /// 最小Y范围的最大范围
        /// </summary>
        public double YRangeMax { get => yrangemax; }
        #endregion

        #region 实际值扫描相关
        /// <summary>
        /// 扫描处水平坐标
        /// </summary>
        private double xscan;

        /// <summary>
        /// 扫描处水平坐标
        /// </summary>
        public double XScan { get => xscan; }
        #endregion

        #region 拖动相关
        /// <summary>
        /// 拖动起始位置
        /// </summary>
        private Point dragstartpoint;

        /// <summary>
        /// 拖动当前位置
        /// </summary>
        private Point dragendpoint;
        #endregion

        #region 范围和视口范围与范围设置
        /// <summary>
        /// 设置范围（实际范围）和范围最大范围和最小范围（视口范围）的最大范围和最小范围
        /// </summary>
        /// <param name="_xrangemin">X最小范围的最小范围</param>
        /// <param name="_xrangemax">X最小范围的最大范围</param>
        /// <param name="_yrangemin">Y最小范围的最小范围</param>
        /// <param name="_yrangemax">Y最小范围的最大范围</param>
        /// <param name="_xviewmin">X最大范围的最小范围</param>
        /// <param name="_xviewmax">X最大范围的最大范围</param>
        /// <param name="_yviewmin">Y最大范围的最小范围</param>
        /// <param name="_yviewmax">Y最大范围的最大范围</param>
        public void SetRangeAndViewLimit(
            double _xrangemin,
            double _xrangemax,
            double _yrangemin,
            double _yrangemax,
            double _xviewmin,
            double _xviewmax,
            double _yviewmin,
            double _yviewmax)
        {
            // The view limits are stored before the range is reset, so the SetXView and SetYView
            // calls made inside SetXRange and SetYRange already clamp against the new limits.
            this.xrangemin = _xrangemin;
            this.xrangemax = _xrangemax;
            this.yrangemin = _yrangemin;
            this.yrangemax = _yrangemax;
            this.xviewmin = _xviewmin;
            this.xviewmax = _xviewmax;
            this.yviewmin = _yviewmin;
            this.yviewmax = _yviewmax;
            // Each range is reset to start at 0 with the largest allowed length. The view keeps
            // its relative position within the range, as computed by SetXRange.
            this.SetXRange(0, xrangemax);
            this.SetYRange(0, yrangemax);
            // The scan position restarts at the left edge of the new range, which is 0 here,
            // because SetXRange keeps the minimum it is given.
            this.xscan = xmin;
        }

        /// <summary>
        /// 设置范围（实际范围）的最大范围和最小范围
        /// </summary>
        /// <param name="_xrangemin">X最小范围的最小范围</param>
        /// <param name="_xrangemax">X最小范围的最大范围</param>
        /// <param name="_yrangemin">Y最小范围的最小范围</param>
        /// <param name="_yrangemax">Y最小范围的最大范围</param>
        public void SetRangeLimit(
            double _xrangemin,
            double _xrangemax,
            double _yrangemin,
            double _yrangemax)
        {
            // Same as SetRangeLimit's counterpart above, except the view limits are left
            // unchanged: the ranges are reset to 0..max and the scan position restarts at xmin.
            this.xrangemin = _xrangemin;
            this.xrangemax = _xrangemax;
            this.yrangemin = _yrangemin;
            this.yrangemax = _yrangemax;
            this.SetXRange(0, xrangemax);
            this.SetYRange(0, yrangemax);
            this.xscan = xmin;
        }

        /// <summary>
        /// 设置视口范围的最小范围和最大范围
        /// </summary>
        /// <param name="_xviewmin">X最大范围的最小范围</param>
        /// <param name="_xviewmax">X最大范围的最大范围</param>
        /// <param name="_yviewmin">Y最大范围的最小范围</param>
        /// <param name="_yviewmax">Y最大范围的最大范围</param>
        public void SetViewLimit(
            double _xviewmin,
            double _xviewmax,
            double _yviewmin,
            double _yviewmax)
        {
            // The current view is reapplied in default mode so it is clamped into the new limits.
            // It is recentred if its width now falls outside them.
            this.xviewmin = _xviewmin;
            this.xviewmax = _xviewmax;
            this.yviewmin = _yviewmin;
            this.yviewmax = _yviewmax;
            this.SetXView(xstart, xend);
            this.SetYView(ystart, yend);
        }

        /// <summary>
        /// 根据范围最大范围和最小范围调整范围
        /// </summary>
        /// <param name="_xmin">X最小范围</param>
        /// <param name="_xmax">X最大范围</param>
        private void _AdjustXRange(ref double _xmin, ref double _xmax)
        {
            // The minimum end stays fixed and only the maximum end moves. Applying Max after Min
            // means the minimum length wins if xrangemin exceeds xrangemax. Example: 0..500 with
            // limits 1000..120000 becomes 0..1000.
            _xmax = Math.Min(_xmax, _xmin + xrangemax);
            _xmax = Math.Max(_xmax, _xmin + xrangemin);
        }

        /// <summary>
        /// 根据范围最大范围和最小范围调整范围
        /// </summary>
        /// <param name="_ymin">Y最小范围</param>
        /// <param name="_ymax">Y最大范围</param>
        private void _AdjustYRange(ref double _ymin, ref double _ymax)
        {
            // Same rule as the X version: ymin stays fixed and the length is forced into
            // yrangemin..yrangemax, with the minimum length applied last.
            _ymax = Math.Min(_ymax, _ymin + yrangemax);
            _ymax = Math.Max(_ymax, _ymin + yrangemin);
        }

        /// <summary>
        /// 设置X最小范围和X最大范围
        /// </summary>
        /// <param name="_xmin">X最小范围</param>
        /// <param name="_xmax">X最大范围</param>
        public void SetXRange(double _xmin, double _xmax)
        {
            // The view keeps its fractional position within the range. Example: old range 0..1000
            // with view 250..750 gives a start fraction of 0.25 and an end-gap fraction of 0.25.
            // For a new range of 0..2000 the view becomes 500..1500.
            _AdjustXRange(ref _xmin, ref _xmax);
            double xold_length = xmax - xmin;
            double xnew_length = _xmax - _xmin;
            double xstart_divide = 0;
            double xend_divide = 0;
            // An old length of zero, as on the very first call when every field is 0, would divide
            // by zero. Both fractions stay 0 instead, so the view starts as the whole new range.
            if(xold_length != 0)
            {
                xstart_divide = (xstart - xmin) / xold_length;
                xend_divide = (xmax - xend) / xold_length;
            }
            xmin = _xmin;
            xmax = _xmax;
            xstart = _xmin + xstart_divide * xnew_length;
            xend = _xmax - xend_divide * xnew_length;
            // The rescaled view still goes through the default-mode clamp. It may be recentred
            // there if its width breaks the view limits.
            this.SetXView(xstart, xend);
        }

        /// <summary>
        /// 设置Y最小范围和Y最大范围
        /// </summary>
        /// <param name="_ymin">Y最小范围</param>
        /// <param name="_ymax">Y最大范围</param>
        public void SetYRange(double _ymin, double _ymax)
        {
            // Same proportional rescaling as SetXRange, applied to the Y range and view, with the
            // same protection against a zero old length.
            _AdjustYRange(ref _ymin, ref _ymax);
            double yold_length = ymax - ymin;
            double ynew_length = _ymax - _ymin;
            double ystart_divide = 0;
            double yend_divide = 0;
            if(yold_length != 0)
            {
                ystart_divide = (ystart - ymin) / yold_length;
                yend_divide = (ymax - yend) / yold_length;
            }
            ymin = _ymin;
            ymax = _ymax;
            ystart = _ymin + ystart_divide * ynew_length;
            yend = _ymax - yend_divide * ynew_length;
            this.SetYView(ystart, yend);
        }

        /// <summary>
        /// 移动X范围
        /// </summary>
        /// <param name="delta">移动位移</param>
        /// <param name="mindelta">实际移动位移与计算出的移动位移的差最小值</param>
        /// <param name="maxdelta">实际移动位移与计算出的移动位移的差最大值</param>
        public void MoveXRange(double delta, double mindelta, double maxdelta)
        {
            // delta shifts both ends, while mindelta and maxdelta add extra movement to just one
            // end. SetXRange then fixes the minimum end and clamps the length, so any excess is
            // trimmed at the maximum end.
            SetXRange(xmin + delta + mindelta, xmax + delta + maxdelta);
        }

        /// <summary>
        /// 移动Y范围
        /// </summary>
        /// <param name="delta">移动位移</param>
        /// <param name="mindelta">实际移动位移与计算出的移动位移的差最小值</param>
        /// <param name="maxdelta">实际移动位移与计算出的移动位移的差最大值</param>
        public void MoveYRange(double delta, double mindelta, double maxdelta)
        {
            // Y counterpart of MoveXRange. The result goes through SetYRange, which keeps ymin and
            // clamps the length.
            SetYRange(ymin + delta + mindelta, ymax + delta + maxdelta);
        }

        /// <summary>
        /// 根据视口范围最大范围和最小范围等条件调整视口
        /// </summary>
        /// <param name="_xstart">X可视范围起始处</param>
        /// <param name="_xend">X可视范围结束处</param>
        /// <param name="editmode">编辑模式</param>
        private void _AdjustXView(ref double _xstart, ref double _xend, EditModes editmode)
        {
            // The width is captured before any clamping, so the drag modes below move the view
            // without changing its width.
            double xlength = _xend - _xstart;
            switch (editmode)
            {
                // Only the start moves. It is first clamped into the range and then by the view
                // width limits. The width limits are applied last, so they take precedence over
                // the range bound. Example: end 1500 and xviewmin 1000 force the start to 500 or
                // less.
                case EditModes.ResizeStart:
                    _xstart = Math.Max(_xstart, xmin);
                    _xstart = Math.Min(_xstart, xmax);
                    _xstart = Math.Max(_xstart, _xend - xviewmax);
                    _xstart = Math.Min(_xstart, _xend - xviewmin);
                    break;
                // Only the end moves. It is clamped into the range and then to between xviewmin
                // and xviewmax past the start, with the width limits winning.
                case EditModes.ResizeEnd:
                    _xend = Math.Max(_xend, xmin);
                    _xend = Math.Min(_xend, xmax);
                    _xend = Math.Max(_xend, _xstart + xviewmin);
                    _xend = Math.Min(_xend, _xstart + xviewmax);
                    break;
                // Only the start is clamped into the range. The end follows at the original width
                // and is not clamped here.
                case EditModes.DragLeft:
                    _xstart = Math.Max(_xstart, xmin);
                    _xstart = Math.Min(_xstart, xmax);
                    _xend = _xstart + xlength;
                    break;
                // Only the end is clamped into the range, and the start is placed at the original
                // width before it.
                case EditModes.DragRight:
                    _xend = Math.Max(_xend, xmin);
                    _xend = Math.Min(_xend, xmax);
                    _xstart = _xend - xlength;
                    break;
                // Both ends are clamped into the range. If the width is then outside the view
                // limits, the view is recentred on the centre of the whole range, not of the view.
                // Example: range 0..120000, xviewmin 1000, request 5000..5500 gives a width of
                // 500, so the view becomes 59500..60500.
                default:
                    _xstart = Math.Max(_xstart, xmin);
                    _xstart = Math.Min(_xstart, xmax);
                    _xend = Math.Max(_xend, xmin);
                    _xend = Math.Min(_xend, xmax);
                    double xcenter = (xmin + xmax) / 2;
                    if(_xend - _xstart < xviewmin)
                    {
                        _xstart = xcenter - xviewmin / 2;
                        _xend = xcenter + xviewmin / 2;
                    }
                    if (_xend - _xstart > xviewmax)
                    {
                        _xstart = xcenter - xviewmax / 2;
                        _xend = xcenter + xviewmax / 2;
                    }
                    break;
            }
        }

        /// <summary>
        /// 根据视口范围最大范围和最小范围等条件调整视口
        /// </summary>
        /// <param name="_ystart">Y可视范围起始处</param>
        /// <param name="_yend">Y可视范围结束处</param>
        /// <param name="editmode">编辑模式</param>
        private void _AdjustYView(ref double _ystart, ref double _yend, EditModes editmode)
        {
            // The width is kept for the drag modes, as in the X version. Unlike X, the resize
            // modes here apply the width limits first and the range bounds last, so the range
            // bounds take precedence.
            double ylength = _yend - _ystart;
            switch (editmode)
            {
                // Limits the start to between yviewmin and yviewmax below the end, then clamps it
                // into ymin..ymax.
                case EditModes.ResizeStart:
                    _ystart = Math.Max(_ystart, _yend - yviewmax);
                    _ystart = Math.Min(_ystart, _yend - yviewmin);
                    _ystart = Math.Max(_ystart, ymin);
                    _ystart = Math.Min(_ystart, ymax);
                    break;
                case EditModes.ResizeEnd:
                    // Limits the end to between yviewmin and yviewmax above the start, then clamps
                    // it into ymin..ymax.
                    _yend = Math.Max(_yend, _ystart + yviewmin);
                    _yend = Math.Min(_yend, _ystart + yviewmax);
                    _yend = Math.Max(_yend, ymin);
                    _yend = Math.Min(_yend, ymax);
                    break;
                // The start is clamped into the range and the end follows at the original width,
                // without its own clamp.
                case EditModes.DragLeft:
                    _ystart = Math.Max(_ystart, ymin);
                    _ystart = Math.Min(_ystart, ymax);
                    _yend = _ystart + ylength;
                    break;
                // The end is clamped into the range and the start is placed at the original width
                // before it.
                case EditModes.DragRight:
                    _yend = Math.Max(_yend, ymin);
                    _yend = Math.Min(_yend, ymax);
                    _ystart = _yend - ylength;
                    break;
                default:
                    _ystart = Math.Max(_ystart, ymin);
                    _ystart = Math.Min(_ystart, ymax);
                    _yend = Math.Max(_yend, ymin);
                    _yend = Math.Min(_yend, ymax);
                    // Unlike X, the centre here is that of the clamped view itself. Example: range
                    // 0..100, yviewmin 100, request 40..60 gives centre 50 and a width of 20, so
                    // the view becomes 0..100.
                    double ycenter = (_ystart + _yend) / 2;
                    if (_yend - _ystart < yviewmin)
                    {
                        _ystart = ycenter - yviewmin / 2;
                        _yend = ycenter + yviewmin / 2;
                    }
                    if (_yend - _ystart > yviewmax)
                    {
                        _ystart = ycenter - yviewmax / 2;
                        _yend = ycenter + yviewmax / 2;
                    }
                    break;
            }
        }

        /// <summary>
        /// 设置X可见范围
        /// </summary>
        /// <param name="_xstart">X可见范围起始位置</param>
        /// <param name="_xend">X可见范围结束位置</param>
        /// <param name="editmode">编辑模式</param>
        public void SetXView(double _xstart, double _xend, EditModes editmode = EditModes.None)
        {
            // After clamping, the view is stored and then the horizontal ruler, the drawing
            // preview and the scroll strip are refreshed in turn. Callers rely on this method for
            // all three.
            _AdjustXView(ref _xstart, ref _xend, editmode);
            this.xstart = _xstart;
            this.xend = _xend;
            this.hruler.Update();
            this.drawing.PreviewUpdate();
            this.UpdateHScroll();
        }

        /// <summary>
        /// 设置Y可见范围
        /// </summary>
        /// <param name="_ystart">Y可见范围起始位置</param>
        /// <param name="_yend">Y可见范围结束位置</param>
        /// <param name="editmode">编辑模式</param>
        public void SetYView(double _ystart, double _yend, EditModes editmode = EditModes.None)
        {
            // The Y view refreshes the vertical ruler and calls drawing.Update rather than
            // PreviewUpdate. There is no vertical scroll strip to update.
            _AdjustYView(ref _ystart, ref _yend, editmode);
            this.ystart = _ystart;
            this.yend = _yend;
            this.vruler.Update();
            this.drawing.Update();
        }

        /// <summary>
        /// 移动X可见范围
        /// </summary>
        /// <param name="delta">移动位移</param>
        /// <param name="mindelta">实际移动位移与计算出的移动位移的差最小值</param>
        /// <param name="maxdelta">实际移动位移与计算出的移动位移的差最大值</param>
        /// <param name="editmode">编辑模式</param>
        public void MoveXView(double delta, double mindelta, double maxdelta, EditModes editmode = EditModes.None)
        {
            // delta shifts the whole view, while mindelta moves only the start and maxdelta only
            // the end. The scroll handlers each pass one of these together with the matching edit
            // mode.
            this.SetXView(xstart + delta + mindelta, xend + delta + maxdelta, editmode);
        }

        /// <summary>
        /// 移动Y可见范围
        /// </summary>
        /// <param name="delta">移动位移</param>
        /// <param name="mindelta">实际移动位移与计算出的移动位移的差最小值</param>
        /// <param name="maxdelta">实际移动位移与计算出的移动位移的差最大值</param>
        /// <param name="editmode">编辑模式</param>
        public void MoveYView(double delta, double mindelta, double maxdelta, EditModes editmode = EditModes.None)
        {
            // Y counterpart of MoveXView, clamped through SetYView with the given edit mode.
            this.SetYView(ystart + delta + mindelta, yend + delta + maxdelta, editmode);
        }

        /// <summary>
        /// 更新横坐标尺底端的滚动区
        /// </summary>
        private void UpdateHScroll()
        {
            // Maps the view onto strip pixels in proportion to the range. Example: a 400 px strip,
            // range 0..120000 and view 30000..60000 give a rectangle from 100 to 200 px.
            double canvasw = CV_HScroll.ActualWidth;
            double xlength = xmax - xmin;
            double rectstart = 0;
            double rectend = canvasw;
            // A range of zero or negative length would divide by zero. The rectangle then spans
            // the whole strip instead.
            if(xlength > 0)
            {
                rectstart = canvasw * (xstart - xmin) / xlength;
                rectend = canvasw * (xend - xmin) / xlength;
            }
            // The scroll rectangle and the left handle share the start pixel, the right handle
            // sits at the end pixel, and the width is their difference.
            Canvas.SetLeft(RN_HScroll, rectstart);
            Canvas.SetLeft(LN_HLeft, rectstart);
            Canvas.SetLeft(LN_HRight, rectend);
            RN_HScroll.Width = rectend - rectstart;
        }
        #endregion

        #region X位置判定
        /// <summary>
        /// 判断X值是否在范围内
        /// </summary>
        /// <param name="x">X值</param>
        public bool InXRange(double x)
        {
            // Both ends are inclusive, so a value equal to xmin or xmax counts as in range.
            return (x >= xmin && x <= xmax);
        }

        /// <summary>
        /// 判断X值是否在可见范围内
        /// </summary>
        /// <param name="x">X值</param>
        public bool InXView(double x)
        {
            // Inclusive test against the visible view rather than the actual range.
            return (x >= xstart && x <= xend);
        }
        #endregion

        #region X扫描
        /// <summary>
        /// 移动扫描处
        /// </summary>
        /// <param name="_xscan_new">新扫描处位置</param>
        public void XScanTo(double _xscan_new)
        {
            // If the new scan position leaves the range, the range and the view both shift by the
            // scan step, keeping their lengths. Example: range 0..1000 with scan moving from 900
            // to 1100 gives a step of 200 and a range of 200..1200. Otherwise, the view follows
            // only when the scan was visible before and is no longer.
            double xscan_old = xscan;
            this.xscan = _xscan_new;
            if (!InXRange(_xscan_new))
            {
                // These fields are written directly, not through SetXRange or SetXView, so no
                // length or view clamping happens. That is why the refresh calls below are made by
                // hand.
                this.xmax += _xscan_new - xscan_old;
                this.xmin += _xscan_new - xscan_old;
                this.xstart += _xscan_new - xscan_old;
                this.xend += _xscan_new - xscan_old;
            }
            else if(InXView(xscan_old) && !InXView(_xscan_new))
            {
                this.xstart += _xscan_new - xscan_old;
                this.xend += _xscan_new - xscan_old;
            }
            // Only the horizontal ruler, the scroll strip and the drawing preview are refreshed. Y
            // state is not touched by scanning.
            this.hruler.Update();
            this.UpdateHScroll();
            this.drawing.PreviewUpdate();
        }
        #endregion

        #region 滚动条响应函数
        /// <summary>
        /// 横坐标中间滚动区鼠标按下
        /// </summary>
        private void RN_HScroll_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps move events arriving when the pointer leaves the
            // rectangle. The start point is recorded in strip coordinates so it matches the later
            // move positions.
            RN_HScroll.CaptureMouse();
            dragstartpoint = e.GetPosition(CV_HScroll);
        }

        /// <summary>
        /// 横坐标中间滚动区鼠标抬起
        /// </summary>
        private void RN_HScroll_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releases the capture taken on mouse down, ending the drag.
            RN_HScroll.ReleaseMouseCapture();
        }

        /// <summary>
        /// 横坐标中间滚动区鼠标拖动
        /// </summary>
        private void RN_HScroll_MouseMove(object sender, MouseEventArgs e)
        {
            //check left button
            if (e.LeftButton != MouseButtonState.Pressed) return;
            //position for now
            dragendpoint = e.GetPosition(CV_HScroll);
            // The pointer is clamped to the strip width, so dragging past an edge moves the view
            // no further than that edge allows.
            if (dragendpoint.X < 0) dragendpoint.X = 0;
            if (dragendpoint.X > CV_HScroll.ActualWidth) dragendpoint.X = CV_HScroll.ActualWidth;
            double deltax = dragendpoint.X - dragstartpoint.X;
            if (deltax != 0.0)
            {
                // Sub-pixel moves are ignored and dragstartpoint is left unchanged, so small
                // movements build up until they reach a full pixel. At either edge the remaining
                // fraction is applied anyway.
                if (Math.Abs(deltax) < 1.0 && dragendpoint.X != 0.0 && dragendpoint.X != CV_HScroll.ActualWidth) return;
                // Pixels become values through the range length divided by the strip width.
                // Example: a 400 px strip over a range of 120000 makes 1 px equal to 300 units.
                // Moving left uses DragLeft, which clamps the start; moving right uses DragRight,
                // which clamps the end.
                MoveXView(deltax * (xmax - xmin) / CV_HScroll.ActualWidth, 0.0, 0.0, deltax < 0.0 ? EditModes.DragLeft : EditModes.DragRight);
                // The start point advances after each applied step, so each move event applies
                // only the movement since the last one.
                dragstartpoint = dragendpoint;
            }
        }

        /// <summary>
        /// 横坐标左滚动条按下
        /// </summary>
        private void LN_HLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same capture and start point as the middle rectangle, but for the left handle.
            LN_HLeft.CaptureMouse();
            dragstartpoint = e.GetPosition(CV_HScroll);
        }

        /// <summary>
        /// 横坐标左滚动条抬起
        /// </summary>
        private void LN_HLeft_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the left-handle drag by releasing the capture.
            LN_HLeft.ReleaseMouseCapture();
        }

        /// <summary>
        /// 横坐标左滚动条拖动
        /// </summary>
        private void LN_HLeft_MouseMove(object sender, MouseEventArgs e)
        {
            //check left button
            if (e.LeftButton != MouseButtonState.Pressed) return;
            //position for now
            dragendpoint = e.GetPosition(CV_HScroll);
            if (dragendpoint.X < 0) dragendpoint.X = 0;
            if (dragendpoint.X > CV_HScroll.ActualWidth) dragendpoint.X = CV_HScroll.ActualWidth;
            double deltax = dragendpoint.X - dragstartpoint.X;
            if (deltax != 0.0)
            {
                if (Math.Abs(deltax) < 1.0 && dragendpoint.X != 0.0 && dragendpoint.X != CV_HScroll.ActualWidth) return;
                // The left handle moves only the start, through mindelta in ResizeStart mode, so
                // the view width changes while the end stays put.
                MoveXView(0.0, deltax * (xmax - xmin) / CV_HScroll.ActualWidth, 0.0, EditModes.ResizeStart);
                dragstartpoint = dragendpoint;
            }
        }

        /// <summary>
        /// 横坐标右滚动条按下
        /// </summary>
        private void LN_HRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same capture and start point, for the right handle.
            LN_HRight.CaptureMouse();
            dragstartpoint = e.GetPosition(CV_HScroll);
        }

        /// <summary>
        /// 横坐标右滚动条抬起
        /// </summary>
        private void LN_HRight_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the right-handle drag by releasing the capture.
            LN_HRight.ReleaseMouseCapture();
        }

        /// <summary>
        /// 横坐标右滚动条拖动
        /// </summary>
        private void LN_HRight_MouseMove(object sender, MouseEventArgs e)
        {
            //check left button
            if (e.LeftButton != MouseButtonState.Pressed) return;
            //position for now
            dragendpoint = e.GetPosition(CV_HScroll);
            if (dragendpoint.X < 0) dragendpoint.X = 0;
            if (dragendpoint.X > CV_HScroll.ActualWidth) dragendpoint.X = CV_HScroll.ActualWidth;
            double deltax = dragendpoint.X - dragstartpoint.X;
            if (deltax != 0.0)
            {
                if (Math.Abs(deltax) < 1.0 && dragendpoint.X != 0.0 && dragendpoint.X != CV_HScroll.ActualWidth) return;
                // The right handle moves only the end, through maxdelta in ResizeEnd mode, so the
                // start stays put.
                MoveXView(0.0, 0.0, deltax * (xmax - xmin) / CV_HScroll.ActualWidth, EditModes.ResizeEnd);
                dragstartpoint = dragendpoint;
            }
        }

        /// <summary>
        /// 横坐标滚动绝对范围改变
        /// </summary>
        private void CV_HScroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The rectangle and handle positions are computed from the strip's ActualWidth, so
            // they must be recomputed whenever that width changes.
            UpdateHScroll();
        }
        #endregion

        #region 枚举
        /// <summary>
        /// 模样编辑类型
        /// </summary>
        public enum EditModes
        {
            /// <summary>
            /// 改变尺寸比例
            /// </summary>
            None,

            /// <summary>
            /// 改变起始比例
            /// </summary>
            ResizeStart,

            /// <summary>
            /// 改变终止比例
            /// </summary>
            ResizeEnd,

            /// <summary>
            /// 拖动左侧
            /// </summary>
            DragLeft,

            /// <summary>
            /// 拖动右侧
            /// </summary>
            DragRight
        }
        #endregion
    }
}
