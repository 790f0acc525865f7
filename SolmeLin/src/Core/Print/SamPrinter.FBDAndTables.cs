/*
 * Paginated print handlers for function block diagram networks and for the Modbus, register alias,
 * element initialisation and pulse table sections. Each handler performs one step of a section,
 * keeps its indices and flags in status, and draws at the shared currentX/currentY cursor. When
 * something does not fit, the handler calls HandlePageEnd and leaves status so that the same step
 * runs again on the next page. FBD rows are printed in vertically connected blocks: a wire cut by
 * the page width is queued in continueLines and later printed from its column by HandleFBDNext,
 * and a block cut by the page height resumes through HandleFBDContinue. Table sections share
 * tableColumnTexts and tableColumnWidths, so an init or title step must set the widths before any
 * rows are drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using SolmeLin.Core.Models;
using static SolmeLin.Core.Models.ValueModel;
using SolmeLin.Device;
using SolmeLin.Utility;
using SolmeLin.Properties;

namespace SolmeLin.Core.Print
{
    public partial class SamPrinter : IDisposable
    {
        /// <summary>
        /// Draws rows sy..ey and columns sx..ex of the FBD grid as equal cells. Each cell is sized
        /// to the measured width and height of "-K2147483648" in the Menu_4 font, so the widest
        /// value label fits. When pcl is given, a first cell is reserved for the incoming
        /// continuation arrow or for the left link values of column sx. A row that would pass the
        /// remaining clip height passes its resume point to UnitContinue and ends the page. A row
        /// that is too wide is cut at its last fitting column, which gets an outgoing arrow and may
        /// queue a new continuation line.
        /// </summary>
        protected void HandleFBD(int sx, int sy, int ex, int ey, SamPrintContinueLine pcl)
        {
            var fbdn = status.FBDNetwork;
            Font font = null;
            Brush brush = null;
            // clip is the space still left on the page; the height and width checks below use it,
            // not printarea.
            RectangleF clip = GetRemainCilp();
            ftset.GetValue(Enum_PrintFont.Menu_4, out font, out brush);

            var ssize = measureGraphics.MeasureString("-K2147483648", font, printarea.Size, StringFormat_Default);
            SizeF asize = new SizeF();

            float w = ssize.Width;
            float h = ssize.Height;
            float cx = 0;
            float cy = 0;
            int k;

            // A continuation segment starts one row above its continuation row. This matches the
            // callers, which end the previous block at npcl.Y - 2, so the next block begins at
            // npcl.Y - 1.
            if (pcl != null && sy == pcl.Y)
                sy--;
            for (int i = sy; i <= ey; i++)
            {
                // The height check runs before each row; the row index i and column sx go to
                // UnitContinue together with pcl, and the page ends without drawing this row.
                if (cy + h > clip.Height)
                {
                    status.UnitContinue(sx, i, pcl);
                    HandlePageEnd();
                    break;
                }
                SamPrintContinueLine pcl0 = null;
                // sy0 is the top of this row in page coordinates.
                float sy0 = currentY + cy; 
                // Scans from the right edge for ci, the last column in this row that has something
                // to draw. That can be a unit, a vertical line reaching the row from above (row i
                // - 1) or below, or a Right-shaped unit just to the left. If nothing is found, ci
                // ends at sx - 1, no cells are drawn and only cy advances.
                int ci = ex;
                for (; ci >= sx; ci--)
                {
                    FBDUnitModel u = fbdn.GetChild(ci, i);
                    FBDUnitModel ul = fbdn.GetChild(ci - 1, i);
                    FBDVLineModel vu = fbdn.GetVLine(ci, i - 1);
                    FBDVLineModel vd = fbdn.GetVLine(ci, i);
                    if (u != null || vu != null || vd != null ||
                        (ul != null && ul.Type.Shape == Enum_FBDUnitShape.Right))
                        break;
                }
                // ecx is the cut column. By default it is one past ci, so the drawing loop, which
                // stops at ci, never reaches it.
                int ecx = ci + 1;

                cx = 0;
                // The reserved arrow cell counts against the page width.
                if (pcl != null)
                    cx += w;
                for (int j = sx; j <= ci; j++, cx += w)
                {
                    // Example: clip width 1000, w 120 and pcl set, so cx starts at 120. At j = sx
                    // + 6, cx is 840 and 960 fits; at j = sx + 7, cx is 960 and 1080 > 1000, so
                    // ecx becomes sx + 6 and that cell is drawn as the arrow.
                    if (cx + w > clip.Width)
                    {
                        ecx = j - 1;
                        var uc = fbdn.GetChild(ecx, i);
                        // A continuation opens only when the unit in the cut cell takes a left
                        // link from ecx - 1 that is route-occupied, or is itself a Left-shaped
                        // wire. Otherwise the row is cut with no arrow and the cut cell stays
                        // empty.
                        if (uc != null && uc.IsLinkLeft(ecx - 1, i) &&
                            ((uc.GetLinkLeft(ecx - 1, i)?.IsRouteOccupied ?? false) || uc.Type.Shape == Enum_FBDUnitShape.Left))
                            pcl0 = new SamPrintContinueLine(++continueLineCount, ecx, i);
                        if (pcl0 == null) break;
                        continueLines.Enqueue(pcl0);
                        break;
                    }
                }

                cx = 0;
                if (pcl != null)
                {
                    // On the continuation row, the reserved cell shows the incoming wire: a line
                    // of Length_Arrow_FBD ending at the cell's right edge, two chevrons
                    // Span_Arrow_FBD apart starting at that edge, and the label *ID to the left of
                    // the line.
                    if (i == pcl.Y)
                    {
                        float my = sy0 + h / 2.0f;
                        float px = currentX + cx + w;
                        float px2 = px + Span_Arrow_FBD;
                        float py2 = my - Size_Arrow_FBD;
                        float py3 = my + Size_Arrow_FBD;
                        DrawLine(Pen_Line, px - Length_Arrow_FBD, my, px, my);
                        DrawLine(Pen_Line, px, py2, px + Size_Arrow_FBD, my);
                        DrawLine(Pen_Line, px, py3, px + Size_Arrow_FBD, my);
                        DrawLine(Pen_Line, px2, py2, px2 + Size_Arrow_FBD, my);
                        DrawLine(Pen_Line, px2, py3, px2 + Size_Arrow_FBD, my);
                        DrawText(
                            string.Format("*{0}", pcl.ID),
                            Enum_PrintFont.Menu_4,
                            new RectangleF(currentX + cx, currentY + cy, w - Length_Arrow_FBD, h),
                            StringFormat_Center,
                            out k,
                            out asize);
                    }
                    else
                    {
                        // On the other rows of the segment, the reserved cell shows the value
                        // linked into the left side of the unit at column sx, because its source
                        // column is not on this page.
                        FBDUnitModel u = fbdn.GetChild(sx, i);
                        FBDValueModel value = u?.GetLinkLeft(sx - 1, i);
                        if (value != null)
                        {
                            DrawText(
                                value.Text,
                                Enum_PrintFont.Menu_4,
                                new RectangleF(currentX + cx, sy0, w, h),
                                StringFormat_Right,
                                out k,
                                out asize);
                        }
                    }
                    cx += w;
                }

                // Cells are drawn left to right, and cx carries on after the reserved cell when
                // pcl is set.
                for (int j = sx; j <= ci; j++)
                {
                    float csx = currentX + cx;
                    float csy = sy0 + h / 2.0f;
                    string text_name = null;
                    string text_l = null;
                    string text_r = null;

                    // The cut cell holds the outgoing arrow instead of its content. The second
                    // chevron's tip falls at csx + Length_Arrow_FBD, the end of the line, and the
                    // *ID label fills the rest of the cell.
                    if (j == ecx)
                    {
                        if (pcl0 != null)
                        {
                            float psx = csx + Length_Arrow_FBD - Size_Arrow_FBD - Span_Arrow_FBD;
                            float psx2 = psx + Span_Arrow_FBD;
                            float psy2 = csy - Size_Arrow_FBD;
                            float psy3 = csy + Size_Arrow_FBD;
                            DrawLine(Pen_Line, csx, csy, csx + Length_Arrow_FBD, csy);
                            DrawLine(Pen_Line, psx, psy2, psx + Size_Arrow_FBD, csy);
                            DrawLine(Pen_Line, psx, psy3, psx + Size_Arrow_FBD, csy);
                            DrawLine(Pen_Line, psx2, psy2, psx2 + Size_Arrow_FBD, csy);
                            DrawLine(Pen_Line, psx2, psy3, psx2 + Size_Arrow_FBD, csy);
                            DrawText(
                                string.Format("*{0}", pcl0.ID),
                                Enum_PrintFont.Menu_4,
                                new RectangleF(
                                    csx + Length_Arrow_FBD,
                                    sy0,
                                    w - Length_Arrow_FBD,
                                    h),
                                StringFormat_Center,
                                out k,
                                out asize);
                        }
                    }
                    else
                    {
                        FBDUnitModel u = fbdn.GetChild(j, i);
                        FBDVLineModel vmu = fbdn.GetVLine(j, i - 1);
                        FBDVLineModel vmd = fbdn.GetVLine(j, i);
                        // Vertical lines sit on the right edge of column j. The one stored at row
                        // i - 1 covers the upper half of the cell and the one at row i covers the
                        // lower half, so together they join row i to its neighbours.
                        if (vmu != null)
                            DrawLine(Pen_Line, csx + w, sy0, csx + w, csy);
                        if (vmd != null)
                            DrawLine(Pen_Line, csx + w, csy, csx + w, sy0 + h);
                        switch (u?.Type?.Shape)
                        {
                            // Left-shaped units are plain wires running across the whole cell.
                            case Enum_FBDUnitShape.Left:
                                {
                                    DrawLine(Pen_Line, csx, csy, csx + w, csy);
                                    break;
                                }
                            // Column units span three rows, chosen by i - u.Y: row 0 shows the
                            // Children[2] text, row 1 the contact with its leads and symbol, and
                            // row 2 the Children[3] text.
                            case Enum_FBDUnitShape.Column:
                                {
                                    // x0 and x1 split the cell into thirds, and the contact takes
                                    // the middle third.
                                    float x0 = csx + w / 3.0f;
                                    float x1 = x0 + w / 3.0f;
                                    switch (i - u.Y)
                                    {
                                        case 0:
                                            if (u.Children.Count() > 2)
                                                text_name = u.Children[2].Text;
                                            break;
                                        case 1:
                                            // The symbol is printed centred over the contact;
                                            // types not listed here draw no symbol.
                                            switch (u.Type.E)
                                            {
                                                case Enum_FBDUnitType.BigGreater:
                                                    text_name = "/";
                                                    break;
                                                case Enum_FBDUnitType.BigEqual:
                                                    text_name = "|";
                                                    break;
                                                case Enum_FBDUnitType.BigUnEqual:
                                                    text_name = "/|";
                                                    break;
                                                case Enum_FBDUnitType.Up:
                                                    text_name = "↑";
                                                    break;
                                                case Enum_FBDUnitType.Down:
                                                    text_name = "↓";
                                                    break;
                                                case Enum_FBDUnitType.Touch:
                                                    text_name = "|";
                                                    break;
                                                case Enum_FBDUnitType.Empty:
                                                    text_name = "S";
                                                    break;
                                                case Enum_FBDUnitType.Backoff:
                                                    text_name = "R";
                                                    break;
                                                case Enum_FBDUnitType.EmptyI:
                                                    text_name = "SI";
                                                    break;
                                                case Enum_FBDUnitType.BackoffI:
                                                    text_name = "RI";
                                                    break;
                                            }
                                            DrawLine(Pen_Line, csx, csy, x0, csy);
                                            // These types draw two 90-degree arcs between x0 and
                                            // x1 instead of two bars, and they get no right-hand
                                            // lead.
                                            if (u.Type.E == Enum_FBDUnitType.RStrigger ||
                                                u.Type.E == Enum_FBDUnitType.Empty ||
                                                u.Type.E == Enum_FBDUnitType.Backoff ||
                                                u.Type.E == Enum_FBDUnitType.Touch ||
                                                u.Type.E == Enum_FBDUnitType.EmptyI ||
                                                u.Type.E == Enum_FBDUnitType.BackoffI)
                                            {
                                                var t_rect = new RectangleF(x0, sy0, x1 - x0, h);
                                                DrawArch(Pen_Line, t_rect, -45, 45 * 2);
                                                DrawArch(Pen_Line, t_rect, -45 + 180, 45 * 2);
                                            }
                                            else
                                            {
                                                DrawLine(Pen_Line, x0, sy0, x0, sy0 + h);
                                                DrawLine(Pen_Line, x1, sy0, x1, sy0 + h);
                                                DrawLine(Pen_Line, x1, csy, csx + w, csy);
                                            }
                                            break;
                                        case 2:
                                            if (u.Children.Count() > 3)
                                                text_name = u.Children[3].Text;
                                            break;
                                    }
                                    break;
                                }
                            // Right-shaped units are boxes of Width by Height cells. Borders are
                            // inset by Margin_Rect only on the outer columns, so inner columns
                            // draw the top and bottom edges across the full cell and the box reads
                            // as one rectangle.
                            case Enum_FBDUnitShape.Right:
                                {
                                    float lx = csx + Margin_Rect;
                                    float rx = csx + w - Margin_Rect;
                                    if (j == u.X)
                                        DrawLine(Pen_Line, lx, sy0, lx, sy0 + h);
                                    if (j == u.X + u.Width - 1)
                                        DrawLine(Pen_Line, rx, sy0, rx, sy0 + h);
                                    if (i == u.Y)
                                        DrawLine(Pen_Line, j == u.X ? lx : csx, sy0, j == u.X + u.Width - 1 ? rx : csx + w, sy0);
                                    if (i == u.Y + u.Height - 1)
                                        DrawLine(Pen_Line, j == u.X ? lx : csx, sy0 + h, j == u.X + u.Width - 1 ? rx : csx + w, sy0 + h);
                                    // The type name goes in the top row at column u.X + u.Width /
                                    // 2, for example u.X + 1 for width 3 and u.X + 2 for width 4.
                                    if (i == u.Y && j == u.X + u.Width / 2)
                                        text_name = u.Type.Name;
                                    var vml = u.GetLinkLeft(j - 1, i);
                                    var vmr = u.GetLinkRight(j + 1, i);
                                    if (vml != null)
                                    {
                                        // Each linked pin gets a lead from the cell edge to the
                                        // box, and its format name is printed only for types where
                                        // IsBase is false.
                                        if (!u.Type.IsBase())
                                            text_l = vml.Format.Name;
                                        DrawLine(Pen_Line, csx, csy, lx, csy);
                                    }
                                    if (vmr != null)
                                    {
                                        if (!u.Type.IsBase())
                                            text_r = vmr.Format.Name;
                                        DrawLine(Pen_Line, rx, csy, csx + w, csy);
                                    }
                                    break;
                                }
                        }
                        // A link into the next column's unit that is not route-occupied is shown
                        // as a 2-unit stub with its value text right-aligned in this cell. This
                        // replaces any text_r set above.
                        var vmc = fbdn.GetChild(j + 1, i)?.GetLinkLeft(j, i);
                        if (vmc != null && !vmc.IsRouteOccupied)
                        {
                            DrawLine(Pen_Line, csx + w - 2, csy, csx + w, csy);
                            text_r = vmc.Text;
                        }
                    }

                    // Mirror case for the right link of the previous column's unit, shown at this
                    // cell's left edge. It also runs for the cut cell and replaces any text_l.
                    var vm = fbdn.GetChild(j - 1, i)?.GetLinkRight(j, i);
                    if (vm != null && !vm.IsRouteOccupied)
                    {
                        DrawLine(Pen_Line, csx, csy, csx + 2, csy);
                        text_l = vm.Text;
                    }
                    if (text_name != null)
                        DrawText(
                            text_name, 
                            Enum_PrintFont.Menu_4,
                            new RectangleF(csx, sy0, w, h),
                            StringFormat_Center,
                            out k,
                            out asize);
                    if (text_l != null)
                        DrawText(
                            text_l,
                            Enum_PrintFont.Menu_4,
                            new RectangleF(csx + Margin_Rect, sy0, w - Margin_Rect * 2.0f, h),
                            StringFormat_Default,
                            out k,
                            out asize);
                    if (text_r != null)
                        DrawText(
                            text_r,
                            Enum_PrintFont.Menu_4,
                            new RectangleF(csx + Margin_Rect, sy0, w - Margin_Rect * 2.0f, h),
                            StringFormat_Right,
                            out k,
                            out asize);
                    // The cut cell is the last one drawn on this row.
                    if (j == ecx)
                        break;
                    cx += w;
                }
                cy += h;
            }
            // currentY advances by the rows actually drawn, including when the loop ended on a
            // page break.
            currentY += cy;
        }
        /// <summary>
        /// Prints the block of rows that starts at CursorY, across the whole width. A row joins the
        /// next one while it has any vertical line or a unit reaching below it; for example, a
        /// Column unit at row 4 with height 3 keeps rows 4 to 6 together. CursorY then moves past
        /// the block.
        /// </summary>
        protected void HandleFBDBegin()
        {
            var fbdn = status.FBDNetwork;
            int si = status.CursorY;
            int ei = si;
            while (ei + 1 < fbdn.Height)
            {
                if (fbdn.GetVLineRange(0, ei, fbdn.Width, 1).FirstOrDefault() == null &&
                    fbdn.GetChildRange(0, ei, fbdn.Width, 1).FirstOrDefault(u => u.Y + u.Height - 1 > ei) == null)
                    break;
                ei++;
            }
            HandleFBD(0, si, fbdn.Width - 1, ei, null);
            status.CursorY = ei + 1;
        }
        /// <summary>
        /// Resumes a block cut by the page height from ContinueY and ContinueX, using the stored
        /// ContinueLine. The head of the queue is only considered when a ContinueLine is stored;
        /// the block then also stops before that line's rows, leaving them to HandleFBDNext.
        /// IsUnitContinue is cleared before printing.
        /// </summary>
        protected void HandleFBDContinue()
        {
            var fbdn = status.FBDNetwork;
            int si = status.ContinueY;
            int ei = si;
            SamPrintContinueLine pcl = status.ContinueLine != null && continueLines.Count() > 0 ? continueLines.Peek() : null;
            status.IsUnitContinue = false;
            while (ei + 1 < fbdn.Height)
            {
                if ((pcl != null && ei + 1 >= pcl.Y - 1) ||                                    //<- Already has pcl
                    (fbdn.GetVLineRange(0, ei, fbdn.Width, 1).FirstOrDefault() == null &&
                     fbdn.GetChildRange(0, ei, fbdn.Width, 1).FirstOrDefault(u => u.Y + u.Height - 1 > ei) == null)) 
                    break;
                ei++;
            }
            HandleFBD(status.ContinueX, si, fbdn.Width - 1, ei, status.ContinueLine);
        }
        /// <summary>
        /// Prints the segment for the oldest queued continuation line, from its column to the right
        /// edge, with the wire entering through the incoming arrow. It dequeues without checking,
        /// so at least one line must be queued. The block ends before the next queued line's start,
        /// so each continuation is printed as its own segment.
        /// </summary>
        protected void HandleFBDNext()
        {
            var fbdn = status.FBDNetwork;
            SamPrintContinueLine pcl = continueLines.Dequeue();
            SamPrintContinueLine npcl = continueLines.Count() > 0 ? continueLines.Peek() : null;
            int si = pcl.Y;
            int ei = si;
            while (ei + 1 < fbdn.Height)
            {
                if ((npcl != null && ei + 1 >= npcl.Y - 1) ||                                  //<- Already has npcl
                    (fbdn.GetVLineRange(0, ei, fbdn.Width, 1).FirstOrDefault() == null &&
                     fbdn.GetChildRange(0, ei, fbdn.Width, 1).FirstOrDefault(u => u.Y + u.Height - 1 > ei) == null))
                    break;
                ei++;
            }
            HandleFBD(pcl.X, si, fbdn.Width - 1, ei, pcl);
        }
        /// <summary>
        /// Prints one Modbus table line per call: ItemIndex 0 is the header, and ItemIndex n is
        /// child n - 1, labelled n - 1. A line that does not fit sets IsTableContinue and ends the
        /// page without advancing, so it is retried on the next page. A drawn line clears the flag
        /// and advances ItemIndex.
        /// </summary>
        protected void HandleModbus()
        {
            bool b = false;
            tableColumnTexts.Clear();
            if (status.ItemIndex == 0)
            {
                tableColumnTexts.Add(Resources.Modbus_Item_ID);
                tableColumnTexts.Add(Resources.Modbus_Slave_Station_Number);
                tableColumnTexts.Add(Resources.Modbus_Function_Code);
                tableColumnTexts.Add(Resources.Modbus_Slave_Register);
                tableColumnTexts.Add(Resources.Modbus_Slave_Length);
                tableColumnTexts.Add(Resources.Modbus_Master_Register);
                b = DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Modbus, StringFormat_Default, true);
            }
            else if (status.ItemIndex <= status.Modbus.Children.Count())
            {
                var item = status.Modbus.Children[status.ItemIndex - 1];
                tableColumnTexts.Add((status.ItemIndex - 1).ToString());
                tableColumnTexts.Add(item.SlaveID);
                tableColumnTexts.Add(item.HandleCode);
                tableColumnTexts.Add(item.SlaveRegister);
                tableColumnTexts.Add(item.SlaveCount);
                tableColumnTexts.Add(item.MasteRegister);
                b = DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Modbus, StringFormat_Default, status.IsTableContinue);
            }

            if (!b)
            {
                status.IsTableContinue = true;
                HandlePageEnd();
            }
            else
            {
                status.IsTableContinue = false;
                status.ItemIndex++;
            }
        }
        /// <summary>
        /// Takes the print width minus Margin_TableCeil on both sides of each of three columns and
        /// splits it 1:2:1. For example, wt = 800 gives 200, 400 and 200 for register, comment and
        /// alias.
        /// </summary>
        protected void HandleValueListInit()
        {
            float wt = printarea.Width - Margin_TableCeil * 3 * 2;
            tableColumnWidths.Clear();
            tableColumnWidths.Add(wt / 4.0f);
            tableColumnWidths.Add(wt / 2.0f);
            tableColumnWidths.Add(wt / 4.0f);

            status.ItemIndex = 0;
            status.SubIndex = 0;
            status.Phase = Enum_SamPrintStatus.ValueListTitle;
        }
        /// <summary>
        /// For the register base at ItemIndex, prints a heading and then the column header, with
        /// SubIndex as the step: 0 for the heading, 1 for the header. The heading step advances
        /// only through the callback given to HandleText. An out-of-range ItemIndex prints nothing.
        /// </summary>
        protected void HandleValueListTitle()
        {
            if (status.ItemIndex >= valueBases.Count())
                return;
            var vb = valueBases[status.ItemIndex];
            if (status.SubIndex == 0)
            {
                HandleText(
                    string.Format("{0} {1}", Resources.Register, vb), 
                    Enum_PrintFont.Menu_2, 
                    () => status.SubIndex = 1);
            }
            else if (status.SubIndex == 1)
            {
                tableColumnTexts.Clear();
                tableColumnTexts.Add(Resources.Register);
                tableColumnTexts.Add(Resources.Comment);
                tableColumnTexts.Add(Resources.Element_Alias);
                if (DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.RegAlias, StringFormat_Default, true))
                {
                    status.Phase = Enum_SamPrintStatus.ValueList;
                    // SubIndex is left one below the first register 0. HandleValueList never
                    // advances it, so it has to be stepped before each row is drawn.
                    status.SubIndex = -1;
                }
                else
                    HandlePageEnd();
            }
        }
        /// <summary>
        /// Prints the row for register number SubIndex of base vb. The number maps to a
        /// ValueManager slot as GetOffset(vb) + SubIndex - tr.Start; for example, offset 1000,
        /// range start 0 and SubIndex 10 give slot 1010. X, Y, XStation and YStation also try an
        /// extended range when the normal one misses. Numbers in neither range print nothing.
        /// </summary>
        protected void HandleValueList()
        {
            if (status.ItemIndex >= valueBases.Count())
                return;
            var vb = valueBases[status.ItemIndex];
            PLCDevice plc = parent.Device;
            var tr = plc.GetRange(vb);
            ValueInfo vi = null;
            int off = parent.ValueManager.GetOffset(vb);
            if (status.SubIndex >= tr.Start && status.SubIndex <= tr.End)
                vi = parent.ValueManager[(int)(off + status.SubIndex - tr.Start)];
            if (vi == null)
            {
                if (vb == Bases.X || vb == Bases.Y || vb == Bases.XStation || vb == Bases.YStation)
                {
                    tr = plc.GetRangeEx(vb);
                    off = parent.ValueManager.GetOffsetEx(vb);
                    if (status.SubIndex >= tr.Start && status.SubIndex <= tr.End)
                        vi = parent.ValueManager[(int)(off + status.SubIndex - tr.Start)];
                }
            }
            if (vi != null)
            {
                tableColumnTexts.Clear();
                tableColumnTexts.Add(vi.ListName);
                tableColumnTexts.Add(vi.Comment);
                tableColumnTexts.Add(vi.Alias);
                if (DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.RegAlias, StringFormat_Default, status.IsTableContinue))
                    status.IsTableContinue = false;
                else
                {
                    status.IsTableContinue = true;
                    // SubIndex is stepped back by one, so a single later advance lands on this
                    // register again and it is printed on the next page.
                    status.SubIndex--;
                    HandlePageEnd();
                }
            }
        }
        /// <summary>
        /// Takes a snapshot of the element initialisers and enters the title phase. If there are
        /// none, slset.ToNext(status) is called right after the phase is set, so the section is
        /// skipped.
        /// </summary>
        protected void HandleValueInitInit()
        {
            // Without the element-initialise window there is nothing to initialise.
            valueInitializers = eleinit?.Elements?.ToList() ?? new System.Collections.Generic.List<IElementInitializeModel>();
            status.Phase = Enum_SamPrintStatus.ValueInitTitle;
            status.ItemIndex = status.SubIndex = 0;
            if (valueInitializers.Count() == 0)
                slset.ToNext(status);
        }
        /// <summary>
        /// ItemIndex is the step here. At 0, the heading is printed and the HandleText callback
        /// moves it to 1. At 1, the column header is drawn, and ItemIndex is reset to 0 to serve as
        /// the first row index for HandleValueInit.
        /// </summary>
        protected void HandleValueInitTitle()
        {
            if (status.ItemIndex == 0)
            {
                HandleText(
                    Resources.MainWindow_Soft_Element_Init, 
                    Enum_PrintFont.Menu_2, 
                    () => status.ItemIndex = 1);
                return;
            }
            else if (status.ItemIndex == 1)
            {
                // The widths are replaced with three 150-wide columns, so rows drawn by
                // HandleValueInit depend on this step running first.
                tableColumnWidths.Clear();
                tableColumnTexts.Clear();
                tableColumnWidths.Add(150);
                tableColumnWidths.Add(150);
                tableColumnWidths.Add(150);
                tableColumnTexts.Add(Resources.Element);
                tableColumnTexts.Add(Resources.On_Off_Value);
                tableColumnTexts.Add(Resources.Data_Type);

                // If the header does not fit, the phase stays the same and the header is retried
                // on the next page.
                if (DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.RegAlias, StringFormat_Default, true))
                {
                    status.Phase = Enum_SamPrintStatus.ValueInit;
                    status.ItemIndex = 0;
                }
                else
                    HandlePageEnd();
            }
        }
        /// <summary>
        /// Prints one initialiser row per call, taking its type label from ShowTypes at
        /// SelectIndex. A row that does not fit keeps ItemIndex, sets IsTableContinue and ends the
        /// page.
        /// </summary>
        protected void HandleValueInit()
        {
            if (status.ItemIndex >= valueInitializers.Count())
                return;
            var vi = valueInitializers[status.ItemIndex];
            tableColumnTexts.Clear();
            tableColumnTexts.Add(vi.ShowName);
            tableColumnTexts.Add(vi.ShowValue);
            tableColumnTexts.Add(vi.ShowTypes[vi.SelectIndex]);
            if (DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.RegAlias, StringFormat_Default, status.IsTableContinue))
            {
                status.IsTableContinue = false;
                status.ItemIndex++;
            }
            else
            {
                status.IsTableContinue = true;
                HandlePageEnd();
            }
        }
        /// <summary>
        /// Resets both indices and enters the pulse table title phase.
        /// </summary>
        protected void HandlePlsTableInit()
        {
            status.Phase = Enum_SamPrintStatus.PlsTableTitle;
            status.ItemIndex = 0;
            status.SubIndex = 0;
        }

        /// <summary>
        /// Prints the heading for the pulse unit at ItemIndex as "# index : description", with an
        /// ECAM unit's CAM type added in parentheses. Once the heading is printed, the callback
        /// switches to PlsTable with SubIndex 0. An out-of-range ItemIndex prints nothing.
        /// </summary>
        protected void HandlePlsTableTitle()
        {
            if (status.ItemIndex >= plsUnits.Count())
                return;
            LadderUnitModel plsm = plsUnits[status.ItemIndex];
            string str = string.Format("# {0} : {1}", status.ItemIndex, plsm.Format.Describe);
            if (plsm is ECAMModel)
            {
                switch (((ECAMModel)plsm).CAMType)
                {
                    case ECAMModel.CAMTypes.General:
                        str += string.Format("({0})", Resources.ECAM_Custom);
                        break;
                    case ECAMModel.CAMTypes.Static:
                        str += string.Format("({0})", Resources.ECAM_Catch);
                        break;
                    case ECAMModel.CAMTypes.Flying:
                        str += string.Format("({0})", Resources.ECAM_Fly);
                        break;
                }
            }
            HandleText(str, Enum_PrintFont.Menu_2, () => 
            {
                status.Phase = Enum_SamPrintStatus.PlsTable;
                status.SubIndex = 0;
            });
        }
    }
}
