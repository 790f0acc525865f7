/*
 * Runs project printing over a PrintDocument whose BeginPrint, PrintPage and EndPrint events are
 * wired up in the constructor, and lets the page setup, print and preview dialogs edit the same
 * settings objects. Drawing helpers work from a cursor (currentX, currentY) inside printarea. They
 * always measure with measureGraphics but draw on graphics only when ismeasuring is false, so one
 * routine can size content and later draw it. A table row that does not fit stores its leftover
 * cell text in status.TableTask and sets HasMorePages, so printing continues on the next page. The
 * GetNext* methods move status through diagrams, function blocks, Modbus tables, value lists,
 * pulse units and PLC settings, reading the lists built by GatherValueList and GatherPlsUnits, so
 * those must run first.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using Norrotor.Protocol;
using SolmeLin.Utility;
using SolmeLin.Core.Models;
using SolmeLin.Properties;
using SolmeLin.Device;

namespace SolmeLin.Core.Print
{
    public partial class SamPrinter : IDisposable
    {
        /// <summary>
        /// Source of diagrams, function blocks, Modbus tables, the device and the value manager;
        /// Dispose sets it to null and uses that as its already-disposed flag.
        /// </summary>
        private ProjectModel parent; // 所属工程
        /// <summary>
        /// Shared by all three dialogs, so settings changed in one are seen by the others and by
        /// printing.
        /// </summary>
        private PrintDocument prdoc; // 打印信息
        /*****************************************************/
        private PrinterSettings prset; // 打印机设置
        private PageSettings pgset; // 纸张设置
        /// <summary>
        /// Maps each Enum_PrintFont to a Font and Brush through GetValue; every text helper here
        /// gets its font this way.
        /// </summary>
        private PrintFontSettings ftset; // 全局字体设置
        private PrintChartSettings chset; // 图表打印设置
        private PrintLayoutSettings lyset; // 文件页面布局设置
        private PrintCoverSettings coverSettings; // 封面打印设置
        private PrintMenuSettings meset; // 目录打印设置
        private PrintSelectSettings slset; // 内容选择设置
        private PrintLadderSettings ldset; // 梯形图打印设置
        /// <summary>
        /// Print cursor over the content: current Diagram, FuncBlock, Modbus, Phase, ItemIndex,
        /// SubIndex and any unfinished TableTask.
        /// </summary>
        private SamPrintStatus status;
        private List<MenuLabel> labels; // 目录标签序列
        private int labelindex; // 目录标签对应的页号
        /// <summary>
        /// While true, DrawLine, DrawArch, DrawRect, DrawChart and the DrawText overloads only
        /// measure and leave the page untouched.
        /// </summary>
        private bool ismeasuring; // 是否正在度量
        private bool isdialog; // 是否正在打开对话框
        private int pagecount; // 打印文件总页数
        private int pageindex; // 打印当前第几页
        private int continueLineCount;
        private Queue<SamPrintContinueLine> continueLines; // 延续区段队列
        private List<float> tableColumnWidths;
        private List<string> tableColumnTexts;
        /// <summary>
        /// Filled by GatherValueList with the bases that have at least one annotated entry;
        /// GetNextValueList and GetNextValueListItem index it by status.ItemIndex.
        /// </summary>
        private List<ValueModel.Bases> valueBases;
        private List<IElementInitializeModel> valueInitializers;
        private IElementInitializeWindow eleinit; // 软元件初始化窗口
        /// <summary>
        /// Filled by GatherPlsUnits; GetNextPlsTable compares status.ItemIndex with its count, so
        /// it must be gathered first.
        /// </summary>
        private List<LadderUnitModel> plsUnits;
        /// <summary>
        /// DrawTable sets HasMorePages on it, so it must hold the current page's arguments before a
        /// table is drawn.
        /// </summary>
        private PrintPageEventArgs printEventArgs;
        /// <summary>
        /// May be null; every drawing call checks it first, except the transform calls in
        /// DrawChart.
        /// </summary>
        private Graphics graphics; // 在此图形上绘制
        /// <summary>
        /// Used by MeasureFit and MeaText without a null check, so it must be set before any text
        /// is measured.
        /// </summary>
        private Graphics measureGraphics; // 用于估计大小的图形
        private RectangleF pagearea; // 纸张可用区域
        /// <summary>
        /// GetRemainCilp bounds the space left on the page by this area's right and bottom edges.
        /// </summary>
        private RectangleF printarea; // 打印区域
        /// <summary>
        /// DrawTable clears this when a row spills onto the next page.
        /// </summary>
        private bool isloop;
        private bool isfirst;
        private float currentX; // 水平偏移
        /// <summary>
        /// Cursor for the next item; DrawTable moves it down by the height of each row it draws.
        /// </summary>
        private float currentY; // 垂直偏移
        /// <summary>
        /// Results of the GetNext* methods; each is null when no further item exists.
        /// </summary>
        private LadderDiagramModel nextdiagram;
        private FuncBlockModel nextfuncblock;
        private ModbusModel nextmodbus;
        private MenuLabel lbprogram; // 程序
        private MenuLabel lbfuncblock; // 功能块
        private MenuLabel lbmodbus; // Modbus表
        private MenuLabel lbvaluelist; // 软元件目录
        private MenuLabel lbvalueinit; // 软元件初始化目录
        private MenuLabel lbplstable; // 脉冲目录
        private MenuLabel lbplcsetting; // PLC设置目录
        /*****************************************************/
        private bool ishighlight; // 是否正在高亮显示
        /// <summary>
        /// When ishighlight is set, text drawn in this font is outlined with Pen_HighLight so it
        /// can be told apart.
        /// </summary>
        private Enum_PrintFont highlightfont; // 高亮显示的字体类型
        private int fbdtime;
        /*****************************************************/

        public SamPrinter(ProjectModel _parent)
        {
            // Builds the default settings, sets 40-unit margins on the page settings, fills the
            // cover title from the project name and today's date, then links everything to prdoc.
            this.parent = _parent;
            this.prdoc = new PrintDocument();
            this.prset = new PrinterSettings();
            this.pgset = this.prset.DefaultPageSettings;
            this.ftset = new PrintFontSettings(this);
            this.chset = new PrintChartSettings();
            this.lyset = new PrintLayoutSettings();
            this.coverSettings = new PrintCoverSettings();
            this.meset = new PrintMenuSettings();
            this.slset = new PrintSelectSettings();
            this.ldset = new PrintLadderSettings(this);
            this.status = new SamPrintStatus();
            this.labels = new List<MenuLabel>();
            this.ismeasuring = false;
            this.isdialog = false;
            /*****************************************************/
            this.pgset.Margins = new Margins(40, 40, 40, 40);
            this.coverSettings.Title = this.parent.ProjName;
            // Local date as zero-padded year/month/day, e.g. year 7, month 3, day 5 gives
            // 0007/03/05.
            this.coverSettings.Date = string.Format("{0:d4}/{1:d2}/{2:d2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            this.prdoc.PrinterSettings = this.prset;
            this.prdoc.DefaultPageSettings = this.pgset;
            // These handlers produce the pages; the dialogs below only show or edit prdoc and
            // never print directly.
            this.prdoc.BeginPrint += this.OnBeginPrint;
            this.prdoc.PrintPage += this.OnPrintPage;
            this.prdoc.EndPrint += this.OnEndPrint;
            /*****************************************************/
        }

        public void Dispose()
        {
            // A second call finds parent already null and returns, so Dispose can be called more
            // than once.
            if (this.parent == null) return;
            /*****************************************************/
            this.prdoc.BeginPrint -= this.OnBeginPrint;
            this.prdoc.PrintPage -= this.OnPrintPage;
            this.prdoc.EndPrint -= this.OnEndPrint;
            /*****************************************************/
            this.parent = null;
            this.prdoc = null;
            this.pgset = null;
            this.prset = null;
            this.ftset = null;
            this.chset = null;
            this.lyset = null;
            this.coverSettings = null;
            this.meset = null;
            this.slset = null;
            this.ldset = null;
            this.labels = null;
        }

        public ProjectModel Parent { get { return this.parent; } }
        public PrintDocument PrDoc { get { return this.prdoc; } }
        public PrinterSettings PrSet { get { return this.prset; } }
        public PageSettings PgSet { get { return this.pgset; } }
        public PrintFontSettings FtSet { get { return this.ftset; } }
        public PrintChartSettings ChSet { get { return this.chset; } }
        public PrintLayoutSettings LySet { get { return this.lyset; } }
        public PrintCoverSettings CvSet { get { return this.coverSettings; } }
        public PrintMenuSettings MeSet { get { return this.meset; } }
        public PrintSelectSettings SlSet { get { return this.slset; } }
        public PrintLadderSettings LdSet { get { return this.ldset; } }
        public SamPrintStatus Status { get { return this.status; } }
        /// <summary>
        /// Returns the live list, not a copy, so callers see and can change the labels this printer
        /// uses.
        /// </summary>
        public IList<MenuLabel> Labels { get { return this.labels; } }
        public int LabelIndex { get { return this.labelindex; } }
        public bool IsMeasuring { get { return this.ismeasuring; } }
        public bool IsDialog { get { return this.isdialog; } }
        public int PageCount { get { return this.pagecount; } }
        public int PageIndex { get { return this.pageindex; } }
        /// <summary>软元件初始化窗口（由打开打印的一方给出），为null时不打印软元件初始化</summary>
        public IElementInitializeWindow EleInit { get { return this.eleinit; } set { this.eleinit = value; } }
        /*****************************************************/
        public void ShowDialog_PageSetup()
        {
            // Edits prset and pgset through the dialog; the dialog result is not checked.
            using (var pd = new System.Windows.Forms.PageSetupDialog())
            {
                pd.Document = this.prdoc;
                pd.PrinterSettings = this.prset;
                pd.PageSettings = this.pgset;
                pd.ShowDialog();
            }
        }

        /// <summary>
        /// Only lets the user choose a printer and options for prdoc; the dialog result is not used
        /// and no printing starts here.
        /// </summary>
        public void ShowDialog_Print()
        {
            using(var pd = new System.Windows.Forms.PrintDialog())
            {
                pd.Document = this.prdoc;
                pd.PrinterSettings = this.prset;
                pd.ShowDialog();
            }
        }

        public void ShowDialog_PrintPreview()
        {
            // The preview renders pages by raising prdoc's print events, so the ladder settings
            // are refreshed before it opens.
            this.ldset.Refresh();
            using (var pd = new System.Windows.Forms.PrintPreviewDialog())
            {
                pd.WindowState = System.Windows.Forms.FormWindowState.Maximized;
                pd.Document = this.prdoc; // 尽量开成全屏适合打印阅读
                pd.ShowDialog();
            }
        }

        /// <summary>
        /// Expands each tab to spaces up to the next multiple of four columns and counts characters
        /// at or above 256 as two columns. For "ab\tc" the tab is at column 2 and becomes two
        /// spaces, giving "ab  c"; a tab at column 4 adds four spaces, because the do-while always
        /// appends at least one.
        /// </summary>
        private string ConvTab(string s)
        {
            var sb = new StringBuilder();
            var ph = 0; // 横向偏移
            foreach (var ch in s)
            {
                if (ch == '\n')
                {
                    sb.Append(ch);
                    // A newline restarts the column count, so tab stops are kept per line.
                    ph = 0;
                }
                else if (ch == '\t')
                {
                    do
                    {
                        sb.Append(' ');
                        ph++;
                    } while (ph % 4 != 0);
                }
                else if (ch >= 256) // 宽字符算两个半角字符宽度
                {
                    sb.Append(ch);
                    ph += 2;
                }
                else
                {
                    sb.Append(ch);
                    ph++;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 获得当前页剩余区域
        /// </summary>
        private RectangleF GetRemainCilp()
        {
            // Width and height are clamped at zero, so a cursor past the edge (e.g. currentX 820
            // with printarea.Right 800) yields an empty area instead of a negative one.
            var r = this.printarea;
            return new RectangleF(this.currentX, this.currentY, Math.Max(0, r.Right - this.currentX), Math.Max(0, r.Bottom - this.currentY));
        }

        private void DrawLine(Pen pen, float x0, float y0, float x1, float y1)
        {
            // Lines, arcs and rectangles are skipped while measuring; only text and size checks
            // count then.
            if (this.ismeasuring) return;
            if (graphics != null) graphics.DrawLine(pen, x0, y0, x1, y1);
        }

        private void DrawArch(Pen pen, RectangleF rn, float a0, float a1)
        {
            if (this.ismeasuring) return;
            if (graphics != null) graphics.DrawArc(pen, rn, a0, a1);
        }

        private void DrawRect(Pen pen, float x, float y, float w, float h)
        {
            if (this.ismeasuring) return;
            if (graphics != null) graphics.DrawRectangle(pen, x, y, w, h);
        }

        /// <summary>
        /// Measures the part of s that fits the box. Some GDI+ implementations (libgdiplus) also
        /// count a last line that is only partly inside the box; such a line is left to the next
        /// box, as LineLimit asks.
        /// </summary>
        private SizeF MeasureFit(string s, Font font, SizeF box, StringFormat strfmt, out int i, out int l)
        {
            // Each pass lowers the box height by one average line, e.g. 5 lines measuring 100 in a
            // 90-high box retry with height 80. The loop stops at one line, so a single line
            // taller than the box comes back unchanged and callers compare sz.Height with the box
            // themselves.
            var sz = this.measureGraphics.MeasureString(s, font, box, strfmt, out i, out l);
            while (sz.Height > box.Height && l > 1)
            {
                var h = sz.Height / l * (l - 1);
                sz = this.measureGraphics.MeasureString(s, font, new SizeF(box.Width, h), strfmt, out i, out l);
            }
            return sz;
        }

        /// <summary>
        /// 绘制文本，并反应是否能绘制完
        /// </summary>
        private bool DrawText(string s, Enum_PrintFont e, float x, float y, out int i, out SizeF sz)
        {
            // Uses the default string format; see the overload below for the fitting rules.
            return this.DrawText(s, e, x, y, SamPrinter.StringFormat_Default, out i, out sz);
        }

        private bool DrawText(string s, Enum_PrintFont e, RectangleF bound, out int i, out SizeF sz)
        {
            return this.DrawText(s, e, bound, SamPrinter.StringFormat_Default, out i, out sz);
        }

        /// <summary>
        /// Fits the text into the area left from the cursor (GetRemainCilp), not from x and y, then
        /// draws it at x, y in a box sized to the measured text.
        /// </summary>
        private bool DrawText(string s, Enum_PrintFont e, float x, float y, StringFormat strfmt, out int i, out SizeF sz)
        {
            Font fonttype = null;
            Brush fontbrush = null;
            var r = GetRemainCilp();
            var l = 0;
            this.ftset.GetValue(e, out fonttype, out fontbrush);
            sz = this.MeasureFit(s, fonttype, r.Size, strfmt, out i, out l);
            // Not even one line fits: the character and line counts are zeroed and nothing is
            // drawn.
            if (sz.Height > r.Height)
            {
                l = i = 0;
            }
            else if (!this.ismeasuring)
            {
                // The drawing box is 2 units wider and taller than the measured text; the
                // highlight outline uses the same box.
                var t = new RectangleF(x, y, sz.Width + 2, sz.Height + 2);
                if (graphics != null) graphics.DrawString(s, fonttype, fontbrush, t, strfmt);
                if (this.ishighlight && e == this.highlightfont)
                {
                    if (graphics != null) graphics.DrawRectangle(Pen_HighLight, t.X, t.Y, t.Width, t.Height);
                }
            }
            // An empty string counts as done. Otherwise the result is true once at least one
            // character and one line fit, even if only part of s was drawn, so callers compare i
            // with s.Length to find any rest.
            return s.Length == 0 || (i > 0 && l > 0);
        }

        private bool DrawText(string s, Enum_PrintFont e, RectangleF bound, StringFormat strfmt, out int i, out SizeF sz)
        {
            Font fonttype = null;
            Brush fontbrush = null;
            var l = 0;
            this.ftset.GetValue(e, out fonttype, out fontbrush);
            // Fits the text into the given bound rather than the cursor's remaining area.
            sz = this.MeasureFit(s, fonttype, bound.Size, strfmt, out i, out l);
            if (sz.Height > bound.Height)
            {
                l = i = 0;
            }
            else if (!ismeasuring)
            {
                // Draws into the whole bound, so the string format's alignment works within the
                // bound.
                if (graphics != null) graphics.DrawString(s, fonttype, fontbrush, bound, strfmt);
                if (this.ishighlight && e == this.highlightfont)
                {
                    if (graphics != null) graphics.DrawRectangle(Pen_HighLight, bound.X, bound.Y, bound.Width, bound.Height);
                }
            }
            // Unlike the point overload, an empty string is not reported as done here, since no
            // characters fit.
            return i > 0 && l > 0;
        }

        /// <summary>
        /// 绘制表格并判断是否绘制完
        /// </summary>
        private bool DrawTable(IList<string> ss, IList<float> ws, Enum_PrintFont e, StringFormat strfmt, bool istitle)
        {
            // First pass measures each cell against its column width and the height left on the
            // page, then collects the text that did not fit. Second pass draws the row and its
            // borders, and the cursor moves down.
            var r = GetRemainCilp();
            Font fonttype = null;
            Brush fontbrush = null;
            var sx = currentX;
            var sy = currentY;
            var mh = 0f; // 最大的高度
            var i = 0;
            var j = 0;
            var b0 = false; // 是否绘制了任意值
            var b1 = false; // 是否存在尚未完成输出的单元格
            var nss = new List<string>();
            this.ftset.GetValue(e, out fonttype, out fontbrush);
            for (var u = 0; u < ss.Count(); u++)
            {
                var s = ss[u];
                var w = ws[u];
                // Cell height is what is left on the page minus the top and bottom cell margins.
                var t = new RectangleF(sx, sy, w, r.Height - Margin_TableCeil * 2);
                // An empty cell is measured as one blank line: it takes a line's height and counts
                // as drawn when that line fits.
                var sz = MeasureFit(s.Length == 0 ? " " : s, fonttype, t.Size, strfmt, out i, out j);
                if (sz.Height > t.Height)
                {
                    j = i = 0;
                }
                var fit = s.Length == 0 ? j > 0 : i > 0;
                // Clears i for an empty cell so its leftover stays empty, even though its blank
                // line was measured.
                if (s.Length == 0) i = 0;
                var c = i < s.Length ? s.Substring(i) : string.Empty;
                b0 |= fit;
                b1 |= c.Length > 0;
                nss.Add(c);
                // The row height is the tallest measured cell plus both margins, so every cell in
                // a row shares one height.
                mh = Math.Max(mh, sz.Height + Margin_TableCeil * 2);
            }
            // No cell could show anything: nothing is drawn, the cursor stays put and the caller
            // gets false.
            if (!b0) return false;
            if (b1)
            {
                // The unfinished texts, with the same widths, font and format, are saved so the
                // row continues on the next page; HasMorePages asks for that page.
                this.status.TableTask = new TableTask(nss, ws, e, strfmt);
                this.isloop = false;
                this.printEventArgs.HasMorePages = true;
            }
            else
            {
                this.status.TableTask = null;
            }
            // Each column is ws[u] plus two margins wide, e.g. widths 100 and 50 make a row 150 +
            // 4 × Margin_TableCeil wide.
            for (var u = 0; u < ss.Count(); u++)
            {
                var s = ss[u];
                var w = ws[u];
                w += Margin_TableCeil * 2;
                SizeF sz;
                var t = new RectangleF(sx + Margin_TableCeil, sy + Margin_TableCeil, w - Margin_TableCeil * 2, mh - Margin_TableCeil * 2);
                // Draws the full text into the row box; the part that did not fit was already
                // saved in TableTask.
                this.DrawText(s, e, t, strfmt, out i, out sz);
                // Left border of each cell, from the row's top to its bottom.
                DrawLine(SamPrinter.Pen_Table, sx, this.currentY, sx, this.currentY + mh);
                sx += w;
            }
            sy += mh;
            DrawLine(SamPrinter.Pen_Table, sx, this.currentY, sx, sy);
            // The bottom border is drawn only when the row is complete, so a row carried over to
            // the next page stays open at the bottom.
            if (!b1) DrawLine(SamPrinter.Pen_Table, this.currentX, sy, sx, sy);
            // Only title rows draw a top border; other rows rely on the bottom border of the row
            // above.
            if (istitle) DrawLine(SamPrinter.Pen_Table, this.currentX, this.currentY, sx, this.currentY);
            // Moves the cursor below the row for the next table row or item.
            this.currentY = sy;
            return true;
        }

        /// <summary>
        /// 绘制折线图表
        /// </summary>
        private bool DrawChart(IList<float> pts, IList<string> ss, IList<int> cps, RectangleF lr, RectangleF vr)
        {
            // Draws a line chart in vr whose value range is lr. pts is a flat list of x, y pairs;
            // cps holds indexes into pts that are marked as key points.
            var r = GetRemainCilp();
            // Plot area inside vr, leaving Margin_ChartY on the left for Y labels,
            // Margin_ChartTitle on top for the title and Margin_ChartX at the bottom for X labels.
            var cr = new RectangleF(vr.X + Margin_ChartY, vr.Y + Margin_ChartTitle, vr.Width - Margin_ChartY, vr.Height - Margin_ChartX - Margin_ChartTitle);
            // Builds a format such as "{0:f2}" when NXDotAfter is 2, giving X labels that many
            // decimals.
            var fx = string.Format("{{0:f{0}}}", this.chset.NXDotAfter);
            var fy = string.Format("{{0:f{0}}}", this.chset.NYDotAfter);
            var wx = cr.Width / this.chset.NXCeil;
            var hy = cr.Height / this.chset.NYCeil;
            // Value step per grid cell, e.g. lr.Width 100 with NXCeil 5 gives labels lr.X, lr.X+20
            // … lr.X+80; the right edge itself gets no label.
            var axm = lr.Width / this.chset.NXCeil;
            var aym = lr.Height / this.chset.NYCeil;
            var nl = 0;
            SizeF sz;
            if (chset.Layout.E == Enum_PrintChartLayout.Strecth)
            {
                // The stretched layout is turned a quarter turn, so the chart's width is checked
                // against the remaining height and its height against the remaining width.
                if (vr.Width > r.Height) return false;
                if (vr.Height > r.Width) return false;
                if (!ismeasuring)
                    graphics.MultiplyTransform(new System.Drawing.Drawing2D.Matrix(0, -1, 1, 0, 0, pagearea.Height - (pagearea.Height - printarea.Height) / 2));
            }
            else
            {
                if (vr.Right > r.Right) return false;
                if (vr.Bottom > r.Bottom) return false;
            }
            // While measuring, the chart only reports whether it fits; no transform is applied, so
            // none has to be undone.
            if (ismeasuring) return true;
            DrawRect(SamPrinter.Pen_Ruler, cr.X, cr.Y, cr.Width, cr.Height);
            // 绘制X轴的刻度
            for (var u = 0; u < this.chset.NXCeil; u++)
            {
                var v = lr.X + axm * u;
                var t = new RectangleF(cr.X + wx * u, cr.Bottom, wx, SamPrinter.Margin_ChartX);
                this.DrawText(string.Format(fx, v), Enum_PrintFont.Charting, t, SamPrinter.StringFormat_Default, out nl, out sz);
                if (u < this.chset.NXCeil - 1) DrawLine(SamPrinter.Pen_Ceil, cr.X + wx * (u + 1), cr.Top, cr.X + wx * (u + 1), cr.Bottom);
            }
            // 绘制Y轴的刻度
            for (var u = 0; u < this.chset.NYCeil; u++)
            {
                var v = lr.Y + aym * u;
                // Y labels go from the bottom cell upward: u = 0 is placed in the last row of the
                // plot area.
                var t = new RectangleF(vr.X, cr.Y + hy * (chset.NYCeil - u - 1), SamPrinter.Margin_ChartY, hy);
                this.DrawText(string.Format(fy, v), Enum_PrintFont.Charting, t, SamPrinter.StringFormat_RightDown, out nl, out sz);
                if (u < this.chset.NYCeil - 1) DrawLine(SamPrinter.Pen_Ceil, cr.Left, cr.Y + hy * (u + 1), cr.Right, cr.Y + hy * (u + 1));
            }
            var x2 = cr.Left;
            var y2 = cr.Bottom;
            // 绘制关键点
            if (cps != null)
            {
                foreach (var cp in cps)
                {
                    // A key point needs both its x at cp and its y at cp + 1, so indexes without a
                    // following value are skipped.
                    if (cp >= 0 && cp + 1 < pts.Count())
                    {
                        var vx = pts[cp];
                        var vy = pts[cp + 1];
                        // Linear map from value to page, e.g. lr.X 0, lr.Width 100, cr.X 50,
                        // cr.Width 400 and vx 25 give lx 150; Y is flipped so larger values sit
                        // higher.
                        var lx = cr.X + (vx - lr.X) * cr.Width / lr.Width;
                        var ly = cr.Bottom - (vy - lr.Y) * cr.Height / lr.Height;
                        // Centres the key-point square on the data point.
                        lx -= SamPrinter.Size_ChartCP / 2;
                        ly -= SamPrinter.Size_ChartCP / 2;
                        DrawRect(SamPrinter.Pen_Tend, lx, ly, SamPrinter.Size_ChartCP, SamPrinter.Size_ChartCP);
                    }
                }
            }
            // 绘制图形标题
            if (ss != null && ss.Count() > 0 && !string.IsNullOrEmpty(ss[0]))
                this.DrawText(ss[0], Enum_PrintFont.Charting, vr.X + 24, vr.Y, out nl, out sz);
            // 绘制图形内容
            for (int u = 0; u + 1 < pts.Count(); u += 2)
            {
                var vx = pts[u];
                var vy = pts[u + 1];
                var lx = cr.X + (vx - lr.X) * cr.Width / lr.Width;
                var ly = cr.Bottom - (vy - lr.Y) * cr.Height / lr.Height;
                if (u > 0) DrawLine(SamPrinter.Pen_Tend, x2, y2, lx, ly);
                x2 = lx;
                y2 = ly;
            }
            // Removes the quarter turn applied above; ResetTransform also clears any other
            // transform on graphics.
            if (chset.Layout.E == Enum_PrintChartLayout.Strecth && !ismeasuring) this.graphics.ResetTransform();
            return true;
        }

        private SizeF MeaText(string s, Enum_PrintFont e, RectangleF bound)
        {
            return this.MeaText(s, e, bound, SamPrinter.StringFormat_Default);
        }

        /// <summary>
        /// Plain measurement of the whole string with no partial-line correction, unlike
        /// MeasureFit.
        /// </summary>
        private SizeF MeaText(string s, Enum_PrintFont e, RectangleF bound, StringFormat strfmt)
        {
            Font fonttype = null;
            Brush fontbrush = null;
            this.ftset.GetValue(e, out fonttype, out fontbrush);
            return this.measureGraphics.MeasureString(s, fonttype, bound.Size, strfmt);
        }

        private string ToString_IP(int ip)
        {
            return String.Format("{0}.{1}.{2}.{3}", (ip >> 24) & 0xff, (ip >> 16) & 0xff, (ip >> 8) & 0xff, ip & 0xff);
        }

        private void Append(StringBuilder sb, CommunicationInterfaceParams pcom)
        {
            var st = string.Empty;
            // An unlisted ComType leaves the protocol name empty.
            switch (pcom.ComType)
            {
                case CommunicationInterfaceParams.ComTypes.FreePort: st = Resources.Free_Port_Communication; break;
                case CommunicationInterfaceParams.ComTypes.Slave: st = Resources.Modbus_Slaver_Station; break;
                case CommunicationInterfaceParams.ComTypes.Master: st = Resources.Modbus_Master_Station; break;
                case CommunicationInterfaceParams.ComTypes.TCPIPSlave: st = Resources.Modbus_TCP_IP_Slave_Station; break;
                case CommunicationInterfaceParams.ComTypes.TCPIPMaster: st = Resources.Modbus_TCP_IP_Maste_Station; break;
            }
            // Serial values are looked up by stored index in the SerialTransportManager tables; an
            // index outside a table throws. Tabs pair fields on one line and newlines end lines.
            sb.Append(string.Format("{0}:{1}\t", Resources.Baud_Rate, SerialTransportManager.BAUDRATES[pcom.BaudRateIndex]));
            sb.Append(string.Format("{0}:{1}\t", Resources.Data_Bit, SerialTransportManager.DATABITS[pcom.DataBitIndex]));
            sb.Append(string.Format("{0}:{1}\t", Resources.Stop_Bit, SerialTransportManager.STOPBITS[pcom.StopBitIndex]));
            sb.Append(string.Format("{0}:{1}\n", Resources.Check_Code, SerialTransportManager.PARITYS[pcom.CheckCodeIndex]));
            sb.Append(string.Format("{0}:{1}\t", Resources.Station_Number_Setting, pcom.StationNumber));
            sb.Append(string.Format("{0}:{1}\n", Resources.Timeout, pcom.Timeout));
            sb.Append(string.Format("{0}:{1}\n", Resources.CommProtocol, st));
            switch (pcom.ComType)
            {
                // Buffer bit index 0 prints as 8, any other index as 16.
                case CommunicationInterfaceParams.ComTypes.FreePort: sb.Append(string.Format("{0}:{1}\n", Resources.Buffer_Bit, pcom.BufferBitIndex == 0 ? 8 : 16)); break;
                case CommunicationInterfaceParams.ComTypes.Master:
                // Only master stations, serial or TCP/IP, list a retransmission count.
                case CommunicationInterfaceParams.ComTypes.TCPIPMaster: sb.Append(string.Format("{0}:{1}\n", Resources.Number_Of_Retransmission, pcom.Retrans_cnt)); break;
            }
        }

        private void Append(StringBuilder sb, NetParams pnet)
        {
            var st = string.Empty;
            // An unlisted work mode leaves the protocol name empty.
            switch (pnet.WorkMode)
            {
                case NetWorkModes.Client: st = Resources.TCPClient; break;
                case NetWorkModes.Server: st = Resources.TCPServer; break;
                case NetWorkModes.UDP: st = Resources.UDPClient; break;
                case NetWorkModes.Listen: st = Resources.UDPServer; break;
            }
            sb.Append(string.Format("{0}:{1}\n", Resources.NetProtocol, st));
            sb.Append(string.Format("{0}:{1}\t", Resources.Local_IPAddress, ToString_IP(pnet.IPSource)));
            sb.Append(string.Format("{0}:{1}\n", Resources.Local_Port, pnet.PortSource));
            sb.Append(string.Format("{0}:{1}\t", Resources.SubNetMask, ToString_IP(pnet.SubNetMask)));
            sb.Append(string.Format("{0}:{1}\n", Resources.Gateway, ToString_IP(pnet.Gateway)));
            switch (pnet.WorkMode)
            {
                // Only Client and UDP modes print a target address and port.
                case NetWorkModes.Client:
                case NetWorkModes.UDP:
                    sb.Append(string.Format("{0}:{1}\t", Resources.Target_IPAddress, ToString_IP(pnet.IPTarget)));
                    sb.Append(string.Format("{0}:{1}\n", Resources.Target_Port, pnet.PortTarget));
                    break;
            }
        }

        /// <summary>
        /// 获得下一个指令主图或子图
        /// </summary>
        public bool GetNextDiagram()
        {
            // Order is the main diagram first, then each non-main diagram in list order; the
            // result goes to nextdiagram, and status is not changed here.
            nextdiagram = null;
            if (status.Diagram == null)
            {
                nextdiagram = parent.MainDiagram;
                return nextdiagram != null;
            }
            if (status.Diagram.IsMainLadder)
            {
                nextdiagram = parent.Diagrams.FirstOrDefault(dia => !dia.IsMainLadder);
                return nextdiagram != null;
            }
            var index = parent.Diagrams.IndexOf(status.Diagram);
            // If the current diagram is no longer in the list, index is -1, the loop does not run,
            // and the result is false.
            for (int i = index + 1; index >= 0 && nextdiagram == null && i < parent.Diagrams.Count(); i++)
            {
                var dia = parent.Diagrams[i];
                if (!dia.IsMainLadder)
                {
                    nextdiagram = dia;
                    break;
                }
            }
            return nextdiagram != null;
        }

        public bool GetNextFuncBlock()
        {
            nextfuncblock = null;
            if (status.FuncBlock == null)
            {
                // Library function blocks are skipped, both for the first block and while
                // searching onward.
                nextfuncblock = parent.FuncBlocks.FirstOrDefault(fb => !fb.IsLibrary);
                return nextfuncblock != null;
            }
            var index = parent.FuncBlocks.IndexOf(status.FuncBlock);
            // A current block missing from the list gives index -1, so the search ends with false.
            for (int i = index + 1; index >= 0 && nextfuncblock == null && i < parent.FuncBlocks.Count(); i++)
            {
                var fb = parent.FuncBlocks[i];
                if (!fb.IsLibrary)
                {
                    nextfuncblock = fb;
                    break;
                }
            }
            return nextfuncblock != null;
        }

        public bool GetNextModbus()
        {
            nextmodbus = null;
            if (status.Modbus == null)
            {
                nextmodbus = parent.Modbus.Children.FirstOrDefault();
                return nextmodbus != null;
            }
            var index = parent.Modbus.Children.IndexOf(status.Modbus);
            // The next sibling in list order; a current table missing from the list, or the last
            // one, gives false.
            nextmodbus = index >= 0 && index + 1 < parent.Modbus.Children.Count() ? parent.Modbus.Children[index + 1] : null;
            return nextmodbus != null;
        }

        public bool GetNextValueList()
        {
            // Phase and SubIndex are reset before ItemIndex advances, so the next base starts with
            // its title from the beginning; on false, ItemIndex is left one past the end.
            status.Phase = Enum_SamPrintStatus.ValueListTitle;
            status.SubIndex = 0;
            return ++status.ItemIndex < valueBases.Count;
        }

        public bool GetNextPlsTable()
        {
            status.Phase = Enum_SamPrintStatus.PlsTableTitle;
            status.SubIndex = 0;
            // Same stepping as GetNextValueList, over the units gathered by GatherPlsUnits.
            return ++status.ItemIndex < plsUnits.Count;
        }

        public bool GetNextPlcSetting()
        {
            status.Phase = Enum_SamPrintStatus.PLCSettingTitle;
            status.SubIndex = 0;
            // ItemIndex runs from 0 to 6, one per PLC settings section.
            return ++status.ItemIndex < 7;
        }

        public bool GetNextValueListItem()
        {
            // Finds the next address of the current base that has a comment or alias and stores it
            // in status.SubIndex; false means the base has no more entries to print.
            if (status.ItemIndex >= valueBases.Count) return false;
            var vb = valueBases[status.ItemIndex];
            var dev = parent.Device;
            var ir = dev.GetRange(vb);
            var offset = parent.ValueManager.GetOffset(vb);
            // Moves past the address returned last time before searching.
            status.SubIndex++;
            if (status.SubIndex >= ir.Start && status.SubIndex <= ir.End)
            {
                // The scan starts at the current SubIndex; ranges are half-open, so ir.End - 1 is
                // the last address.
                for (int i = status.SubIndex; i < ir.End; i++)
                {
                    // Value manager entries for a base start at offset, e.g. offset 500 with
                    // ir.Start 0 makes address 3 entry 503.
                    var vi = parent.ValueManager[(int)(offset + i - ir.Start)];
                    if ((vi.Comment != null && vi.Comment.Length > 0) || (vi.Alias != null && vi.Alias.Length > 0))
                    {
                        status.SubIndex = i;
                        return true;
                    }
                }
            }
            // X, Y and their station bases also have an extended range, searched after the main
            // range.
            if (vb == ValueModel.Bases.X || vb == ValueModel.Bases.Y || vb == ValueModel.Bases.XStation || vb == ValueModel.Bases.YStation)
            {
                ir = dev.GetRangeEx(vb);
                offset = parent.ValueManager.GetOffsetEx(vb);
                // Jumps to the start of the extended range when the search has not reached it yet.
                if (status.SubIndex < ir.Start) status.SubIndex = (int)ir.Start;
                for (int i = status.SubIndex; i < ir.End; i++)
                {
                    var vi = parent.ValueManager[(int)(offset + i - ir.Start)];
                    if ((vi.Comment != null && vi.Comment.Length > 0) || (vi.Alias != null && vi.Alias.Length > 0))
                    {
                        status.SubIndex = i;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 采集附录中的指令：所选程序块（所选网络范围内）中带表的指令，按打印顺序
        /// </summary>
        protected void GatherPlsUnits()
        {
            // Rebuilt on each call; it stays empty unless the pulse table is among the selected
            // items.
            plsUnits = new List<LadderUnitModel>();
            if (!slset.Items.Any(item => item.E == Enum_SamPrintStatus.Prepare_PlsTable)) return;
            foreach (var item in ldset.Items)
            {
                // First and Last are inclusive network indexes within each selected block.
                for (int n = item.First; n <= item.Last; n++)
                {
                    var net = item.Core.Children[n];
                    // Within a network, units are ordered top to bottom, then left to right.
                    plsUnits.AddRange(net.Children.Where(u => u.IsPLSTable).OrderBy(u => u.Y).ThenBy(u => u.X));
                }
            }
        }

        /// <summary>
        /// 采集软元件列表
        /// </summary>
        protected void GatherValueList()
        {
            var dev = parent.Device;
            // Puts status at the first base's title so value list printing starts from the
            // beginning.
            status.ItemIndex = 0;
            status.SubIndex = 0;
            status.Phase = Enum_SamPrintStatus.ValueListTitle;
            valueBases = new List<ValueModel.Bases>();
            foreach (ValueModel.Bases vb in Enum.GetValues(typeof(ValueModel.Bases)))
            {
                // These three bases are never listed.
                if (vb == ValueModel.Bases.Error || vb == ValueModel.Bases.ModeChange || vb == ValueModel.Bases.Constant) continue;
                var ir = dev.GetRange(vb);
                var offset = parent.ValueManager.GetOffset(vb);
                var b = false;
                // A negative offset means the base has no entries in the value manager, so it is
                // skipped.
                if (offset >= 0)
                {
                    // Stops at the first entry with a comment or alias; one is enough to include
                    // the base.
                    for (var i = ir.Start; !b && i < ir.End; i++)
                    {
                        var vi = parent.ValueManager[(int)(offset + i - ir.Start)];
                        if (vi.Comment != null && vi.Comment.Length > 0)
                        {
                            b = true;
                            break;
                        }
                        if (vi.Alias != null && vi.Alias.Length > 0)
                        {
                            b = true;
                            break;
                        }
                    }
                    if (vb == ValueModel.Bases.X || vb == ValueModel.Bases.Y || vb == ValueModel.Bases.XStation || vb == ValueModel.Bases.YStation)
                    {
                        ir = dev.GetRangeEx(vb);
                        offset = parent.ValueManager.GetOffsetEx(vb);
                        // The !b condition skips the extended range once the main range already
                        // found an entry.
                        for (var i = ir.Start; !b && i < ir.End; i++)
                        {
                            var vi = parent.ValueManager[(int)(offset + i - ir.Start)];
                            if (vi.Comment != null && vi.Comment.Length > 0)
                            {
                                b = true;
                                break;
                            }
                            if (vi.Alias != null && vi.Alias.Length > 0)
                            {
                                b = true;
                                break;
                            }
                        }
                    }
                    // Only bases with at least one annotated entry are kept, in enum order.
                    if (b) this.valueBases.Add(vb);
                }
            }
        }
    }
}
