/*
 * Converts one row range of a source ladder into a target ladder network. The diagram's Initialize
 * sets the range, the description and any comment lines inside it. Convert copies rows in order,
 * turning comment rows into line comments and every other row into units plus HLINE and VLINE
 * elements at the same columns. ConvertUnit chooses between a plain horizontal line, a remap
 * registered for the instruction name and the project's fallback conversion, and pads rows whose
 * unit sits in the last source column.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using SolmeLin.Utility.Files.XD;
using SolmeLin.Core.Models;
using SolmeLin.Global;

namespace SolmeLin.Core.Models.Converts.XD
{
    public class XDConvertNetwork
    {
        private XDConvertDiagram parent;
        /// <summary>
        /// Both count source rows, including any comment rows listed in linecmts.
        /// </summary>
        private int rowstart, rowcount;
        private List<XDLineComment> linecmts;
        private LadderNetworkModel target;
        private string comment;

        public XDConvertNetwork(XDConvertDiagram _parent, int _rowstart, int _rowcount)
        {
            parent = _parent;
            rowstart = _rowstart;
            rowcount = _rowcount;
            target = null;
            comment = string.Empty;
            linecmts = new List<XDLineComment>();
        }

        public XDConvertDiagram Parent { get { return parent; } }

        public int RowStart { get { return rowstart; } set { rowstart = value; } }

        public int RowCount { get { return rowcount; } set { rowcount = value; } }

        public IList<XDLineComment> LineCmts { get { return linecmts; } }

        public LadderNetworkModel Target { get { return target; } set { target = value; } }

        public string Comment { get { return comment; } set { comment = value; } }

        public void Convert()
        {
            if (target == null) return;
            XDLadder origin = parent.Origin;
            int x, y;
            int dy = 0;
            int ci = 0;
            LadderLineComment cmt = null;
            StringBuilder sb = null;
            // Comment rows become line comments rather than rows, so the target has that many
            // fewer rows; dy counts target rows and skips comment rows.
            target.RowCount = rowcount - linecmts.Count();
            target.Description = comment;
            for (y = rowstart; y < rowstart + rowcount; y++)
            {
                // linecmts must be ordered by Y. Consecutive comment rows merge into one line
                // comment at the current dy, joined by newlines.
                if (ci < linecmts.Count() && linecmts[ci].Y == y)
                {
                    if (cmt == null) cmt = new LadderLineComment(target) { Y = dy };
                    if (sb == null) sb = new StringBuilder();
                    if (sb.Length > 0) sb.Append('\n');
                    sb.Append(linecmts[ci++].Comment);
                    continue;
                }
                // A pending comment is attached before the first non-comment row after it, or
                // after the loop if the range ends first.
                if (cmt != null && sb != null)
                {
                    cmt.Text = sb.ToString();
                    target.AddLC(cmt);
                    cmt = null;
                    sb = null;
                }

                for (x = 0; x < origin.Width; x++)
                {
                    XDUnit block = origin.Children[x, y];
                    XDUnit vline = origin.VLines[x, y];

                    if (block != null)
                    {
                        // A group marker ends the row: its remaining columns, including a vertical
                        // line in the marker's own column, are not copied.
                        if (block.InstName.Equals("GROUP") || block.InstName.Equals("GROUPE"))
                        {
                            break;
                        }
                        ConvertUnit(block, x, dy);
                    }
                    if (vline != null)
                    {
                        target.Add(new LadderUnitModel(target, LadderUnitModel.Types.VLINE) { X = x, Y = dy });
                    }
                }
                dy++;
            }
            if (cmt != null && sb != null)
            {
                cmt.Text = sb.ToString();
                target.AddLC(cmt);
            }
        }

        protected void ConvertUnit(XDUnit unit, int x, int y)
        {
            XDLadder origin = parent.Origin;
            XDUnitRemap remap = null;
            // A unit in the last source column is placed in the target's last column. For example,
            // with a width of 10 and a capacity of 12, a unit at x 9 goes to 11 and HLINEs fill
            // columns 9 and 10.
            int maxx = x == origin.Width - 1 ? GlobalSetting.LadderXCapacity - 1 : x;
            if (unit.InstName.Equals("HLINE"))
            {
                target.Add(new LadderUnitModel(target, LadderUnitModel.Types.HLINE) { X = x, Y = y });
            }
            else if (XDConvertProject.UnitRemaps.TryGetValue(unit.InstName, out remap))
            {
                // remap stays null when no remap is registered for the name, so the IsLineOccupied
                // check below applies only to registered remaps.
                target.Add(remap.Convert(parent.Parent, unit, target, maxx, y));
            }
            else
            {
                target.Add(parent.Parent.ConvertA(unit, target, maxx, y));
            }
            if (remap?.IsLineOccupied == true)
            {
                // For a remap that occupies its whole row, fills every column except the last with
                // HLINEs.
                for (int _x = 0; _x < GlobalSetting.LadderXCapacity - 1; _x++)
                {
                    target.Add(new LadderUnitModel(target, LadderUnitModel.Types.HLINE) { X = _x, Y = y});
                }
            }
            if (x == origin.Width - 1)
            {
                for (int _x = x; _x < maxx; _x++)
                {
                    target.Add(new LadderUnitModel(target, LadderUnitModel.Types.HLINE) { X = _x, Y = y });
                }
            }
        }
    }
}
