/*
 * Rebuilds one Delta routine as ladder networks. Convert walks each source network row by row and
 * cell by cell, and appends one new ladder network to Target for each source network. The runtime
 * type of each cell's unit picks its branch: contacts and comparison boxes keep their column,
 * while coils and output boxes go to the last column with horizontal lines drawn up to them.
 * Vertical links are copied at their own column. Operand names go through the parent project's
 * Remap, and output boxes are first looked up in the project's shared UnitRemaps table, so Target
 * and Parent must be set before Convert runs.
 */
using SolmeLin.Global;
using SolmeLin.Utility.Files.Delta;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Models.Converts.Delta
{
    /// <summary>
    /// Holds one source routine, the project that owns it and the diagram it is written into;
    /// DeltaConvertProject creates one per routine and assigns Target before calling Convert.
    /// </summary>
    public class DeltaConvertDiagram
    {
        private DeltaConvertProject parent;
        private DeltaRoutine origin;
        /// <summary>
        /// Stays null until assigned through Target, and Convert dereferences it for every source
        /// network, so it must be set first.
        /// </summary>
        private LadderDiagramModel target;

        public DeltaConvertDiagram(DeltaConvertProject _parent, DeltaRoutine _origin)
        {
            this.parent = _parent;
            this.origin = _origin;
        }

        public DeltaConvertProject Parent { get => parent; set => parent = value; }
        public DeltaRoutine Origin { get => origin; set => origin = value; }
        public LadderDiagramModel Target { get => target; set => target = value; }

        /// <summary>
        /// Only appends: networks already in Target are kept and each call adds one network per
        /// source network, so calling it twice writes the content twice.
        /// </summary>
        public void Convert()
        {
            foreach (var network in this.origin.Networks)
            {
                // The new network's index is the current network count, so it lands after
                // everything already in Target; for example a diagram holding 2 networks gets this
                // one at index 2, and AddN receives that same index.
                var target_network = new LadderNetworkModel(this.target, this.target.NetworkCount);
                // Rows follow the source height; the column count is not set here and comes from
                // GlobalSetting.LadderXCapacity, which DeltaConvertProject.Convert raises to at
                // least the widest source network.
                target_network.RowCount = network.Height;
                this.target.AddN(this.target.NetworkCount, target_network);
                for (int y = 0; y < network.Height; y++)
                {
                    for (int x = 0; x < network.Width; x++)
                    {
                        var unit = network.GetUnit(x, y);
                        // The vertical link is read before the unit is examined because it is
                        // emitted whatever the unit kind, including for empty cells where unit is
                        // null.
                        var vline = network.GetVLine(x, y);
                        if (unit != null)
                        {
                            // Coils and output boxes are right-aligned: whatever their source
                            // column, they are placed in the last ladder column.
                            if (unit is DeltaOutputUnit || unit is DeltaOutputRectUnit)
                            {
                                // Fills from the unit's own column through the next-to-last
                                // column; with a capacity of 10 and an output at x = 6, lines go
                                // into columns 6, 7 and 8 and the output into column 9. These
                                // lines are drawn even when the output below has no mapping and no
                                // unit is added.
                                for (int i = x; i < GlobalSetting.LadderXCapacity - 1; i++)
                                {
                                    var target_hline = new LadderUnitModel(target_network, LadderUnitModel.Types.HLine);
                                    target_hline.X = i;
                                    target_hline.Y = y;
                                    target_network.Add(target_hline);
                                }

                                if (unit is DeltaOutputUnit)
                                {
                                    var output_unit = (DeltaOutputUnit)unit;
                                    var type = LadderUnitModel.Types.NONAME;
                                    // Only the three listed codes are translated; any other code
                                    // leaves NONAME, so the row ends as plain wire with no output
                                    // unit.
                                    switch (output_unit.Type)
                                    {
                                        case 13:
                                            type = LadderUnitModel.Types.OUTPUT;
                                            break;
                                        case 15:
                                            type = LadderUnitModel.Types.RESET;
                                            break;
                                        case 16:
                                            type = LadderUnitModel.Types.SET;
                                            break;
                                    }
                                    if (type != LadderUnitModel.Types.NONAME)
                                    {
                                        var target_unit = LadderUnitModel.Create(target_network, type);
                                        target_unit.X = GlobalSetting.LadderXCapacity - 1;
                                        target_unit.Y = y;
                                        // OUTPUT is parsed with the single remapped device name,
                                        // while RESET and SET get a second argument, the fixed
                                        // text K1, after the device name.
                                        if (type == LadderUnitModel.Types.OUTPUT)
                                        {
                                            target_unit.Parse(new string[]
                                                {
                                                parent.Remap(output_unit.DevName)
                                                }, false, false);
                                        }
                                        else
                                        {
                                            target_unit.Parse(new string[]
                                                {
                                                parent.Remap(output_unit.DevName),
                                                "K1"
                                                }, false, false);
                                        }
                                        target_network.Add(target_unit);
                                    }
                                }
                                else
                                {
                                    var output_unit = (DeltaOutputRectUnit)unit;
                                    var unitremap = default(DeltaUnitRemap);
                                    // Output boxes whose Symbol has an entry in the shared
                                    // UnitRemaps table are built by that entry, which remaps and
                                    // places their arguments itself.
                                    if (DeltaConvertProject.UnitRemaps.TryGetValue(output_unit.Symbol, out unitremap))
                                    {
                                        var target_unit = unitremap.Create(parent, target_network, output_unit);
                                        target_unit.X = GlobalSetting.LadderXCapacity - 1;
                                        target_unit.Y = y;
                                        target_network.Add(target_unit);
                                    }
                                    else
                                    {
                                        // Without a table entry the box becomes a generic BLOCK
                                        // whose arguments are the symbol, then the inputs, then
                                        // the outputs, passed as written without going through
                                        // Remap.
                                        var target_unit = new LadderUnitModel(target_network, LadderUnitModel.Types.BLOCK);
                                        var block_vars = new List<string>();
                                        block_vars.Add(output_unit.Symbol);
                                        block_vars.AddRange(output_unit.Ins);
                                        block_vars.AddRange(output_unit.Outs);
                                        target_unit.X = GlobalSetting.LadderXCapacity - 1;
                                        target_unit.Y = y;
                                        target_unit.Parse(block_vars.ToArray(), false, false);
                                        target_network.Add(target_unit);
                                    }
                                }
                            }
                            else if (unit is DeltaInputUnit)
                            {
                                var input_unit = (DeltaInputUnit)unit;
                                var type = LadderUnitModel.Types.NONAME;
                                switch (input_unit.Type)
                                {
                                    case 1:
                                        type = LadderUnitModel.Types.CONTACT;
                                        break;
                                    case 2:
                                        type = LadderUnitModel.Types.CONTACT_NC;
                                        break;
                                    case 3:
                                        type = LadderUnitModel.Types.RISING;
                                        break;
                                    case 4:
                                        type = LadderUnitModel.Types.FALLING;
                                        break;
                                }
                                if (type != LadderUnitModel.Types.NONAME)
                                {
                                    var target_unit = LadderUnitModel.Create(target_network, type);
                                    target_unit.X = x;
                                    target_unit.Y = y;
                                    target_unit.Parse(new string[]
                                        {
                                            parent.Remap(input_unit.DevName)
                                        }, false, false);
                                    target_network.Add(target_unit);
                                }
                            }
                            else if (unit is DeltaInputRectUnit)
                            {
                                var input_unit = (DeltaInputRectUnit)unit;
                                var type = LadderUnitModel.Types.NONAME;
                                // Plain operators select the INT comparisons, D-prefixed ones the
                                // DINT comparisons and F-prefixed ones the REAL comparisons; an
                                // unknown symbol adds no comparison but the span's lines and links
                                // are still drawn.
                                switch (input_unit.Symbol)
                                {
                                    case "=":
                                        type = LadderUnitModel.Types.INT_EQ;
                                        break;
                                    case "<>":
                                        type = LadderUnitModel.Types.INT_NEQ;
                                        break;
                                    case ">":
                                        type = LadderUnitModel.Types.INT_GREATER;
                                        break;
                                    case "<":
                                        type = LadderUnitModel.Types.INT_LESS;
                                        break;
                                    case ">=":
                                        type = LadderUnitModel.Types.INT_EQ_GREATER;
                                        break;
                                    case "<=":
                                        type = LadderUnitModel.Types.INT_EQ_LESS;
                                        break;

                                    case "D=":
                                        type = LadderUnitModel.Types.DINT_EQ;
                                        break;
                                    case "D<>":
                                        type = LadderUnitModel.Types.DINT_NEQ;
                                        break;
                                    case "D>":
                                        type = LadderUnitModel.Types.DINT_GREATER;
                                        break;
                                    case "D<":
                                        type = LadderUnitModel.Types.DINT_LESS;
                                        break;
                                    case "D>=":
                                        type = LadderUnitModel.Types.DINT_EQ_GREATER;
                                        break;
                                    case "D<=":
                                        type = LadderUnitModel.Types.DINT_EQ_LESS;
                                        break;

                                    case "F=":
                                        type = LadderUnitModel.Types.REAL_EQ;
                                        break;
                                    case "F<>":
                                        type = LadderUnitModel.Types.REAL_NEQ;
                                        break;
                                    case "F>":
                                        type = LadderUnitModel.Types.REAL_GREATER;
                                        break;
                                    case "F<":
                                        type = LadderUnitModel.Types.REAL_LESS;
                                        break;
                                    case "F>=":
                                        type = LadderUnitModel.Types.REAL_EQ_GREATER;
                                        break;
                                    case "F<=":
                                        type = LadderUnitModel.Types.REAL_EQ_LESS;
                                        break;
                                }
                                if (type != LadderUnitModel.Types.NONAME)
                                {
                                    var target_unit = LadderUnitModel.Create(target_network, type);
                                    // Each input operand is remapped through the project before
                                    // the arguments are parsed.
                                    var target_ins = input_unit.Ins.ToArray();
                                    for (int i = 0; i < target_ins.Length; i++)
                                        target_ins[i] = parent.Remap(target_ins[i]);
                                    target_unit.X = x;
                                    target_unit.Y = y;
                                    target_unit.Parse(target_ins, false, false);
                                    target_network.Add(target_unit);
                                }
                                // Columns after the box's own column up to the end of its width
                                // become horizontal lines; a box of width 3 at x = 2 puts the
                                // comparison in column 2 and lines in columns 3 and 4.
                                for (int i = x + 1; i < x + input_unit.Width; i++)
                                {
                                    var hline = LadderUnitModel.Create(target_network, LadderUnitModel.Types.HLine);
                                    hline.X = i;
                                    hline.Y = y;
                                    target_network.Add(hline);
                                }
                                // A vertical link on the box's first column is added here because
                                // the continue below skips the shared vertical-link step at the
                                // end of the loop body.
                                if (vline != null)
                                {
                                    var target_vline = new LadderUnitModel(target_network, LadderUnitModel.Types.VLine);
                                    target_vline.X = x;
                                    target_vline.Y = y;
                                    target_network.AddV(target_vline);
                                }
                                // Moves x to the box's last column so the loop's x++ resumes right
                                // after the span; in the width-3 example x becomes 4 and the next
                                // cell read is column 5. The vertical link is then re-read for
                                // that last column.
                                x += input_unit.Width - 1;
                                vline = network.GetVLine(x, y);
                                if (vline != null)
                                {
                                    var target_vline = new LadderUnitModel(target_network, LadderUnitModel.Types.VLine);
                                    target_vline.X = x;
                                    target_vline.Y = y;
                                    target_network.AddV(target_vline);
                                }
                                // Skips the shared vertical-link step, since both ends of the span
                                // were handled above.
                                continue;
                            }
                            else if (unit is DeltaHLine)
                            {
                                var target_hline = new LadderUnitModel(target_network, LadderUnitModel.Types.HLine);
                                target_hline.X = x;
                                target_hline.Y = y;
                                target_network.Add(target_hline);
                            }
                        }
                        // Runs for every cell not consumed by a comparison box, whether it held a
                        // handled unit, an unhandled unit kind or nothing.
                        if (vline != null)
                        {
                            var target_vline = new LadderUnitModel(target_network, LadderUnitModel.Types.VLine);
                            target_vline.X = x;
                            target_vline.Y = y;
                            target_network.AddV(target_vline);
                        }
                    }
                }
            }
        }
    }
}
