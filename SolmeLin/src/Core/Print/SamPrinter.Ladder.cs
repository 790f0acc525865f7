/*
 * Lays out and draws ladder-diagram rows for printing, fitting each row into the width and height
 * left on the current page. HandleUnitBegin, HandleUnitContinue and HandleUnitNext each pick a
 * block of rows that vertical lines tie together and pass it to HandleUnit. HandleUnit measures
 * each row's box and comment heights before drawing anything, so it can stop at a page boundary
 * through status.UnitContinue and HandlePageEnd. A row too wide for the page is cut at a column,
 * and a numbered continuation is queued in continueLines. HandleUnitNext later dequeues it and
 * redraws the rest of the row behind a matching "*ID" arrow marker.
 */
using System;
using System.Linq;
using System.Drawing.Printing;
using SolmeLin.Core.Models;
using SolmeLin.Global;
using System.Drawing;
using System.Text;

namespace SolmeLin.Core.Print
{
    public partial class SamPrinter : IDisposable
    {
        #region 测量

        /// <summary>
        /// 处理一个梯形图单元
        /// </summary>
        /// <param name="sx">起始横坐标</param>
        /// <param name="sy">起始纵坐标</param>
        /// <param name="ex">结束横坐标</param>
        /// <param name="ey">结束纵坐标</param>
        /// <param name="pcl">续行标记</param>
        protected void HandleUnit(int sx, int sy, int ex, int ey, SamPrintContinueLine pcl)
        {
            LadderNetworkModel nw = this.status.Network;
            Font f = null;
            Brush b = null;
            // Every height test below compares the running row offset b2 against this remaining
            // clip, so b2 is measured from currentY, not from the page top.
            RectangleF clip = GetRemainCilp();
            ftset.GetValue(Enum_PrintFont.Menu_4, out f, out b);
            // The text width of the widest 32-bit constant sets one cell: cs.Width is a column's
            // width and cs.Height is one text line.
            SizeF cs = measureGraphics.MeasureString("-K2147483648", f, printarea.Size, StringFormat_Default);
            SizeF rs = new SizeF();
            // A plain cell is three text lines tall: the operand on top, the symbol in the middle
            // at 1.5 lines, and a second operand at the bottom.
            float eh = cs.Height * 3;
            float a = 0, b2 = 0;
            // w becomes the rightmost column before xmax that still holds something, and falseH
            // becomes the last column that is actually drawn on this page.
            int w, falseH;
            int rw = 0;

            for (int yy = sy; yy <= ey; yy++)
            {
                LadderRowModel row = nw.Rows[yy];
                // Each extra line of the row adds one more LadderXCapacity of columns, and xmax is
                // the final column, where the output unit sits. For example, a capacity of 10 and
                // one extra line give 10 * 2 - 1 = 19.
                int xmax = GlobalSetting.LadderXCapacity * (row.ExLines.Count() + 1) - 1; // 梯形图横坐标
                LadderUnitModel child = nw.GetChild(xmax, yy);
                string st = string.Empty; // 文本

                // The ex argument is not used; every row runs from sx up to its own xmax.
                ex = xmax;
                eh = cs.Height * 3;

                if (child != null && child.Shape == LadderUnitModel.Shapes.HorizontalLineWithWord)
                {
                    StringBuilder sb = new StringBuilder(child.InstName);
                    switch (child.Type)
                    {
                        case LadderUnitModel.Types.TON:
                        case LadderUnitModel.Types.TONR:
                        case LadderUnitModel.Types.TOF:
                            // The first operand's Offset picks the time base shown after the timer
                            // name: below 200 gives 100ms, 200 to 249 gives 10ms, and 250 or more
                            // gives 1ms.
                            if (child.Children[0].Offset < 200)
                                sb.Append("(100ms)");
                            else if (child.Children[0].Offset < 250)
                                sb.Append("(10ms)");
                            else
                                sb.Append("(1ms)");
                            break;
                        default:
                            break;
                    }
                    foreach (ValueModel item in child.Children)
                        sb.Append(String.Format(" {0}:{1}", item.Format.FullName, item.ShowText));
                    st = sb.ToString();
                    // Box text wraps inside a double-width cell minus the box margin; the height
                    // of 10000 only leaves the height unbounded, so the measured height can grow
                    // eh beyond three lines.
                    RectangleF rr = new RectangleF(0, 0, cs.Width * 2 - Margin_Rect, 10000);
                    SizeF sss = MeaText(st, Enum_PrintFont.Menu_4, rr);
                    eh = Math.Max(eh, sss.Height);
                }
                if (child != null && child.IsPLSTable)
                {
                    // These units get one extra text line, for the appendix reference drawn at the
                    // bottom of the box. The appendix list itself is gathered before printing.
                    eh += cs.Height;
                }
                else if (child is CALLModel)
                {
                    // The CALL arguments are added to whatever st already holds, so a CALL drawn
                    // as a word box shows its operands followed by its argument-to-register pairs.
                    CALLModel call = (CALLModel)child;
                    StringBuilder sb = new StringBuilder(st);
                    foreach (CALLElement item in call.Items)
                        sb.Append(string.Format(" {0}:{1}", item.Argument.Name, item.Register));
                    st = sb.ToString();
                    RectangleF rr = new RectangleF(0, 0, cs.Width * 2 - Margin_Rect, 10000);
                    SizeF sss = MeaText(st, Enum_PrintFont.Menu_4, rr);
                    eh = Math.Max(eh, sss.Height);
                }

                // 判断图形高度是否超过本页剩余高度
                if (b2 + eh + Margin_Rect * 2 > clip.Height)
                {
                    // The row that does not fit is not drawn. Its start column, row and
                    // continuation line are recorded so it restarts on the next page, and the rows
                    // already drawn still count when currentY is advanced at the end.
                    status.UnitContinue(sx, yy, pcl);
                    HandlePageEnd();
                    break;
                }

                // 寻找行中剩余元件个数
                for (w = xmax - 1, falseH = ex; w > 0; w--)
                {
                    // Scanning left from xmax - 1, the loop stops at the first column with a
                    // non-empty unit or a vertical line joining the row above or below. If no such
                    // column exists, w ends at 0.
                    LadderUnitModel child2 = nw.GetChild(w, yy);
                    LadderUnitModel uUp = yy - 1 >= 0 ? nw.GetVLine(w, yy - 1) : null;
                    LadderUnitModel uDown = nw.GetVLine(w, yy);
                    if (child2 != null && child2.Shape != LadderUnitModel.Shapes.EmptyUnit || uUp != null || uDown != null)
                        break;
                }

                // pcl2 stays null unless this row overflows the page width at an occupied column;
                // it then marks where the outgoing arrow replaces a cell.
                SamPrintContinueLine pcl2 = null;
                a = 0;
                // The top margin is added before the row so the vertical lines drawn later can
                // reach across it into the previous row's bottom margin.
                b2 += Margin_Rect;

                // 寻找最大横坐标
                if (pcl != null) a += cs.Width;
                // This first pass only sums widths to find where the row must be cut. When an
                // incoming continuation is active, the first cell's width is reserved for its
                // arrow.
                for (int xx = sx; xx <= ex; xx++)
                {
                    // Empty columns between w and xmax are skipped, so the loop jumps straight to
                    // the output unit at xmax.
                    if (xx > w && xx < xmax) xx = xmax;
                    // 判断是否超出外沿范围
                    LadderUnitModel child2 = nw.GetChild(xx, yy);
                    float xxw;
                    if (child2 != null && child2.Shape == LadderUnitModel.Shapes.HorizontalLineWithWord)
                        xxw = cs.Width * 2;
                    else
                        xxw = cs.Width;
                    if (a + xxw > clip.Width)
                    {
                        // A continuation is queued only when an element would be cut off. It
                        // restarts at the last drawn column because that column is replaced by the
                        // outgoing arrow marker. IDs increase in queue order.
                        if (child2 != null)
                        {
                            continueLines.Enqueue(pcl2 = new SamPrintContinueLine(++continueLineCount, xx >= xmax ? w : xx - 1, yy));
                        }
                        // If the cut falls on the output column, the row is cut back to w, the
                        // last occupied column. A cut at an empty cell still shortens the row but
                        // queues no continuation.
                        falseH = xx >= xmax ? w : xx - 1;
                        break;
                    }
                    a += xxw;
                }

                // cch is the height of the tallest comment in this row and stays 0 when comments
                // are hidden, so the second page check falls back to the first.
                float cch = 0;
                if (ldset.IsCommentVisible)
                {
                    a = 0;
                    for (int xx = sx; xx <= falseH; xx++)
                    {
                        if (xx > w && xx < xmax) xx = xmax;
                        // 判断是否超出外沿范围
                        LadderUnitModel child2 = nw.GetChild(xx, yy);
                        float xw = currentX + a;
                        float yw = currentY + b2;
                        float xxw;
                        if (child2 != null && child2.Shape == LadderUnitModel.Shapes.HorizontalLineWithWord)
                            xxw = cs.Width * 2;
                        else
                            xxw = cs.Width;
                        // The output column stretches to the right edge of the clip, matching
                        // where it is drawn below.
                        if (xx == xmax) xxw = clip.Right - xw; //  元素右端顶格
                        if (child2 != null)
                        {
                            StringFormat sf = child2.Shape == LadderUnitModel.Shapes.HorizontalLineWithWord || child2.Shape == LadderUnitModel.Shapes.VerticalLineWithArch ? StringFormat_Right : StringFormat_Default;
                            StringBuilder sb = new StringBuilder();
                            RectangleF rr = new RectangleF(xw, yw, xxw, clip.Height);
                            foreach (ValueModel item in child2.CommentableChildren)
                            {
                                // A unit with a single operand shows its comment alone. With more
                                // operands, each comment is prefixed by its operand text so the
                                // reader can tell them apart.
                                if (!string.IsNullOrEmpty(item.Comment))
                                    if (child2.Children.Count() == 1)
                                        sb.Append(item.Comment);
                                    else
                                        sb.Append(string.Format("{0}:{1} ", item.ShowText, item.Comment));
                            }
                            string ss = sb.ToString();
                            SizeF iss = MeaText(ss, Enum_PrintFont.Menu_3, rr, sf);
                            cch = Math.Max(cch, iss.Height);
                        }
                        a += xxw;
                    }
                }

                // 判断注释高度是否超过本页剩余高度
                if (b2 + eh + cch + Margin_Rect * 2 > clip.Height)
                {
                    // Same page-end handling as above, now because the comment area would
                    // overflow, even though the boxes alone fit.
                    status.UnitContinue(sx, yy, pcl);
                    HandlePageEnd();
                    break;
                }

                a = 0;

                // 续行符号
                if (pcl != null)
                {
                    // The incoming arrow and its "*ID" label appear only on the row the
                    // continuation was queued from. Other rows of the block just keep the same
                    // one-cell indent.
                    if (yy == pcl.Y)
                    {
                        float ypz = currentY + b2 + cs.Height * 1.5f;
                        float xpz = currentX + a;
                        float xpz2 = xpz + Span_Arrow;
                        float ypzd = ypz - Size_Arrow;
                        float ypzu = ypz + Size_Arrow;
                        DrawLine(Pen_Line, currentX + a, ypz, currentX + a + cs.Width, ypz); // 长横线
                        DrawLine(Pen_Line, xpz, ypzd, xpz + Size_Arrow, ypz); // 续行短线1上
                        DrawLine(Pen_Line, xpz, ypzu, xpz + Size_Arrow, ypz); // 续行短线1下
                        DrawLine(Pen_Line, xpz2, ypzd, xpz2 + Size_Arrow, ypz); // 续行短线2上
                        DrawLine(Pen_Line, xpz2, ypzu, xpz2 + Size_Arrow, ypz); // 续行短线2下
                        DrawText(string.Format("*{0}", pcl.ID), Enum_PrintFont.Menu_4, new RectangleF(currentX + a, currentY + b2, cs.Width, cs.Height), StringFormat_Center, out rw, out rs);
                    }
                    // Every row in a continued block is shifted by one cell so its columns stay
                    // aligned under the arrow row.
                    a += cs.Width;
                }
                
                for (int xx = sx; xx <= falseH; xx++)
                {
                    if (xx > w && xx < xmax) xx = xmax;
                    LadderUnitModel child2 = nw.GetChild(xx, yy);
                    // A vertical line stored at (x, y) joins row y to row y + 1 at the right edge
                    // of column x. The row above's line is therefore drawn upward from here, and
                    // this row's line downward.
                    LadderUnitModel uUp = yy - 1 >= 0 ? nw.GetVLine(xx, yy - 1) : null;
                    LadderUnitModel uDown = nw.GetVLine(xx, yy);
                    float xx2 = currentX + a;
                    float yy2 = currentY + b2;
                    float ypt = yy2 + cs.Height * 1.5f;
                    float xxw = child2 != null && child2.Shape == LadderUnitModel.Shapes.HorizontalLineWithWord ? cs.Width * 2 : cs.Width;

                    // The output unit is pinned to the right edge. A horizontal wire first bridges
                    // the gap from the last drawn column, and a is moved so later cells continue
                    // from the new x.
                    if (xx == xmax) // 元素右端顶格
                    {
                        if (child2 != null)
                            DrawLine(Pen_Line, xx2, ypt, clip.Right - xxw + Margin_Rect, ypt);
                        xx2 = clip.Right - xxw;
                        a = xx2 - currentX;
                    }

                    // 绘制元件
                    float mx = xx2 + cs.Width / 3;
                    // mx and MX sit at one third and two thirds of the cell width and bound the
                    // contact bars, coil arcs and centre symbols.
                    float MX = mx + cs.Width / 3;
                    string down = null, up = null;
                    // The last drawn column is replaced by the outgoing arrow and its continuation
                    // ID. The loop stops here, so anything to its right waits for the queued
                    // continuation.
                    if (xx == falseH && pcl2 != null)
                    {
                        float arrow_x = xx2 + xxw - Size_Arrow - Span_Arrow;
                        float arrow_x2 = arrow_x + Span_Arrow;
                        float arrow_y1 = ypt - Size_Arrow;
                        float arrow_y2 = ypt + Size_Arrow;
                        DrawLine(Pen_Line, xx2, ypt, xx2 + xxw, ypt); // 长横线
                        DrawLine(Pen_Line, arrow_x, arrow_y1, arrow_x + Size_Arrow, ypt); // 续行短线1上
                        DrawLine(Pen_Line, arrow_x, arrow_y2, arrow_x + Size_Arrow, ypt); // 续行短线1下
                        DrawLine(Pen_Line, arrow_x2, arrow_y1, arrow_x2 + Size_Arrow, ypt); // 续行短线2上
                        DrawLine(Pen_Line, arrow_x2, arrow_y2, arrow_x2 + Size_Arrow, ypt); // 续行短线2下
                        DrawText(string.Format("*{0}", pcl2.ID), Enum_PrintFont.Menu_4, new RectangleF(xx2, yy2, xxw, eh), StringFormat_Center, out rw, out rs);
                        break;
                    }
                    // 连接上线
                    if (uUp != null)
                    {
                        // The line runs from the wire up to yy2 - Margin_Rect, which is exactly
                        // where the previous row's downward line ended, so the two join without a
                        // gap.
                        DrawLine(Pen_Line, xx2 + xxw, ypt, xx2 + xxw, yy2 - Margin_Rect);
                    }
                    // 连接下线
                    if (uDown != null)
                    {
                        // The line goes down past this row's comment area and bottom margin, to
                        // the point where the next row's upward line begins.
                        DrawLine(Pen_Line, xx2 + xxw, ypt, xx2 + xxw, yy2 + eh + cch + Margin_Rect);
                    }
                    switch (child2?.Shape)
                    {
                        default: break;
                        case LadderUnitModel.Shapes.Contact:
                        case LadderUnitModel.Shapes.VerticalLineWithArch:
                            // END and MCR units are drawn as a plain wire with no operand text or
                            // symbol.
                            if (child2.Type == LadderUnitModel.Types.END || child2.Type == LadderUnitModel.Types.MCR)
                                DrawLine(Pen_Line, xx2, ypt, xx2 + cs.Width, ypt);
                            else
                            {
                                // 字符显示
                                if (child2.Children.Count() > 0)
                                    DrawText(child2.Children[0].ShowText, Enum_PrintFont.Menu_4, new RectangleF(xx2, yy2, cs.Width, cs.Height), StringFormat_Center, out rw, out rs);
                                // A second operand, when present, is printed on the bottom text
                                // line under the symbol.
                                if (child2.Children.Count() > 1)
                                    DrawText(child2.Children[1].ShowText, Enum_PrintFont.Menu_4, new RectangleF(xx2, yy2 + cs.Height * 2, cs.Width, cs.Height), StringFormat_Center, out rw, out rs);
                                DrawLine(Pen_Line, xx2, ypt, mx, ypt);
                                if (child2.Shape == LadderUnitModel.Shapes.Contact)
                                {
                                    DrawLine(Pen_Line, mx, yy2 + cs.Height, mx, yy2 + cs.Height * 2);
                                    DrawLine(Pen_Line, MX, yy2 + cs.Height, MX, yy2 + cs.Height * 2);
                                    // The right part of the wire is drawn to currentX + a +
                                    // cs.Width, which equals the cell's right edge even for the
                                    // pinned output cell, because a was moved there.
                                    DrawLine(Pen_Line, MX, ypt, currentX + a + cs.Width, ypt);
                                }
                                if (child2.Shape == LadderUnitModel.Shapes.VerticalLineWithArch)
                                {
                                    RectangleF rect = new RectangleF(mx, yy2 + cs.Height, MX - mx, cs.Height);
                                    float num = 45; /// 弧的角度
                                    // Two 90-degree arcs, one facing right and one facing left,
                                    // form the pair of brackets of a coil.
                                    DrawArch(Pen_Line, rect, -num, num * 2);
                                    DrawArch(Pen_Line, rect, -num + 180, num * 2);
                                }
                            }
                            break;
                        case LadderUnitModel.Shapes.HorizontalLineWithWord:
                            // The box spans the full row height eh, which was grown earlier to fit
                            // the wrapped text. st holds the text built from the row's unit at
                            // xmax.
                            DrawRect(Pen_Line, xx2 + Margin_Rect, yy2, xxw - Margin_Rect, eh);
                            DrawText(st, Enum_PrintFont.Menu_4, new RectangleF(xx2 + Margin_Rect, yy2, xxw - Margin_Rect, eh), StringFormat_TrimmingWord, out rw, out rs);
                            break;
                        case LadderUnitModel.Shapes.VerticalLine:
                        case LadderUnitModel.Shapes.EmptyUnit:
                            DrawLine(Pen_Line, xx2, ypt, xx2 + cs.Width, ypt);
                            break;
                    }
                    // These are the small symbols drawn between the contact bars. AND_LOAD gets
                    // both a slash and a bar, drawn on top of each other.
                    switch (child2?.Type)
                    {
                        case LadderUnitModel.Types.AND_LDP:
                            down = "↑"; break;
                        case LadderUnitModel.Types.AND_LDF:
                            down = "↓"; break;
                        case LadderUnitModel.Types.ANDB_LD:
                        case LadderUnitModel.Types.ORB_LD:
                            down = "|"; break;
                        case LadderUnitModel.Types.SET:
                            down = "S"; break;
                        case LadderUnitModel.Types.SETI:
                            down = "SI"; break;
                        case LadderUnitModel.Types.RST:
                            down = "R"; break;
                        case LadderUnitModel.Types.RSTI:
                            down = "RI"; break;
                        case LadderUnitModel.Types.WCMP_E:
                            down = "W=";  break;
                        case LadderUnitModel.Types.WCMP_NE:
                            down = "W<>"; break;
                        case LadderUnitModel.Types.WCMP_GE:
                            down = "W>=" ; break;
                        case LadderUnitModel.Types.WCMP_LE:
                            down = "W<=" ; break;
                        case LadderUnitModel.Types.WCMP_G:
                            down = "W>" ; break;
                        case LadderUnitModel.Types.WCMP_L:
                            down = "W<"; break;
                        case LadderUnitModel.Types.DCMP_E:
                            down = "D=" ; break;
                        case LadderUnitModel.Types.DCMP_NE:
                            down = "D<>" ; break;
                        case LadderUnitModel.Types.DCMP_GE:
                            down = "D>=" ; break;
                        case LadderUnitModel.Types.DCMP_LE:
                            down = "D<=" ; break;
                        case LadderUnitModel.Types.DCMP_G:
                            down = "D>" ; break;
                        case LadderUnitModel.Types.DCMP_L:
                            down = "D<" ; break;
                        case LadderUnitModel.Types.FCMP_E:
                            down = "F=" ; break;
                        case LadderUnitModel.Types.FCMP_NE:
                            down = "F<>" ; break;
                        case LadderUnitModel.Types.FCMP_GE:
                            down = "F>=" ; break;
                        case LadderUnitModel.Types.FCMP_LE:
                            down = "F<=" ; break;
                        case LadderUnitModel.Types.FCMP_G:
                            down = "F>" ; break;
                        case LadderUnitModel.Types.FCMP_L:
                            down = "F<"; break;
                        case LadderUnitModel.Types.AND_NOT:
                        case LadderUnitModel.Types.INV:
                            down = "/" ; break;
                        case LadderUnitModel.Types.AND_RP:
                            down = "↑" ; break;
                        case LadderUnitModel.Types.AND_RF:
                            down = "↓" ; break;
                        case LadderUnitModel.Types.AND_LOAD:
                            down = "/"; up = "|"; break;
                    }

                    // These three symbols are drawn in a bold font at twice the size, straight
                    // onto graphics, and are skipped during a measuring pass because they bypass
                    // DrawText.
                    switch (child2?.Type)
                    {
                        case LadderUnitModel.Types.AND_RP:
                        case LadderUnitModel.Types.AND_RF:
                        case LadderUnitModel.Types.INV:
                            Font font = null;
                            Brush brush = null;
                            ftset.GetValue(Enum_PrintFont.Menu_4, out font, out brush);
                            Font f2 = new Font(font.FontFamily, font.Size * 2, FontStyle.Bold);
                            Brush b3 = brush;
                            if (!ismeasuring)
                                graphics.DrawString(down, f2, b3, new RectangleF(mx, yy2 + cs.Height / 2, MX - mx + 4, cs.Height * 2 + 4), StringFormat_Center);
                            break;
                        default:
                            // up and down share the same rectangle, so when both are set they
                            // overlap in the centre of the cell.
                            if (up != null) DrawText(up, Enum_PrintFont.Menu_4, new RectangleF(mx, yy2 + cs.Height, MX - mx, cs.Height), StringFormat_Center, out rw, out rs);
                            if (down != null) DrawText(down, Enum_PrintFont.Menu_4, new RectangleF(mx, yy2 + cs.Height, MX - mx, cs.Height), StringFormat_Center, out rw, out rs);
                            break;
                    }

                    if (child2 != null && child2.IsPLSTable && plsUnits.Contains(child2))
                    {
                        // The reference gives the unit's number in the appendix. When the
                        // contents list the unit, the page of its appendix entry is shown instead.
                        int i = plsUnits.IndexOf(child2);
                        // The appendix number is the unit's zero-based position in plsUnits, the
                        // list gathered before printing.
                        string ss = string.Format("详见附录#{0}", i);
                        MenuLabel lb = labels.FirstOrDefault(l => l.DataContext == child2);
                        // The page form is used only when a matching label has a page above 0.
                        // Otherwise the appendix number stays.
                        if (lb != null && lb.Page > 0)
                            ss = string.Format("详见第{0}页", lb.Page);
                        DrawText(ss, Enum_PrintFont.Menu_4, new RectangleF(xx2 + Margin_Rect, yy2 + eh - cs.Height, xxw - Margin_Rect, cs.Height), StringFormat_TrimmingWord, out rw, out rs);
                    }

                    // 横向迭代
                    a += xxw;
                }

                // 纵向迭代
                b2 += eh;

                // This is the second pass over the same columns. It draws the comments measured
                // earlier into the band of height cch below the boxes, with the same widths and
                // alignment.
                if (ldset.IsCommentVisible)
                {
                    a = 0;
                    for (int xx = sx; xx <= falseH; xx++)
                    {
                        if (xx > w && xx < xmax) xx = xmax;
                        LadderUnitModel child2 = nw.GetChild(xx, yy);
                        float xw = currentX + a;
                        float yw = currentY + b2;
                        float xxw;
                        if (child2 != null && child2.Shape == LadderUnitModel.Shapes.HorizontalLineWithWord)
                            xxw = cs.Width * 2;
                        else
                            xxw = cs.Width;
                        if (xx == xmax) xxw = clip.Right - xw; //  元素右端顶格
                        if (child2 != null)
                        {
                            StringFormat sf = child2.Shape == LadderUnitModel.Shapes.HorizontalLineWithWord || child2.Shape == LadderUnitModel.Shapes.VerticalLineWithArch ? StringFormat_Right : StringFormat_Default;
                            StringBuilder sb = new StringBuilder();
                            foreach (ValueModel item in child2.CommentableChildren)
                            {
                                if (!string.IsNullOrEmpty(item.Comment))
                                    if (child2.Children.Count() == 1)
                                        sb.Append(item.Comment);
                                    else
                                        sb.Append(string.Format("{0}:{1} ", item.ShowText, item.Comment));
                            }
                            string ss = sb.ToString();
                            DrawText(ss, Enum_PrintFont.Menu_3, new RectangleF(xw, yw, xxw, clip.Height), sf, out rw, out rs);
                        }
                        a += xxw;
                    }
                    b2 += cch;
                }
                // The bottom margin matches the top one, so the next row's upward lines meet this
                // row's downward lines.
                b2 += Margin_Rect;

                isfirst = false;
            }
            // currentY moves by the total height of the rows drawn, including rows finished before
            // a page break.
            currentY += b2;
        }

