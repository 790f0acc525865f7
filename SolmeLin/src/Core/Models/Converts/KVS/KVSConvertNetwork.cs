/*
 * Collects a converted ladder fragment as a grid: converted instruction units plus per-row bit
 * masks marking horizontal and vertical wire segments, along with how many rows and columns the
 * fragment spans. Columns are addressed by zero or negative x, and column -x is stored as bit -x
 * of a row's 16-bit mask. Each Set method raises RowCount and ColCount as needed to cover the cell
 * it touches. The count properties are also writable, so callers can override the extent directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSConvertNetwork
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public KVSConvertNetwork()
        {
            items = new List<KVSConvertUnit>();
            hlines = new List<ushort>();
            vlines = new List<ushort>();
            rowcount = 0;
            colcount = 0;
        }

        /// <summary>
        /// 指令列表
        /// </summary>
        private List<KVSConvertUnit> items;

        public IList<KVSConvertUnit> Items
        {
            get { return items; }
        }

        /// <summary>
        /// 横线列表
        /// </summary>
        private List<ushort> hlines;

        public IList<ushort> HLines
        {
            get { return hlines; }
        }

        /// <summary>
        /// 竖线列表
        /// </summary>
        private List<ushort> vlines;

        public IList<ushort> VLines
        {
            get { return vlines; }
        }

        /// <summary>
        /// 占用的行数
        /// </summary>
        private int rowcount;

        public int RowCount
        {
            get { return rowcount; }
            set { rowcount = value; }
        }

        /// <summary>
        /// 占用的列数
        /// </summary>
        private int colcount;

        public int ColCount
        {
            get { return colcount; }
            set { colcount = value; }
        }

        /// <summary>
        /// 设置横线
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetHLine(int x, int y)
        {
            // The extent is the furthest cell plus one: SetHLine(-3, 2) makes ColCount at least 4
            // and RowCount at least 3.
            colcount = Math.Max(colcount, -x + 1);
            rowcount = Math.Max(rowcount, y + 1);
            // Pads the mask list with empty rows until index y exists; for y = 2 on an empty list,
            // three zero masks are added.
            while (y >= hlines.Count())
                hlines.Add(0);
            // Sets bit -x of row y; with x = -3 this ORs in 0x0008. Only x from -15 to 0 lands
            // inside the 16-bit mask.
            hlines[y] |= (ushort)(1 << -x);
        }

        /// <summary>
        /// 设置竖线
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetVLine(int x, int y)
        {
            colcount = Math.Max(colcount, -x + 1);
            rowcount = Math.Max(rowcount, y + 1);
            // Same padding and bit layout as SetHLine, applied to the vertical-line masks.
            while (y >= vlines.Count())
                vlines.Add(0);
            vlines[y] |= (ushort)(1 << -x);
        }

        /// <summary>
        /// 获取横线
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool GetHLine(int x, int y)
        {
            // Rows never set report no line instead of throwing; otherwise bit -x of that row's
            // mask is tested.
            return y < hlines.Count() && (hlines[y] >> -x & 1) != 0;
        }

        /// <summary>
        /// 获取竖线
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool GetVLine(int x, int y)
        {
            return y < vlines.Count() && (vlines[y] >> -x & 1) != 0;
        }

        /// <summary>
        /// 设置指令
        /// </summary>
        /// <param name="unit"></param>
        public void SetUnit(KVSConvertUnit unit)
        {
            // A unit only widens the extent from its RelateX and RelateY; it does not touch the
            // line masks.
            colcount = Math.Max(colcount, -unit.RelateX + 1);
            rowcount = Math.Max(rowcount, unit.RelateY + 1);
            items.Add(unit);
        }
    }
}
