/*
 * Draws one tree row as a retained drawing: an expand triangle, an icon, the item text and an
 * optional sub-text, over a selection or drag-over background. Update reads all state from the
 * QuickTreeViewInfo reached through container and item. It queues the text first so its width is
 * known, widens the owning item, and then paints background, text, icon and triangle in that
 * order. Every call replaces the previous drawing. After Dispose the chain back to the info is
 * broken, so Update only clears the visual.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace SolmeLin.Shell.Windows
{
    public class QuickTreeViewInner : DrawingVisual, IDisposable
    {
        /// <summary>
        /// One queued text draw, holding formatted text and its top-left point. It lets Update
        /// measure widths before anything is rendered and emit text after the background.
        /// </summary>
        private class DrawingTextAction
        {
            private FormattedText text;
            private double x;
            private double y;

            public FormattedText Text
            {
                get { return text; }
            }
            public double X
            {
                get { return x; }
            }
            public double Y
            {
                get { return y; }
            }

            public DrawingTextAction(FormattedText _text, double _x, double _y)
            {
                text = _text;
                x = _x;
                y = _y;
            }
        }

        #region 外形数值常量

        /// <summary>
        /// 缩进等级宽度
        /// </summary>
        public static readonly double LevelWidth = 20;

        /// <summary>
        /// 展开图标宽度
        /// </summary>
        public static readonly double ExpandAllWidth = 22;

        /// <summary>
        /// 目录图标所有宽度
        /// </summary>
        public static readonly double IconAllWidth = 24;

        /// <summary>
        /// Icon size in the row. The icon is drawn at LevelWidth*Level + ExpandAllWidth, inside the
        /// 24-wide icon slot.
        /// </summary>
        public static readonly double IconWidth = 16;

        public static readonly double IconHeight = 16;

        /// <summary>
        /// Smallest left edge for the sub-text column. Update moves it right in SubTextTab steps
        /// until it clears the main text.
        /// </summary>
        public static readonly double SubTextLeft = 150;

        /// <summary>
        /// Step for moving the sub-text column. A quarter of it, 5, is the least gap kept between
        /// the main text and the sub-text.
        /// </summary>
        public static readonly double SubTextTab = 20;

        #endregion

        #region 目录图标素材 

        /// <summary>
        /// Indexed by Info.IconID, so entries must keep their positions. Update draws no icon for
        /// an ID outside 0..Length-1. The images load once, with the type, from application
        /// resources.
        /// </summary>
        public static ImageSource[] Icons = new ImageSource[]
        {
            /*0*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Project.png")),
            /*1*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Routine.png")),
            /*2*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/folderOpen.png")),
            /*3*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/folderClose.png")),
            /*4*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Network.png")),
            /*5*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Function.png")),
            /*6*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Func.png")),
            /*7*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/ModBus.png")),
            /*8*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/ElementTable.png")),
            /*9*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/ElementInitialize.png")),
            /*10*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Instruction.png")),
            /*11*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Instruction_Input1.png")),
            /*12*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Instruction_Input2.png")),
            /*13*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Instruction_Output1.png")),
            /*14*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Instruction_Output2.png")),
            /*15*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/SFC.png")),
            /*16*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Program.png")),
            /*17*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Logic.png")),
            /*18*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Convert.png")),
            /*19*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Integer.png")),
            /*20*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Float.png")),
            /*21*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Timer.png")),
            /*22*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Shift.png")),
            /*23*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/ProgramControl.png")),
            /*24*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Communication.png")),
            /*25*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/RealTime.png")),
            /*26*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/PID.png")),
            /*27*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/Pulse.png")),
            /*28*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/SysReg.png")),
            /*29*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/SysM.png")),
            /*30*/ new BitmapImage(new Uri("pack://application:,,,/Resources/Image/TreeView/SysD.png"))
        };

        #endregion

        #region 文字素材常量

        /// <summary>
        /// 文字内容大小
        /// </summary>
        public static double Text_FontSize = 12;

        /// <summary>
        /// 未选中时的文字字体族
        /// </summary>
        public static FontFamily Text_Unselected_FontFamily = new FontFamily("微软雅黑");

        /// <summary>
        /// 未选中时的文字字体粗细
        /// </summary>
        public static FontWeight Text_Unselected_FontWeight = FontWeights.Normal;

        /// <summary>
        /// 未选中时的文字字体颜色
        /// </summary>
        public static Brush Text_Unselected_Brush = Brushes.Black;

        /// <summary>
        /// 选中时的文字字体族
        /// </summary>
        public static FontFamily Text_Selected_FontFamily = new FontFamily("微软雅黑");

        /// <summary>
        /// 选中时的文字字体粗细
        /// </summary>
        public static FontWeight Text_Selected_FontWeight = FontWeights.Normal;

        /// <summary>
        /// 选中时的文字字体颜色
        /// </summary>
        public static Brush Text_Selected_Brush = Brushes.White;

        #endregion

        #region 背景样式常量

        /// <summary>
        /// 未选中的背景色
        /// </summary>
        public static Brush Unselected_Background = null;

        /// <summary>
        /// 失去焦点选中的背景色
        /// </summary>
        public static Brush Selected_Unfocused_Background = new SolidColorBrush(new Color()
        {
            A = 0xFF,
            R = 0xA0,
            G = 0xA0,
            B = 0xA0
        });

        /// <summary>
        /// 选中的背景色
        /// </summary>
        public static Brush Selected_Background = new SolidColorBrush(new Color()
        {
            A = 0xFF,
            R = 0x2B,
            G = 0x6B,
            B = 0xDA
        });

        /// <summary>
        /// 拖动时被选中的背景色
        /// </summary>
        public static Brush Drop_Background = Brushes.BlueViolet;

        /// <summary>
        /// 拖动时被选中的下划线色
        /// </summary>
        public static Pen Drop_Underline = new Pen(Brushes.BlueViolet, 1);

        #endregion

        #region 展开图标素材常量

        /// <summary>
        /// Shared by the unselected hover pen and the unselected expanded hover fill. Brush fields
        /// below that are null give the triangle no fill, so only its outline is stroked.
        /// </summary>
        private static Brush ExpandBrush_MouseIn = new SolidColorBrush(new Color()
        {
            A = 0xCF,
            R = 0x40,
            G = 0x40,
            B = 0xE0
        });

        /// <summary>
        /// 普通状态下，无响应鼠标时的展开笔刷
        /// </summary>
        private static Pen ExpandPen_Unselected_MouseOut = new Pen(Brushes.Black, 1);

        /// <summary>
        /// 普通状态下，响应鼠标时的展开笔刷
        /// </summary>
        private static Pen ExpandPen_Unselected_MouseIn = new Pen(ExpandBrush_MouseIn, 1.5);

        /// <summary>
        /// 被选中状态下，无响应鼠标时的展开笔刷
        /// </summary>
        private static Pen ExpandPen_Selected_MouseOut = new Pen(Brushes.White, 1);

        /// <summary>
        /// 被选中状态下，响应鼠标时的展开笔刷
        /// </summary>
        private static Pen ExpandPen_Selected_MouseIn = new Pen(Brushes.White, 1);

        /// <summary>
        /// 普通状态下的已展开的展开图标前景色
        /// </summary>
        private static Brush ExpandBrush_Expanded_Unselected_MouseOut = Brushes.Black;

        /// <summary>
        /// 普通状态下，响应鼠标时的已展开的展开图标前景色
        /// </summary>
        private static Brush ExpandBrush_Expanded_Unselected_MouseIn = ExpandBrush_MouseIn;

        /// <summary>
        /// 被选中状态下，无响应鼠标时的已展开的展开图标前景色
        /// </summary>
        private static Brush ExpandBrush_Expanded_Selected_MouseOut = Brushes.White;

        /// <summary>
        /// 被选中状态下，响应鼠标时的已展开的展开图标前景色
        /// </summary>
        private static Brush ExpandBrush_Expanded_Selected_MouseIn = null;

        /// <summary>
        /// 普通状态下，无响应鼠标时的未展开的展开图标前景色
        /// </summary>
        private static Brush ExpandBrush_Unexpanded_Unselected_MouseOut = null;

        /// <summary>
        /// 普通状态下，响应鼠标时的未展开的展开图标前景色
        /// </summary>
        private static Brush ExpandBrush_Unexpanded_Unselected_MouseIn = null;

        /// <summary>
        /// 被选中状态下，无响应鼠标时的未展开的展开图标前景色
        /// </summary>
        private static Brush ExpandBrush_Unexpanded_Selected_MouseOut = null;

        /// <summary>
        /// 被选中状态下，响应鼠标时的未展开的展开图标前景色
        /// </summary>
        private static Brush ExpandBrush_Unexpanded_Selected_MouseIn = Brushes.White;

        #endregion
        
        #region 构造函数

        /// <summary>
        /// Item, Info and RootView all resolve through this reference, so clearing it in Dispose
        /// makes all three null.
        /// </summary>
        private QuickTreeViewContainer parent;

        public QuickTreeViewInner(QuickTreeViewContainer _parent)
        {
            parent = _parent;
            // Each instance has its own text queue, reused across Update calls.
            actions = new List<DrawingTextAction>();
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Once parent is null, Info is null, and Update stops at its guard before it would touch
        /// the cleared actions list.
        /// </summary>
        public void Dispose()
        {
            parent = null;
            actions = null;
        }

        #endregion 

        #region 公有成员

        public QuickTreeViewContainer Container
        {
            get { return parent; }
        }

        /// <summary>
        /// Each step null-propagates, so a detached or disposed visual yields null instead of
        /// throwing.
        /// </summary>
        public QuickTreeViewItem Item
        {
            get { return parent?.ViewParent; }
        }

        public QuickTreeViewInfo Info
        {
            get { return Item?.Info; }
        }

        public QuickTreeView RootView
        {
            get { return Info?.RootView; }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// Rebuilds the whole row drawing from the current info. The owning item's Width is set as
        /// a side effect so the row is wide enough for its text.
        /// </summary>
        public void Update()
        {
            // RenderOpen discards what was drawn before. When the guard below fails, closing the
            // context leaves the visual empty.
            using (DrawingContext ctx = this.RenderOpen())
            {
                // A missing or disposed info draws nothing, which blanks the row.
                if (this.Info != null && !this.Info.IsDisposed)
                {
                    // Worked example at Level 2: x = 40 and the minimum width w = 72. After the
                    // two additions below, x = 86, the left edge of the text, which sits past the
                    // 22-wide expand slot and the 24-wide icon slot.
                    double x = QuickTreeViewInner.LevelWidth * Info.Level;
                    double w = x + 32;
                    Pen pen = null;
                    Brush brush = null;
                    StreamGeometry geometry = null;
                    x += QuickTreeViewInner.ExpandAllWidth;
                    x += QuickTreeViewInner.IconAllWidth;
                    // Text is only queued here. EndDrawingText renders it after the background
                    // rectangles so it is not painted over.
                    BeginDrawingText();
                    if(!Info.IsSelected)
                        DrawingText(Info.Text, x, 1.5, 600, QuickTreeViewInner.Text_FontSize, QuickTreeViewInner.Text_Unselected_FontFamily, QuickTreeViewInner.Text_Unselected_FontWeight, QuickTreeViewInner.Text_Unselected_Brush);
                    else
                        DrawingText(Info.Text, x, 1.5, 600, QuickTreeViewInner.Text_FontSize, QuickTreeViewInner.Text_Selected_FontFamily, QuickTreeViewInner.Text_Selected_FontWeight, QuickTreeViewInner.Text_Selected_Brush);
                    // The queue holds exactly one entry at this point, so Max never sees an empty
                    // sequence. With text 50 wide at x = 86, w becomes max(72, 136) = 136.
                    w = Math.Max(w, actions.Select(a => a.X + a.Text.Width).Max());
                    if (Info.SubText?.Length > 0)
                    {
                        // The sub-text column starts at 150 and moves right by 20 until it is more
                        // than 5 past w. For w = 136, 150 > 141 and it stays at 150. For w = 160,
                        // 150 ≤ 165 moves it to 170, which is > 165, so it stops at 170.
                        double sub_x = QuickTreeViewInner.SubTextLeft;
                        while (sub_x <= w + QuickTreeViewInner.SubTextTab / 4)
                            sub_x += QuickTreeViewInner.SubTextTab;
                        if (!Info.IsSelected)
                            DrawingText(Info.SubText, sub_x, 1.5, 600, QuickTreeViewInner.Text_FontSize, QuickTreeViewInner.Text_Unselected_FontFamily, QuickTreeViewInner.Text_Unselected_FontWeight, QuickTreeViewInner.Text_Unselected_Brush);
                        else
                            DrawingText(Info.SubText, sub_x, 1.5, 600, QuickTreeViewInner.Text_FontSize, QuickTreeViewInner.Text_Selected_FontFamily, QuickTreeViewInner.Text_Selected_FontWeight, QuickTreeViewInner.Text_Selected_Brush);
                    }
                    // Keeps 8 pixels of padding past the furthest text end, including the sub-text
                    // when present.
                    w = Math.Max(w, actions.Select(a => a.X + a.Text.Width + 8).Max());
                    w = Math.Max(w, actions.Select(a => a.X + a.Text.Width).Max());                    
                    // The row is never narrower than the tree view, so the highlight spans the
                    // visible width.
                    if (this.RootView != null)
                        w = Math.Max(w, RootView.ActualWidth);
                    // The item is sized 2 pixels narrower than the drawn width w.
                    Item.Width = w - 2;
                    // 背景
                    if (Info.IsSelected)
                    {
                        // The highlight depends on whether the root view reports user focus. The
                        // rectangle is drawn one pixel taller than the item.
                        if (Info?.RootView?.IsUserFocused == true)
                            ctx.DrawRectangle(
                                QuickTreeViewInner.Selected_Background,
                                null,
                                new Rect(0, 0, w, Item.ActualHeight + 1));
                        else
                            ctx.DrawRectangle(
                                QuickTreeViewInner.Selected_Unfocused_Background,
                                null,
                                new Rect(0, 0, w, Item.ActualHeight + 1));
                    }
                    // Drop feedback depends on type. Routine, RoutineFolder and FuncBlockFolder
                    // rows get a full fill. Network rows get a 1-pixel line along the bottom edge.
                    // Any other type gets no drop mark.
                    if (Info.IsDragOver)
                    {
                        switch (Info.Type)
                        {
                            case QuickTreeViewInfo.Types.Routine:
                            case QuickTreeViewInfo.Types.RoutineFolder:
                            case QuickTreeViewInfo.Types.FuncBlockFolder:
                                ctx.DrawRectangle(
                                    QuickTreeViewInner.Drop_Background,
                                    null,
                                    new Rect(0, 0, w, Item.ActualHeight));
                                break;
                            case QuickTreeViewInfo.Types.Network:
                                ctx.DrawLine(
                                    QuickTreeViewInner.Drop_Underline,
                                    new Point(0, Item.ActualHeight - 1),
                                    new Point(w, Item.ActualHeight - 1));
                                break;
                        }
                    }
                    // Renders the queued text over whatever background was drawn, then empties the
                    // queue.
                    EndDrawingText(ctx);
                    // 目录图标
                    x -= QuickTreeViewInner.IconAllWidth;
                    // x is back at LevelWidth*Level + ExpandAllWidth, the icon's left edge. An ID
                    // such as -1 skips the icon but keeps its space.
                    if (Info.IconID >= 0 && Info.IconID < QuickTreeViewInner.Icons.Length)
                    {
                        ctx.DrawImage(
                            QuickTreeViewInner.Icons[Info.IconID],
                            new Rect(x, 1.5,
                                QuickTreeViewInner.IconWidth,
                                QuickTreeViewInner.IconHeight));
                    }
                    // 展开甜甜圈
                    x -= QuickTreeViewInner.ExpandAllWidth;
                    // x is now LevelWidth*Level, the left edge of the expand slot. For a row with
                    // no children the geometry stays empty and the final DrawGeometry shows
                    // nothing.
                    geometry = new StreamGeometry();
                    using (StreamGeometryContext exct = geometry.Open())
                    {
                        // Children is counted by enumeration on every redraw.
                        if (Info.Children.Count() > 0)
                        {
                            if (Info.IsExpanded)
                            {
                                // Expanded shape: a right-angled triangle with corners (x+12,12),
                                // (x+6,12) and (x+12,6), sitting in the lower right of the slot.
                                exct.BeginFigure(new Point(x + 12, 12), true, true);
                                exct.LineTo(new Point(x + 6, 12), true, false);
                                exct.LineTo(new Point(x + 12, 6), true, false);
                                exct.LineTo(new Point(x + 12, 12), true, true);
                            }
                            else
                            {
                                // Collapsed shape: a right-pointing triangle with its tip at
                                // (x+12,9) and its back edge at x+8, running from y 5 to 13.
                                exct.BeginFigure(new Point(x + 12, 9), true, true);
                                exct.LineTo(new Point(x + 12 - 4, 5), true, false);
                                exct.LineTo(new Point(x + 12 - 4, 13), true, false);
                                exct.LineTo(new Point(x + 12, 9), true, true);
                            }
                        }
                        exct.Close();
                    }
                    // 展开甜甜圈的笔刷
                    if (Info.IsSelected)
                    {
                        // The pen and fill are chosen by selected state, then by hover over the
                        // expand slot, then by expanded state. For example, a collapsed,
                        // unselected, un-hovered row gets a black 1-pixel outline and a null fill.
                        if (Info.IsMouseInExpand)
                        {
                            pen = QuickTreeViewInner.ExpandPen_Selected_MouseIn;
                            brush = Info.IsExpanded ?
                                ExpandBrush_Expanded_Selected_MouseIn :
                                ExpandBrush_Unexpanded_Selected_MouseIn;
                        }
                        else
                        {
                            pen = QuickTreeViewInner.ExpandPen_Selected_MouseOut;
                            brush = Info.IsExpanded ?
                                ExpandBrush_Expanded_Selected_MouseOut :
                                ExpandBrush_Unexpanded_Selected_MouseOut;
                        }
                    }
                    else if (Info.IsMouseInExpand)
                    {
                        pen = QuickTreeViewInner.ExpandPen_Unselected_MouseIn;
                        brush = Info.IsExpanded ?
                            ExpandBrush_Expanded_Unselected_MouseIn :
                            ExpandBrush_Unexpanded_Unselected_MouseIn;
                    }
                    else
                    {
                        pen = QuickTreeViewInner.ExpandPen_Unselected_MouseOut;
                        brush = Info.IsExpanded ?
                            ExpandBrush_Expanded_Unselected_MouseOut :
                            ExpandBrush_Unexpanded_Unselected_MouseOut;
                    }
                    // With a null brush only the outline is stroked. With an empty geometry
                    // nothing appears.
                    ctx.DrawGeometry(brush, pen, geometry);
                }
            }
        }

        #endregion

        #region 工具函数

        /// <summary>
        /// Pending text draws for the current Update. They are filled between BeginDrawingText and
        /// EndDrawingText, and set to null by Dispose.
        /// </summary>
        private List<DrawingTextAction> actions;
        private void BeginDrawingText()
        {
            // Drops any leftover entries so the width measured in Update covers this call's text
            // only.
            actions.Clear();
        }
        private void EndDrawingText(DrawingContext ctx)
        {
            // Draws the entries in queue order, each at its own recorded point.
            foreach (DrawingTextAction action in actions)
                ctx.DrawText(action.Text, new Point(action.X, action.Y));
            actions.Clear();
        }
        /// <summary>
        /// Convenience overload. It uses normal style and stretch, left-to-right flow and left
        /// alignment.
        /// </summary>
        private void DrawingText(
            string text,
            double x,
            double y,
            double width,
            double fontsize,
            FontFamily fontfamily,
            FontWeight fontweight,
            Brush foreground)
        {
            DrawingText(text, x, y, width, fontsize, new Typeface(fontfamily, FontStyles.Normal, fontweight, FontStretches.Normal), foreground, FlowDirection.LeftToRight, TextAlignment.Left);
        }
        private void DrawingText(
            string text,
            double x,
            double y,
            double width,
            double fontsize,
            Typeface face,
            Brush foreground,
            FlowDirection flowdirection,
            TextAlignment alignment)
        {
            // Culture comes from CurrentUICulture, which affects how the text is shaped and
            // measured.
            FormattedText formatext = new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentUICulture,
                flowdirection,
                face,
                fontsize,
                foreground);
            // Callers pass 600, so longer text wraps onto further lines instead of being cut off.
            // With trimming off, no ellipsis is added. Text.Width, used by Update, is then the
            // width of the widest line.
            formatext.MaxTextWidth = width;
            formatext.TextAlignment = alignment;
            formatext.Trimming = TextTrimming.None;
            actions.Add(new DrawingTextAction(formatext, x, y));
        }

        #endregion
    }
}