        protected void HandleUnitDemo()
        {
            // Draws a fixed sample row: a contact labelled X0 at the left, a wire, and a coil
            // labelled Y0 pinned to the right edge. It uses the same cell sizes as HandleUnit.
            Font f = null;
            Brush b = null;
            RectangleF clip = GetRemainCilp();
            ftset.GetValue(Enum_PrintFont.Menu_4, out f, out b);
            SizeF cs = measureGraphics.MeasureString("-K2147483648", f, printarea.Size, StringFormat_Default);
            SizeF rs = new SizeF();
            float ew = cs.Width;
            float eh = cs.Height * 3;
            float a = 0, b2 = 0;

            float x = this.currentX + a;
            float y = this.currentY + b2;
            float yp = y + cs.Height * 1.5f;
            int w;
            float mx = x + cs.Width / 3;
            float MX = mx + cs.Width / 3;
            DrawText("X0", Enum_PrintFont.Menu_4, new RectangleF(x, y, cs.Width, cs.Height), StringFormat_Center, out w, out rs);
            DrawLine(Pen_Line, x, yp, mx, yp);
            DrawLine(Pen_Line, mx, y + cs.Height, mx, y + cs.Height * 2);
            DrawLine(Pen_Line, MX, y + cs.Height, MX, y + cs.Height * 2);
            DrawLine(Pen_Line, MX, yp, this.currentX + a + cs.Width, yp);
            a += ew;
            x += ew;

            // As in HandleUnit's output column, the wire runs to just past where the right-pinned
            // coil starts.
            DrawLine(Pen_Line, x, yp, clip.Right - ew + Margin_Rect, yp);
            x = clip.Right - ew;
            a = x - this.currentX;
            float mx2 = x + cs.Width / 3;
            float MX2 = mx2 + cs.Width / 3;
            DrawText("Y0", Enum_PrintFont.Menu_4, new RectangleF(x, y, cs.Width, cs.Height), StringFormat_Center, out w, out rs);
            DrawLine(Pen_Line, x, yp, mx2, yp);
            RectangleF rect = new RectangleF(mx2, y + cs.Height, MX2 - mx2, cs.Height);
            float num = 45; /// 弧的角度
            DrawArch(Pen_Line, rect, -num, num * 2);
            DrawArch(Pen_Line, rect, -num + 180, num * 2);
            // Only the three-line row height is added; unlike HandleUnit, no margins are added.
            this.currentY += eh;
        }

