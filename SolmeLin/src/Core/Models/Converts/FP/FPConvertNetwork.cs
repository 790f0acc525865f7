/*
 * Rebuilds one ladder network of the source grid as rows of ladder units in the target network.
 * Convert walks the source row by row, and each source row becomes th target rows starting at ty;
 * th only grows when a function output needs more height. Each cell resolves to its root unit,
 * which a helper chosen by the unit's format converts, and the scan then jumps past that unit's
 * columns. After each row, vertical lines are copied across all the target rows it produced, and
 * the final ty becomes the row count.
 */
using SolmeLin.Core.Models;
using SolmeLin.Global;
using SolmeLin.Utility.Files.FP;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Models.Converts.FP
{
    public class FPConvertNetwork
    {
        private FPConvertDiagram parent;

        private FPNetwork source;
        private LadderNetworkModel target;

        public FPConvertNetwork(FPConvertDiagram _parent, FPNetwork _source, LadderNetworkModel _target)
        {
            parent = _parent;
            source = _source;
            target = _target;
        }

        public FPConvertDiagram Parent => parent;
        public FPNetwork Source => source;
        public LadderNetworkModel Target => target;

        public FPConvertProject Root => parent?.Parent;

        public void Convert()
        {
            FPUnit lastf = null;
            FPUnit u = null;
            // ty is the next free target row; th is the number of target rows the current source
            // row takes.
            int ty = 0;
            int th = 1;
            for (int sy = 0; sy < source.Height; sy++)
            {
                if (lastf != null && lastf.Y + lastf.Height <= sy)
                {
                    lastf = null;
                }
                th = 1;
                for (int sx = 0; sx < source.Width; sx++)
                {

                    u = source.Children[sx, sy];
                    // Cells covered by a multi-cell unit point to it through Parent, so climbing
                    // the chain yields the unit that owns the cell.
                    while (u.Parent != null)
                    {
                        u = u.Parent;
                    }

                    // Only the top byte of MainCode is compared to tell line cells from units.
                    var mc = u.MainCode & 0xff000000u;
                    if (mc == FPUnit.LineCode)
                    {
                        LadderUnitModel hlum = LadderUnitModel.Create(target, LadderUnitModel.Types.HConnection);
                        hlum.X = sx;
                        hlum.Y = ty;
                        target.Add(hlum);
                        continue;
                    }

                    // x0,y0 is the unit's top-left cell, so X 5 with XOfWidth 2 gives x0 4; x1 and
                    // y1 are one past its right and bottom edges.
                    int x0 = u.X - u.XOfWidth + 1;
                    int y0 = u.Y - u.YOfHeight + 1;
                    int x1 = x0 + u.Width;
                    int y1 = y0 + u.Height;

                    // Jumping to x1 - 1 lets the loop's increment land on the first column after
                    // the unit: a unit 3 wide starting at column 2 sets sx to 4, and the next cell
                    // read is column 5.
                    sx = Math.Max(sx, x1 - 1);
                    if (lastf == null && x1 >= source.Width)
                    {
                        lastf = u;
                    }

                    FPFormat ft = u.Format;
                    if (ft != null)
                    {
                        if (FPUnitConvert.ItemOfNames.TryGetValue(ft.Name, out FPUnitConvert fc))
                        {
                            u.Convert = fc;
                            if (fc is FPUnitBaseConvert bc)
                            {
                                // A unit that reaches the grid's right edge goes in the last
                                // ladder column; any other keeps its left column.
                                int ttx = x1 < source.Width ? x0 : GlobalSetting.LadderXCapacity - 1;
                                Convert(u, ttx, ty, bc);
                            }
                            else if (fc is FPUnitFuncConvert fuc)
                            {
                                // sy - y0 + 1 is the 1-based row inside the unit, which selects
                                // the output row to emit and may raise th.
                                Convert(u, u.X, ty, fuc, sy - y0 + 1, ref th);
                            }
                        }
                        else
                        {
                            // A format with no registered conversion becomes an unknown box named
                            // after the format, placed in the last column.
                            ConvertA(u, GlobalSetting.LadderXCapacity - 1, ty);
                        }
                    }
                }

                // Vertical lines are added after all units of the row, and each is repeated on
                // every target row the source row took, so a row expanded to 3 target rows gives 3
                // vertical pieces per line.
                for (int sx = 0; sx < source.Width; sx++)
                {
                    if (source.VLines[sx, sy] != null)
                    {
                        for (int tty = ty; tty < ty + th; tty++)
                        {
                            LadderUnitModel vlum = LadderUnitModel.Create(target, LadderUnitModel.Types.VConnection);
                            vlum.X = sx;
                            vlum.Y = tty;
                            target.Add(vlum);
                        }
                    }
                }
                ty += th;
            }
            target.RowCount = ty;
        }

        /// <summary>
        /// Places an unknown box named by the unit's format at tx and fills every other column of
        /// the unit's span with horizontal connections. When tx lies outside the span, as with the
        /// last column, the whole span becomes wire.
        /// </summary>
        protected void ConvertA(FPUnit unit, int tx, int ty)
        {
            int x0 = unit.X - unit.XOfWidth + 1;
            int y0 = unit.Y - unit.YOfHeight + 1;
            int x1 = x0 + unit.Width;
            int y1 = y0 + unit.Height;

            FPFormat ft = unit.Format;

            LadderUnitModel.Types tp = LadderUnitModel.Types.UnknownBox;
            LadderUnitModel ldum = LadderUnitModel.Create(target, tp);
            ldum.Parse(new string[] { ft.Name }, true, false);
            ldum.X = tx;
            ldum.Y = ty;
            target.Add(ldum);

            for (int x = x0; x < x1; x++)
            {
                if (x == tx)
                {
                    continue;
                }
                LadderUnitModel hlum = LadderUnitModel.Create(target, LadderUnitModel.Types.HConnection);
                hlum.X = x;
                hlum.Y = ty;
                target.Add(hlum);
            }
        }

        /// <summary>
        /// Places the ladder instruction named by bc.NewName. If that name has no ladder type,
        /// nothing at all is added for the unit, not even wiring.
        /// </summary>
        protected void Convert(FPUnit unit, int tx, int ty, FPUnitBaseConvert bc)
        {
            int x0 = unit.X - unit.XOfWidth + 1;
            int y0 = unit.Y - unit.YOfHeight + 1;
            int x1 = x0 + unit.Width;
            int y1 = y0 + unit.Height;

            if (!LadderUnitModel.TypeOfNames.TryGetValue(bc.NewName, out LadderUnitModel.Types tp))
            {
                return;
            }

            LadderUnitModel ldum = LadderUnitModel.Create(target, tp);
            // With match-all, each child of the new unit takes the source operand of the same
            // index; otherwise item i of bc supplies child i, so there may be no more items than
            // children.
            if (bc.IsMatchAll)
            {
                for (int i = 0; i < ldum.Children.Count(); i++)
                {
                    ldum.Children[i].Assert(Root.ConvertValue(unit, i));
                }
            }
            else
            {
                for (int i = 0; i < bc.Items.Count(); i++)
                {
                    FPItemConvert ic = bc.Items[i];
                    ldum.Children[i].Assert(Root.ConvertValue(unit, ic));
                }
            }
            ldum.X = tx;
            ldum.Y = ty;
            target.Add(ldum);

            // Columns of the unit's span other than tx become horizontal connections.
            for (int x = x0; x < x1; x++)
            {
                if (x == tx)
                {
                    continue;
                }
                LadderUnitModel hlum = LadderUnitModel.Create(target, LadderUnitModel.Types.HConnection);
                hlum.X = x;
                hlum.Y = ty;
                target.Add(hlum);
            }
        }

        /// <summary>
        /// Emits one output row of a function conversion for the current source row. yofheight is
        /// 1-based, and rows past the defined outputs emit nothing. Output cells are right-aligned:
        /// with a capacity of 10 and an output 3 wide, ox 0 to 2 land in columns 7 to 9.
        /// </summary>
        protected void Convert(FPUnit unit, int tx, int ty, FPUnitFuncConvert fc, int yofheight, ref int th)
        {
            if (yofheight - 1 >= fc.Outputs.Count())
            {
                return;
            }

            FPUnitFuncOutput output = fc.Outputs[yofheight - 1];
            th = Math.Max(th, output.Height);
            for (int ox = 0; ox < output.Width; ox++)
            {
                for (int oy = 0; oy < output.Height; oy++)
                {
                    int ttx = GlobalSetting.LadderXCapacity - output.Width + ox;
                    int tty = ty + oy;

                    var item = output.Get(ox, oy);
                    // A vertical item sits on the left edge of its cell, so it is placed one
                    // column to the left and added with AddV.
                    if (item.IsV)
                    {
                        LadderUnitModel vlum = LadderUnitModel.Create(target, LadderUnitModel.Types.VConnection);
                        vlum.X = ttx - 1;
                        vlum.Y = tty;
                        target.AddV(vlum);
                    }
                    // A horizontal item is wire only, and its cell takes no unit.
                    if (item.IsH)
                    {
                        LadderUnitModel hlum = LadderUnitModel.Create(target, LadderUnitModel.Types.HConnection);
                        hlum.X = ttx;
                        hlum.Y = tty;
                        target.Add(hlum);
                        continue;
                    }

                    // Units whose old name starts with FUNC_ become calls to a function block; any
                    // other unit goes through the base conversion at the output position.
                    if (item.Unit is FPUnitConvert cvrt && cvrt.OldName.StartsWith("FUNC_"))
                    {
                        ConvertF(unit, ttx, tty, item.Unit);
                    }
                    else if (item.Unit != null)
                    {
                        Convert(unit, ttx, tty, item.Unit);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a Func unit that calls the function block named by bc.OldName; GetFunc adds that
        /// block to the shared function code the first time it is asked for, and an unknown name
        /// adds nothing. Operand values are gathered as in the base conversion and then parsed
        /// against the function's model.
        /// </summary>
        protected void ConvertF(FPUnit unit, int tx, int ty, FPUnitBaseConvert bc)
        {
            FPConvertFunc func = Root.FuncBlock.GetFunc(bc.OldName);
            if (func == null)
            {
                return;
            }

            LadderUnitModel lum = LadderUnitModel.Create(target, LadderUnitModel.Types.Func);
            List<string> v = new List<string>();
            if (bc.IsMatchAll)
            {
                for (int i = 0; i < lum.Children.Count(); i++)
                {
                    v.Add(Root.ConvertValue(unit, i));
                }
            }
            else
            {
                for (int i = 0; i < bc.Items.Count(); i++)
                {
                    FPItemConvert ic = bc.Items[i];
                    v.Add(Root.ConvertValue(unit, ic));
                }
            }
            lum.Parse(func.Model, v.ToArray(), LadderUnitModel.Types.Func);
            lum.X = tx;
            lum.Y = ty;
            target.Add(lum);
        }
    }
}
