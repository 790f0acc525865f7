/*
 * Splits one source ladder diagram into networks and converts each into a target ladder. The
 * constructor runs Initialize, which walks the comment lines and the GROUP and GROUPE markers in
 * column 0 to set each XDConvertNetwork's row range, description and embedded line comments.
 * Convert runs once Target is set: it pairs the i-th network with the i-th target network, adding
 * target networks when there are too few.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using SolmeLin.Utility.Files.XD;

namespace SolmeLin.Core.Models.Converts.XD
{
    public class XDConvertDiagram
    {
        private XDConvertProject parent;
        private XDLadder origin;
        private List<XDConvertNetwork> children;
        private LadderDiagramModel target;

        public XDConvertDiagram(XDConvertProject _parent, XDLadder _origin)
        {
            parent = _parent;
            origin = _origin;
            children = new List<XDConvertNetwork>();
            Initialize();
        }

        // 所属的项目
        public XDConvertProject Parent { get { return parent; } }

        // 源梯图程序
        public XDLadder Origin { get { return origin; } }

        // 包含的子梯级
        public IList<XDConvertNetwork> Children { get { return children; } }

        // 目标梯图程序
        public LadderDiagramModel Target { get { return target; } set { target = value; } }

        /// <summary>
        /// 初始化子梯级
        /// </summary>
        protected void Initialize()
        {
            // yesy indexes the first comment line of the current run, with -1 standing for a
            // virtual line above the diagram; ym is the line after the run; gf is the GROUP
            // nesting depth.
            int yesy = -1, ym = 0, gf = 0;
            XDConvertNetwork active = null;
            for (; yesy < origin.Lines.Count(); yesy = ym)
            {
                // The virtual comment at Y = -1 lets the rows before the first real comment form a
                // network of their own.
                XDLineComment src = yesy >= 0 ? origin.Lines[yesy] : new XDLineComment(origin){ Y = -1};
                XDLineComment cmt = src, end = null;
                ym = yesy + 1;
                // Extends the run while each comment sits on the row right after the previous one;
                // Lines must be ordered by Y.
                for (; ym < origin.Lines.Count(); ym++)
                {
                    end = origin.Lines[ym];
                    if (end.Y > cmt.Y + 1)
                    {
                        break;
                    }
                    cmt = end;
                }
                // Example with comments on rows 2, 3 and 7 and Height 10: the passes yield rows
                // 0..1 with no comment, rows 4..6 with the text of rows 2 and 3, and rows 8..9
                // with the text of row 7.
                int _rowstart = cmt.Y + 1;
                // end holds the first comment after the run, and its row bounds this range; with
                // no later comment the range runs to Height.
                int _rowend = ym < origin.Lines.Count() ? end.Y : origin.Height;
                // Outside a group, each comment run starts a new network described by the run's
                // text, joined with no separator.
                if (gf == 0)
                {
                    StringBuilder sb = new StringBuilder();
                    active = new XDConvertNetwork(this, _rowstart, _rowend - _rowstart);
                    for (int index = yesy; index < ym; index++)
                    {
                        if (index >= 0)
                        {
                            XDLineComment line = origin.Lines[index];
                            sb.Append(line.Comment);
                        }
                    }
                    active.Comment = sb.ToString();
                    children.Add(active);
                }
                else if (active != null)
                {
                    // Inside a group a comment does not split the network: the open network grows
                    // to _rowend and keeps the comment lines, so its conversion can place them as
                    // line comments.
                    active.RowCount = _rowend - active.RowStart;
                    for (int index = yesy; index < ym; index++)
                    {
                        XDLineComment line = origin.Lines[index];
                        active.LineCmts.Add(line);
                    }
                }
                // Scans column 0 for group markers; Math.Max keeps the virtual row -1 off the
                // grid.
                for (int y = Math.Max(cmt.Y, 0); y < _rowend; y++)
                {
                    XDUnit block = origin.Children[0, y];
                    switch (block?.InstName)
                    {
                        case "GROUP":
                            // Only an outermost GROUP splits. Rows before it stay in the current
                            // network and the group body starts at y + 1; a network with no rows
                            // before y is simply moved past the marker.
                            if (gf == 0)
                            {
                                if (active.RowStart < y)
                                {
                                    active.RowCount = y - active.RowStart;
                                    active = new XDConvertNetwork(this, y + 1, _rowend - y - 1);
                                    children.Add(active);
                                }
                                else
                                {
                                    active.RowStart = y + 1;
                                    active.RowCount = _rowend - y - 1;
                                }
                            }
                            // A nested GROUP only raises the depth.
                            gf++;
                            break;
                        case "GROUPE":
                            // Only the outermost GROUPE closes the network; the rows after it
                            // begin a new network.
                            if (gf == 1)
                            {
                                active.RowCount = y - active.RowStart;
                                active = null;
                                if (y + 1 < _rowend)
                                {
                                    active = new XDConvertNetwork(this, y + 1, _rowend - y - 1);
                                    children.Add(active);
                                }
                            }
                            gf--;
                            break;
                    }
                }
            }
        }

        public void Convert()
        {
            // Adds target networks so every source network has one at the same index; any surplus
            // target networks are left as they are.
            if (target.NetworkCount < children.Count())
            {
                target.AddNMore(target.NetworkCount, children.Count() - target.NetworkCount);
            }
            for (int i = 0; i < children.Count(); i++)
            {
                XDConvertNetwork cvtNetwork = children[i];
                LadderNetworkModel targetnetwork = target.Children[i];
                // Target must be assigned before each network converts, because its Convert
                // returns at once without one.
                cvtNetwork.Target = targetnetwork;
                cvtNetwork.Convert();
            }
        }
    }
}