        protected void HandleUnitBegin()
        {
            // A new block starts at CursorY and takes in following rows for as long as the current
            // row contains a vertical line, since such a line joins it to the next row.
            LadderNetworkModel nw = status.Network;
            int sy = status.CursorY;
            int ey = sy;
            // Example: if rows 4 and 5 contain vertical lines and row 6 does not, ey moves from 4
            // to 6 and stops, so rows 4 to 6 print together.
            for (;ey + 1 < nw.RowCount && nw.GetVLineRangeY(ey, ey).FirstOrDefault() != null; ey++) { }
            HandleUnit(0, sy, GlobalSetting.LadderXCapacity - 1, ey, null);
            // The cursor moves past the whole block, even if HandleUnit stopped early at a page
            // end; those rows are then resumed through the continue state.
            status.CursorY = ey + 1;
        }

        protected void HandleUnitContinue()
        {
            LadderNetworkModel nw = status.Network;
            int sy = status.ContinueY;
            int ey = sy;
            // The queue head is only a boundary here, so the block stops before the row where the
            // next queued continuation begins. It is read with Peek and left in the queue.
            SamPrintContinueLine pcl = (status.ContinueLine != null && continueLines.Count() > 0) ? continueLines.Peek() : null;
            status.IsUnitContinue = false;
            // Only vertical lines at or right of the resume column extend the block, because
            // columns to the left were already printed. The break runs before ey increments: with
            // sy = 3 and a queued continuation at row 5, the block is rows 3 to 4.
            for (; ey + 1 < nw.RowCount &&
                nw.GetVLineRangeY(ey, ey).FirstOrDefault(u => u.X >= status.ContinueX) != null; ey++)
                if (pcl != null && ey + 1 >= pcl.Y) break;
            // Passing status.ContinueLine keeps the incoming arrow and the one-cell indent when
            // the page break happened inside a continued row.
            HandleUnit(status.ContinueX, sy, GlobalSetting.LadderXCapacity - 1, ey, status.ContinueLine);
        }

        protected void HandleUnitNext()
        {
            LadderNetworkModel nw = status.Network;
            // Continuations are processed in the order they were queued, which is also the order
            // of their IDs.
            SamPrintContinueLine pcl = continueLines.Dequeue();
            SamPrintContinueLine pcl2 = continueLines.Count() > 0 ? continueLines.Peek() : null;
            int sy = pcl.Y;
            int ey = sy;
            // The block grows through rows joined by vertical lines at or right of the cut column,
            // and stops before the row of the next queued continuation.
            for (; ey + 1 < nw.RowCount &&
                nw.GetVLineRangeY(ey, ey).FirstOrDefault(u => u.X >= pcl.X) != null; ey++)
                if (pcl2 != null && ey + 1 >= pcl2.Y) break;
            // Drawing restarts at the cut column, and passing pcl makes HandleUnit draw the
            // matching incoming "*ID" arrow on row pcl.Y.
            HandleUnit(pcl.X, sy, GlobalSetting.LadderXCapacity - 1, ey, pcl);
        }
        #endregion
    }
}
