/*
 * Turns one row range of a source ladder into ladder networks of target, walking rows top to
 * bottom and each row's cells left to right. Each source cell is matched against
 * KVSConvertProject.UnitRemaps, through parent.Parent, to build KVSConvertUnit chains or slice
 * networks. _Convert and _GetRealX then place these in net1, with relative X counted back from the
 * right edge. Rows joined by vertical lines form a group, and the remapped last-column units of
 * that group add slices drawn before and after it. GlobalSetting.LadderXCapacity is read and
 * widened here, so a widening affects every placement made afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SolmeLin.Global;

using LadderUnitTypes = SolmeLin.Core.Models.LadderUnitModel.Types;
using LadderUnitShapes = SolmeLin.Core.Models.LadderUnitModel.Shapes;
using Util = SolmeLin.Utility;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSConvertDiagram
    {
        /// <summary>
        /// Owning module; parent.Parent is the project used for every remap call and argument
        /// Remap.
        /// </summary>
        protected KVSConvertModule parent;
        protected Util.Files.KVS.KVSModule origin;
        protected LadderDiagramModel target;
        /// <summary>
        /// Source rows converted are rowstart up to rowstart + rowcount - 1; the constructor covers
        /// the whole ladder, and KVSConvertModule narrows it to one range per diagram.
        /// </summary>
        protected int rowstart;
        protected int rowcount;
        protected string name;
        /// <summary>
        /// -1 means no subroutine (sbrid) or interrupt (itpid) number; the module sets them from
        /// the marker unit's first argument.
        /// </summary>
        protected int sbrid;
        protected int itpid;

        /// <summary>
        /// Leaves target and name unset; target has to be assigned before Convert, which reads
        /// target.Children at its start.
        /// </summary>
        public KVSConvertDiagram(KVSConvertModule _parent, Util.Files.KVS.KVSModule _origin)
        {
            parent = _parent;
            origin = _origin;
            rowstart = 0;
            rowcount = origin.Ladder.RowCount;
            sbrid = -1;
            itpid = -1;
        }
        public KVSConvertModule Parent { get { return parent; } }
        public Util.Files.KVS.KVSModule Origin { get { return origin; } }
        public LadderDiagramModel Target { get { return target; } set { target = value; } }
        public int RowStart { get { return rowstart; } set { rowstart = value; } }
        public int RowCount { get { return rowcount; } set { rowcount = value; } }
        public string Name { get { return name; } set { name = value; } }
        public int SBRID { get { return sbrid; } set { sbrid = value; } }
        public int ITPID { get { return itpid; } set { itpid = value; } }

        /// <summary>
        /// Converts the range in one pass. currow is the output row within net1: it goes up by one
        /// per converted source row and by the row count of each slice or chain block drawn, and
        /// resets to 0 when a comment line opens a new network.
        /// </summary>
        public void Convert()
        {
            // Output goes into the last network already in target until a comment line replaces it
            // with a new one.
            LadderNetworkModel net1 = target.Children.LastOrDefault();
            int currow = 0;

            // 切片脚本判断
            List<KVSConvertNetwork> net0s1 = new List<KVSConvertNetwork>();
            // net0s1 collects slices drawn before a row group (from ToPrevOut), net0scnt those
            // drawn after it (from ToNextOut); both belong to the group found by the scan below.
            List<KVSConvertNetwork> net0scnt = new List<KVSConvertNetwork>();

            // 切片脚本已检索区间右边界（不含此点）
            int scriptrb = rowstart;

            // 逐行按topologic-order生成梯形图结构
            for (int rowaddr = rowstart; rowaddr < rowstart + rowcount; rowaddr++)
            {
                // 判断LadderLine类型
                var line = origin.Ladder.Lines[rowaddr];
                // 脚本行不转换
                if (line.IsScriptGenerated)
                {
                    // Skipped rows add no output row and leave currow unchanged.
                    continue;
                }

                // 切片脚本判断
                if (rowaddr == scriptrb)
                {
                    // A new group begins here, so the previous group's successor slices are drawn
                    // first, below its rows.
                    foreach (var net0t in net0scnt)
                    {
                        _Convert(net0t, net1, currow, GlobalSetting.LadderXCapacity);
                        currow += net0t.RowCount;
                    }
                    net0s1.Clear();
                    net0scnt.Clear();

                    // 设置切片脚本已检索区间右边界
                    scriptrb = rowaddr + 1;

                    // 检索切片脚本区间
                    for (; scriptrb - 1 < rowstart + rowcount; scriptrb++)
                    {
                        // The scan starts at rowaddr itself (scriptrb - 1) and reads only the last
                        // source column of each row.
                        var tmp_unit = origin.Ladder.Children[origin.Ladder.ColCount - 1, scriptrb - 1];
                        if (tmp_unit == null)
                        {
                            // pass，下一行
                        }
                        else
                        {
                            var code = tmp_unit.Code;
                            if (code == Util.Files.KVS.KVSUnit.PlaceHolderCode || code == Util.Files.KVS.KVSUnit.ScriptCode)
                            {
                                // pass，下一行
                            }
                            else
                            {
                                KVSUnitRemap tmp_remap = null;
                                // Codes with no entry in UnitRemaps add no slice.
                                if (KVSConvertProject.UnitRemaps.TryGetValue(code, out tmp_remap))
                                {
                                    // Either call may return null, and then that side gets no
                                    // slice from this unit.
                                    var net0t1 = tmp_remap.ToPrevOut(parent.Parent, tmp_unit);
                                    var net0tcnt = tmp_remap.ToNextOut(parent.Parent, tmp_unit);
                                    if (net0t1 != null)
                                    {
                                        net0s1.Add(net0t1);
                                    }
                                    if (net0tcnt != null)
                                    {
                                        net0scnt.Add(net0tcnt);
                                    }
                                }
                            }
                        }

                        // 如果后续不再有纵线，则终止检索，否则继续
                        if (origin.Ladder.VLines.SelectRange(0, origin.Ladder.ColCount - 1, scriptrb - 1, scriptrb - 1).Count() == 0)
                        {
                            // Stops once a row has no vertical line in any column, leaving
                            // scriptrb one past it. For example, from rowaddr 5 with lines on rows
                            // 5 and 6 but not 7, the group is rows 5 to 7 and the check above
                            // fires again at row 8. Otherwise the loop ends one past the range,
                            // and no later row matches.
                            break;
                        }
                    }

                    // Predecessor slices of the group are drawn above its first row, each at full
                    // width starting at the current currow.
                    foreach (var net0t1 in net0s1)
                    {
                        _Convert(net0t1, net1, currow, GlobalSetting.LadderXCapacity);
                        currow += net0t1.RowCount;
                    }
                }

                // 根据类型优先级，转换
                if (line.IsLineComment)
                {
                    // A comment line opens a new network only when the current one already has
                    // rows, so consecutive comment lines at a network's start all go into its
                    // Description, each after a newline.
                    if (currow > 0)
                    {
                        // The new network gets index target.NetworkCount and starts at one row;
                        // currow restarts at 0.
                        net1 = new LadderNetworkModel(target, target.NetworkCount, 1, false);
                        target.Children.Add(net1);
                        currow = 0;
                    }
                    net1.Description += "\n" + line.Comment;
                }
                else if (line.IsZoneScript)
                {
                }
                else
                {
                    // Reached only for lines that are neither comments nor zone scripts;
                    // zone-script lines add no output and no row. Branches below may raise
                    // nextcolx past merged source cells, so one step consumes several columns.
                    int nextcolx = 1;
                    for (int colx = 0; colx < origin.Ladder.ColCount; colx = nextcolx)
                    {
                        nextcolx = colx + 1;

                        // Children is indexed [column, row].
                        var unit = origin.Ladder.Children[colx, rowaddr];
                        // 为空，说明本点无指令，依据横线判断是否画出水平线
                        if (unit == null)
                        {
                            if (origin.Ladder.HLines[colx, rowaddr] != null)
                            {
                                net1.Add(new LadderUnitModel(net1, LadderUnitTypes.HLine) { X = colx, Y = currow });
                            }
                        }
                        else
                        {
                            var _code = unit.Code;
                            // 65534说明本单位为某指令占位符，直接跳过
                            if (_code == Util.Files.KVS.KVSUnit.PlaceHolderCode)
                            {
                                // pass
                            }
                            // 本行为脚本列
                            else if (_code == 0xFF)
                            {
                                // The right-edge column (LadderXCapacity - 1) is left empty here.
                                if (colx < GlobalSetting.LadderXCapacity - 1)
                                {
                                    net1.Add(new LadderUnitModel(net1, LadderUnitTypes.HLine) { X = colx, Y = currow });
                                }
                            }
                            else if (_code == 0xE10E && line.IsRectScript)
                            {
                            }
                            else
                            {
                                // With no format, _tocunt stays null and the cell goes to the
                                // ToUnitA fallback at the end.
                                var _format = unit?.Format;
                                // 一般情况
                                KVSUnitRemap _remap = null;
                                KVSConvertUnit _tocunt = null;
                                if (_format != null)
                                {
                                    // BPPUSH + LD(2+) + OUT/SET/RST (+NOT)
                                    var outs = origin.Ladder.GetNextsNotLine(unit);
                                    // out0 is the first non-line unit following this one and invt0
                                    // the first following out0; only the first of each is used.
                                    var out0 = outs.FirstOrDefault();
                                    var invts = out0 == null ? null : origin.Ladder.GetNextsNotLine(out0);
                                    var invt0 = invts == null ? null : invts.FirstOrDefault();
                                    var _format_out0 = out0?.Format;
                                    var _format_invt0 = invt0?.Format;

                                    // bppush_2ld1 requires out0 to have a format and to be the
                                    // only successor; bppush_2ld2 also requires the same of invt0
                                    // after out0.
                                    var bppush_2ld1 = _format_out0 == null ? false : outs.Count() == 1;
                                    var bppush_2ld2 = bppush_2ld1 && _format_invt0 != null && invts.Count() == 1;
                         
                                    // The MOV case heads the else-if chain below, so no later
                                    // branch replaces its result and nextcolx.
                                    if (bppush_2ld1 &&
                                        _format.Code == 0x58 &&
                                        _format_out0.Code == 0x59)
                                    {
                                        // _remap stays null on this path, so no ToPrevIn or
                                        // ToNextIn slices are fetched for this unit; nextcolx
                                        // skips past out0's column.
                                        _tocunt = ToUnitMov(unit, out0);
                                        nextcolx = out0.X + 1;
                                    }
                                    else if (bppush_2ld2 &&
                                        _format.Code == 0x58 &&
                                        _format_invt0.Code == 0x59 &&
                                        out0.IsIn)
                                    {
                                        // The remap is looked up by out0's code and given out0,
                                        // unit and invt0. nextcolx moves past invt0 even when no
                                        // remap exists, so those cells are consumed either way.
                                        if (KVSConvertProject.UnitRemaps.TryGetValue(out0.Code, out _remap))
                                        {
                                            _tocunt = _remap.ToUnitIn(parent.Parent, out0, unit, invt0);
                                        }
                                        nextcolx = invt0.X + 1;
                                    }
                                    else if (bppush_2ld1 &&
                                        _format.Code == 0x58 &&
                                        (out0.IsIn || out0.IsST))
                                    {
                                        // Looked up by out0's code; ToUnitIn or ToUnitST get unit
                                        // as the second argument.
                                        if (KVSConvertProject.UnitRemaps.TryGetValue(out0.Code, out _remap))
                                        {
                                            if (out0.IsIn)
                                            {
                                                _tocunt = _remap.ToUnitIn(parent.Parent, out0, unit);
                                            }
                                            else if (out0.IsST)
                                            {
                                                _tocunt = _remap.ToUnitST(parent.Parent, out0, unit);
                                            }
                                        }
                                        nextcolx = out0.X + 1;
                                    }
                                    else if (bppush_2ld1 &&
                                        _format_out0.Code == 0x59 &&
                                        (unit.IsIn || unit.IsLD))
                                    {
                                        // Here the remap belongs to unit and out0 is passed as its
                                        // trailing partner; ToUnitIn gets null in the slot the
                                        // previous branches fill with unit.
                                        if (KVSConvertProject.UnitRemaps.TryGetValue(unit.Code, out _remap))
                                        {
                                            if (unit.IsIn)
                                            {
                                                _tocunt = _remap.ToUnitIn(parent.Parent, unit, null, out0);
                                            }
                                            else if (unit.IsLD)
                                            {
                                                _tocunt = _remap.ToUnitLD(parent.Parent, unit, out0);
                                            }
                                        }
                                        nextcolx = out0.X + 1;
                                    }
                                    else if (unit.IsLD ||
                                        unit.IsST ||
                                        unit.IsIn)
                                    {
                                        // A lone LD, ST or In unit; nextcolx stays colx + 1.
                                        if (KVSConvertProject.UnitRemaps.TryGetValue(unit.Code, out _remap))
                                        {
                                            if (unit.IsIn)
                                            {
                                                _tocunt = _remap.ToUnitIn(parent.Parent, unit);
                                            }
                                            else if (unit.IsLD)
                                            {
                                                _tocunt = _remap.ToUnitLD(parent.Parent, unit);
                                            }
                                            else if (unit.IsST)
                                            {
                                                _tocunt = _remap.ToUnitST(parent.Parent, unit);
                                            }
                                        }
                                    }
                                    else if (KVSConvertProject.UnitRemaps.TryGetValue(unit.Code, out _remap))
                                    {
                                        // Any other remapped code goes through the generic ToUnit.
                                        _tocunt = _remap.ToUnit(parent.Parent, unit);
                                    }
                                }

                                if (_tocunt != null)
                                {
                                    var _net = _tocunt;
                                    // Empty and Unit shapes are laid out as a right-aligned chain
                                    // block that may span several rows; every other shape becomes
                                    // one unit at colx through ToUnit below.
                                    if (_net.Format.Shape == LadderUnitShapes.Empty || _net.Format.Shape == LadderUnitShapes.Unit)
                                    {
                                        // pass
                                        var net0t1 = _remap?.ToPrevIn(parent.Parent, unit);
                                        // _remap is null on the MOV path, giving no slices there.
                                        var net0tcnt = _remap?.ToNextIn(parent.Parent, unit);

                                        int minrelativeunitx = 0;
                                        int minrelativeuniti = 0;
                                        int maxrelativeuniti = 0;

                                        // Bounds start at 0, so minrelativeunitx and
                                        // minrelativeuniti end at or below 0 and maxrelativeuniti
                                        // at or above 0. RelateX counts columns back from the
                                        // right edge, with 0 as the last column, as _GetRealX maps
                                        // it.
                                        for (var _tmpi = _net; _tmpi != null; _tmpi = _tmpi.Next)
                                        {
                                            minrelativeunitx = Math.Min(minrelativeunitx, _tmpi.RelateX);
                                            minrelativeuniti = Math.Min(minrelativeuniti, _tmpi.RelateY);
                                            maxrelativeuniti = Math.Max(maxrelativeuniti, _tmpi.RelateY);
                                        }

                                        bool isaddedout = false;
                                        // A pulse output needs its own OutputUnit column when the
                                        // chain reaches left of column 0 or onto other rows, or
                                        // when the format can't take a rising edge. That column is
                                        // reserved by widening one step left.
                                        if (_net.IsPulselize)
                                        {
                                            if (minrelativeunitx < 0 ||
                                                minrelativeuniti < 0 ||
                                                maxrelativeuniti > 0 ||
                                                !_net.Format.CanRisingEdge)
                                            {
                                                isaddedout = true;
                                                minrelativeunitx -= 1;
                                            }
                                        }

                                        bool isaddednot = false;
                                        // An inverted result reserves one more column to the left
                                        // for a NotUnit.
                                        if (_net.IsInvert)
                                        {
                                            isaddednot = true;
                                            minrelativeunitx -= 1;
                                        }

                                        // 如果前级或后继过宽（窄的不计，可能该行其他东西撑宽了，所以不计入），应该扩充宽度
                                        minrelativeunitx = Math.Min(minrelativeunitx, -(net0t1?.ColCount ?? -1) + 1);
                                        // A slice with ColCount 3 gives -3 + 1 = -2, so the block
                                        // is at least 3 columns wide; with no slice the term is 2,
                                        // which never beats a bound at or below 0.
                                        minrelativeunitx = Math.Min(minrelativeunitx, -(net0tcnt?.ColCount ?? -1) + 1);

                                        // 前面是宽度
                                        int startp = unit.X;
                                        // startp walks left from unit.X over empty or SameLine
                                        // cells on the current row. It stops at column 0 or at a
                                        // vertical line at startp - 1 on this row or the row
                                        // above, and the block may use columns from startp up to
                                        // the right edge.
                                        while (true)
                                        {
                                            if (startp <= 0)
                                            {
                                                break;
                                            }
                                            var child = net1.GetChild(startp - 1, currow);
                                            if (!(child == null || child.Shape == LadderUnitShapes.SameLine))
                                            {
                                                break;
                                            }
                                            if (currow - 1 >= 0 && net1.GetVLine(startp - 1, currow - 1) != null ||
                                                net1.GetVLine(startp - 1, currow) != null)
                                            {
                                                break;
                                            }
                                            startp -= 1;
                                        }

                                        // 取新分配后的宽度与前述宽度需求的最大值
                                        var varcap0 = GlobalSetting.LadderXCapacity - startp;
                                        // varcap0 is the room from startp to the right edge, and
                                        // varcap the columns the block needs (minrelativeunitx -2
                                        // gives 3).
                                        var varcap = -minrelativeunitx + 1;
                                        // 如果本梯还没到后一梯，则应考虑是否需要向后扩充
                                        if (nextcolx < origin.Ladder.ColCount)
                                        {
                                            // When source columns remain after this unit, the
                                            // block keeps at least the span from colx to the right
                                            // edge.
                                            varcap = Math.Max(varcap, GlobalSetting.LadderXCapacity - colx);
                                        }
                                        if (varcap > varcap0)
                                        {
                                            // LadderXCapacity is global, so widening it here moves
                                            // the right edge for all later placement, including
                                            // _GetRealX and other networks.
                                            GlobalSetting.LadderXCapacity = startp + varcap;
                                        }

                                        int startrow = currow;
                                        int endrow = currow;

                                        // 扩充
                                        minrelativeunitx = GlobalSetting.LadderXCapacity - varcap;
                                        // minrelativeunitx is now the absolute column where the
                                        // block begins. For example, capacity 10 and varcap 3 give
                                        // column 7, and with colx 2 horizontal lines fill columns
                                        // 2 to 6.
                                        for (int tmpi = colx; tmpi < minrelativeunitx; tmpi++)
                                        {
                                            net1.Add(new LadderUnitModel(net1, LadderUnitTypes.HLine) { X = tmpi, Y = currow });
                                        }

                                        // 填充
                                        if (net0t1 != null)
                                        {
                                            // Pieces stack downward in order: predecessor slice,
                                            // chain, successor slice. endrow ends up as the first
                                            // row of the last piece drawn.
                                            _Convert(net0t1, net1, currow, varcap);
                                            endrow = currow;
                                            currow += net0t1.RowCount;
                                        }

                                        if (_net != null)
                                        {
                                            // The chain is repacked into a KVSConvertNetwork so
                                            // _Convert can place it: line links become flags, and
                                            // other units become items.
                                            KVSConvertNetwork net0t2 = new KVSConvertNetwork();
                                            net0t2.RowCount = maxrelativeuniti - minrelativeuniti + 1;
                                            net0t2.ColCount = varcap;
                                            for (var _tmpi = _net; _tmpi != null; _tmpi = _tmpi.Next)
                                            {
                                                // Shifting by the minimum makes every RelateY 0 or
                                                // more, so the chain fills rows currow to
                                                // currow + RowCount - 1 in order. The chain
                                                // units are changed in place.
                                                _tmpi.RelateY -= minrelativeuniti;
                                                if (_tmpi.InstType == LadderUnitTypes.HLine)
                                                {
                                                    net0t2.SetHLine(_tmpi.RelateX, _tmpi.RelateY);
                                                }
                                                else if (_tmpi.InstType == LadderUnitTypes.VLine)
                                                {
                                                    net0t2.SetVLine(_tmpi.RelateX, _tmpi.RelateY);

                                                }
                                                else
                                                {
                                                    net0t2.Items.Add(_tmpi);
                                                }
                                            }
                                            _Convert(net0t2, net1, currow, varcap);
                                            if (isaddedout)
                                            {
                                                // The OutputUnit takes the block's first column;
                                                // without it, that column gets a horizontal line
                                                // when still empty and inside the capacity.
                                                net1.Add(new LadderUnitModel(net1, LadderUnitTypes.OutputUnit) { X = minrelativeunitx, Y = currow });
                                            }
                                            else if (minrelativeunitx < GlobalSetting.LadderXCapacity && net1.GetChild(minrelativeunitx, currow) == null)
                                            {
                                                net1.Add(new LadderUnitModel(net1, LadderUnitTypes.HLine) { X = minrelativeunitx, Y = currow });
                                            }

                                            if (isaddednot)
                                            {
                                                // The NotUnit sits one column right of the
                                                // OutputUnit, or in the first column when there is
                                                // none; otherwise an empty cell there gets a
                                                // horizontal line.
                                                net1.Add(new LadderUnitModel(net1, LadderUnitTypes.NotUnit) { X = minrelativeunitx + (isaddedout ? 1 : 0), Y = currow });
                                            }
                                            else if (minrelativeunitx + 1 < GlobalSetting.LadderXCapacity)
                                            {
                                                if (net1.GetChild(minrelativeunitx + (isaddedout ? 1 : 0), currow) == null)
                                                {
                                                    net1.Add(new LadderUnitModel(net1, LadderUnitTypes.HLine) { X = minrelativeunitx + (isaddedout ? 1 : 0), Y = currow });
                                                }
                                            }
                                            endrow = currow;
                                            currow += net0t2.RowCount;
                                        }

                                        if (net0tcnt != null)
                                        {
                                            _Convert(net0tcnt, net1, currow, varcap);
                                            endrow = currow;
                                            currow += net0tcnt.RowCount;
                                        }

                                        // currow now points to the last row of the block rather
                                        // than the next free row.
                                        currow -= 1;
                                        // NetVLine
                                        for (int tmpi = 0; tmpi < minrelativeunitx; tmpi++)
                                        {
                                            // 任何竖线模型均不可在侧边进行扩充，即：最后一行的竖线仅在面积范围内
                                            if (tmpi == minrelativeunitx - 1 ||
                                                origin.Ladder.VLines[tmpi, rowaddr] != null)
                                            {
                                                // The column just left of the block gets vertical
                                                // lines from startrow to endrow - 1, joining the
                                                // stacked pieces on their left; columns with a
                                                // source vertical line on this row run to currow -
                                                // 1.
                                                for (int tmpj = startrow; tmpj < currow; tmpj++)
                                                {
                                                    if (tmpi == minrelativeunitx - 1 &&
                                                        tmpj >= endrow)
                                                    {
                                                        break;
                                                    }
                                                    net1.AddV(new LadderUnitModel(net1, LadderUnitTypes.VLine) { X = tmpi, Y = tmpj });
                                                }
                                            }
                                        }

                                        if (nextcolx < origin.Ladder.ColCount)
                                        {
                                            // When more source columns follow and the row's last
                                            // source cell is a real unit, an extra row is added
                                            // below the block. It is linked by a vertical line at
                                            // the block's left, and columns colx to nextcolx - 1
                                            // are drawn on it.
                                            var tmp1 = origin.Ladder.Children[origin.Ladder.ColCount - 1, rowaddr];
                                            if (tmp1 != null)
                                            {
                                                if (tmp1.Code != Util.Files.KVS.KVSUnit.PlaceHolderCode && tmp1.Code != Util.Files.KVS.KVSUnit.ScriptCode)
                                                {
                                                    string tmp1fname = null;

                                                    currow += 1;
                                                    if (minrelativeunitx - 1 >= 0)
                                                    {
                                                        net1.AddV(new LadderUnitModel(net1, LadderUnitTypes.VLine) { X = minrelativeunitx - 1, Y = currow - 1 });
                                                    }
                                                    for (int tmpi = colx; tmpi < nextcolx; tmpi++)
                                                    {
                                                        // For code 0x48, the first column becomes a
                                                        // PlcModule whose argument is unit.Args[0] remapped
                                                        // with the first format of
                                                        // LadderUnitModel.Formats[0]; if Remap fails, it is
                                                        // a horizontal line like the rest.
                                                        if (unit?.Code == 0x48 && tmpi == colx && parent.Parent.Remap(unit.Args[0], LadderUnitModel.Formats[0].Formats[0], out tmp1fname))
                                                        {
                                                            net1.Add(new LadderUnitModel(net1, LadderUnitTypes.PlcModule) { X = tmpi, Y = currow, InstArgs = new string[] { tmp1fname } });
                                                        }
                                                        else
                                                        {
                                                            net1.Add(new LadderUnitModel(net1, LadderUnitTypes.HLine) { X = tmpi, Y = currow });
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // RowCount covers the block; later columns of this source
                                        // row are placed on row currow, and the row end below adds
                                        // one more.
                                        net1.RowCount = currow + 1;
                                    }
                                    else
                                    {
                                        // Placed at the source column itself, with no right
                                        // alignment.
                                        net1.Add(_tocunt.ToUnit(net1, colx, currow));
                                    }
                                }
                                else
                                {
                                    // Cells with no remap or no format become an ApdUnit that is
                                    // drawn only in the last source column, at the right edge;
                                    // anywhere else it produces no output.
                                    _tocunt = ToUnitA(unit);

                                    // 绘出des区
                                    if (colx == origin.Ladder.ColCount - 1)
                                    {
                                        net1.Add(_tocunt.ToUnit(net1, GlobalSetting.LadderXCapacity - 1, currow));
                                    }
                                }
                            }
                        }
                    }

                    // 该行可能有VLine，但无指令，由此处标记出竖线
                    for (int tmpi = 0; tmpi < origin.Ladder.ColCount; tmpi++)
                    {
                        // Vertical lines are copied at their source column index on the current
                        // output row.
                        if (origin.Ladder.VLines[tmpi, rowaddr] != null)
                        {
                            net1.AddV(new LadderUnitModel(net1, LadderUnitTypes.VLine) { X = tmpi, Y = currow });
                        }
                    }

                    // 每行梯转换后，所在行+1
                    currow += 1;
                    // RowCount is set after each source row, so it covers the rows written so far.
                    net1.RowCount = currow;
                }
            }

            // 将剩余的后继切片放到网络末尾
            foreach (var net0t1 in net0scnt)
            {
                // Successor slices of the last group found have no later group to flush them, so
                // they are drawn here.
                _Convert(net0t1, net1, currow, GlobalSetting.LadderXCapacity);
                currow += net0t1.RowCount;
            }
        }

        /// <summary>
        /// Draws slice net0 into net1 from row down, using width columns that end at the right
        /// edge. Items and line flags for columns -ColCount + 1 to 0 are mapped by _GetRealX, and
        /// relative column 0 lands on the last column.
        /// </summary>
        protected void _Convert(KVSConvertNetwork net0, LadderNetworkModel net1, int row, int width)
        {
            foreach (var item in net0.Items)
            {
                net1.Add(item.ToUnit(net1, _GetRealX(net0, item.RelateX, width), row + item.RelateY));
            }

            for (int i = -net0.ColCount + 1; i <= 0; i++)
            {
                for (int j = 0; j < net0.RowCount; j++)
                {
                    if (net0.GetHLine(i, j))
                    {
                        net1.Add(new LadderUnitModel(net1, LadderUnitTypes.HLine) { X = _GetRealX(net0, i, width), Y = row + j });
                    }
                    if (net0.GetVLine(i, j))
                    {
                        net1.Add(new LadderUnitModel(net1, LadderUnitTypes.VLine) { X = _GetRealX(net0, i, width), Y = row + j });
                    }
                }
            }

            // When the slice is narrower than width, horizontal lines bridge the gap between its
            // left part and the right edge on each row whose right-edge cell is occupied. For
            // example, capacity 10, width 5 and ColCount 3 put relative -2 and -1 at columns 5 and
            // 6 and 0 at column 9, then fill 7 and 8.
            if (width > net0.ColCount)
            {
                for (int j = 0; j < net0.RowCount; j++)
                {
                    if (net1.GetChild(GlobalSetting.LadderXCapacity - 1, row + j) != null)
                    {
                        for (int i = GlobalSetting.LadderXCapacity - width + (net0.ColCount - 1); i < GlobalSetting.LadderXCapacity - 1; i++)
                        {
                            net1.Add(new LadderUnitModel(net1, LadderUnitTypes.HLine) { X = i, Y = row + j });
                        }
                    }
                }
            }

            // On the slice's first row only, horizontal lines run rightward from column
            // LadderXCapacity - ColCount until the first occupied cell.
            for (int i = -net0.ColCount + 1; i <= 0; i++)
            {
                int tmpx = GlobalSetting.LadderXCapacity + i - 1;
                if (net1.GetChild(tmpx, row) != null)
                {
                    break;
                }
                else
                {
                    net1.Add(new LadderUnitModel(net1, LadderUnitTypes.HLine) { X = tmpx, Y = row });
                }
            }
        }

        protected int _GetRealX(KVSConvertNetwork net, int relatex, int width)
        {
            // A negative relatex is placed inside the width-column span ending at the right edge;
            // 0 or above is pinned to the last column. With capacity 10, width 5 and ColCount 3,
            // -2 gives 10 - 5 + 1 - 1 = 5.
            return relatex < 0 ? (GlobalSetting.LadderXCapacity - width + (net.ColCount + relatex) - 1) : GlobalSetting.LadderXCapacity - 1;
        }

        protected virtual KVSConvertUnit ToUnitA(Util.Files.KVS.KVSUnit unit)
        {
            // Holds the unit verbatim as an ApdUnit: the format name first when there is one, then
            // every argument's string form.
            KVSConvertUnit net_unit = new KVSConvertUnit() { InstType = LadderUnitTypes.ApdUnit };
            if (unit.Format?.Name != null)
            {
                net_unit.Args.Add(unit.Format?.Name);
            }
            foreach (var arg in unit.Args)
            {
                net_unit.Args.Add(arg.ToString());
            }
            return net_unit;
        }

        protected virtual KVSConvertUnit ToUnitMov(Util.Files.KVS.KVSUnit lda, Util.Files.KVS.KVSUnit sta)
        {
            // The low three bits of lda.Row pick the width: 2 or 3 gives MovWUnit, 4 gives
            // MovDUnit, and anything else stays MovUnit.
            var shorttype = (byte)(lda.Row & 7);
            var unit = new KVSConvertUnit() { InstType = LadderUnitTypes.MovUnit };
            switch (shorttype)
            {
                case 2:
                case 3:
                    unit.InstType = LadderUnitTypes.MovWUnit;
                    break;

                case 4:
                    unit.InstType = LadderUnitTypes.MovDUnit;
                    break;
            }

            var fmt_lda = lda.Args[0].ToString();
            var fmt_sta = sta.Args[0].ToString();
            // unit.Format is read after InstType is chosen. If the first Remap fails, && skips the
            // second and fmt_sta keeps its ToString text. On any failure, the unit falls back to
            // an ApdUnit named MOV with both operand strings.
            if (!(parent.Parent.Remap(lda.Args[0], unit.Format.Formats[0], out fmt_lda) &&
                parent.Parent.Remap(sta.Args[0], unit.Format.Formats[1], out fmt_sta)))
            {
                unit.InstType = LadderUnitTypes.ApdUnit;
                unit.Args.Add("MOV");
            }
            unit.Args.Add(fmt_lda);
            unit.Args.Add(fmt_sta);
            return unit;
        }
    }
}
