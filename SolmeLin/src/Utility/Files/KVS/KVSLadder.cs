using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>
    /// KVS 模块的梯形图：ColCount 列 RowCount 行的单元格，每行有一个行信息（注释、脚本），
    /// VLines[x, y] 表示第 x 列右侧从第 y 行连到第 y+1 行的竖线，HLines[x, y] 表示第 x 列第 y 行的横线。
    /// </summary>
    public class KVSLadder
    {
        /// <summary>二维格子，可按 [x, y] 取值，并可枚举所有非空的格子（按行、列的顺序）</summary>
        public class Grid<T> : IEnumerable<T> where T : class
        {
            private KVSLadder parent;
            private Dictionary<long, T> cells = new Dictionary<long, T>();
            public Grid(KVSLadder _parent) { parent = _parent; }
            public T this[int x, int y]
            {
                // The key puts y in the high 32 bits and x in the low, so x must not be negative
                // or it borrows from the row.
                get { T t; return cells.TryGetValue(((long)y << 32) + x, out t) ? t : null; }
                // Assigning null removes the cell, so enumeration never meets empty entries.
                set { if (value == null) cells.Remove(((long)y << 32) + x); else cells[((long)y << 32) + x] = value; }
            }
            /// <summary>列 x1..x2、行 y1..y2（都含两端）中的非空格子</summary>
            public IEnumerable<T> SelectRange(int x1, int x2, int y1, int y2)
            {
                // Lazy: cells are read as the sequence is walked, so edits made meanwhile are
                // seen.
                for (int y = y1; y <= y2; y++)
                    for (int x = x1; x <= x2; x++)
                    {
                        T t = this[x, y];
                        if (t != null) yield return t;
                    }
            }
            public IEnumerator<T> GetEnumerator()
            {
                // Only cells inside ColCount × RowCount are enumerated. Cells placed outside can
                // still be reached by index.
                return SelectRange(0, parent.ColCount - 1, 0, parent.RowCount - 1).GetEnumerator();
            }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }

        /// <summary>一条竖线</summary>
        public class VLine
        {
            public int X { get; set; }
            public int Y { get; set; }
        }

        /// <summary>一条横线</summary>
        public class HLine
        {
            public int X { get; set; }
            public int Y { get; set; }
        }

        public KVSLadder(KVSModule _parent, int _colcount)
        {
            parent = _parent;
            colcount = _colcount;
            children = new Grid<KVSUnit>(this);
            vlines = new Grid<VLine>(this);
            hlines = new Grid<HLine>(this);
        }

        private KVSModule parent;
        private int colcount;
        private List<KVSLadderLine> lines = new List<KVSLadderLine>();
        private Grid<KVSUnit> children;
        private Grid<VLine> vlines;
        private Grid<HLine> hlines;

        public KVSModule Parent { get { return parent; } }
        public int ColCount { get { return colcount; } }
        public int RowCount { get { return lines.Count; } }
        public IList<KVSLadderLine> Lines { get { return lines; } }
        public Grid<KVSUnit> Children { get { return children; } }
        public Grid<VLine> VLines { get { return vlines; } }
        public Grid<HLine> HLines { get { return hlines; } }

        /// <summary>添加一行</summary>
        public KVSLadderLine AddLine()
        {
            // The new line's Y is its index, which holds while lines are only appended.
            var line = new KVSLadderLine(this, lines.Count);
            lines.Add(line);
            return line;
        }

        /// <summary>放置一个单元</summary>
        public void Add(KVSUnit unit, int x, int y)
        {
            // Replaces any unit already at (x, y) and keeps the unit's own X and Y in step with
            // its cell.
            unit.X = x;
            unit.Y = y;
            children[x, y] = unit;
        }

        /// <summary>
        /// 该单元右侧直接相连的指令：沿横向向右越过横线和没有格式的单元，
        /// 途经竖线时也沿分支向下查找；占位符不算指令。
        /// </summary>
        public IEnumerable<KVSUnit> GetNextsNotLine(KVSUnit unit)
        {
            var result = new List<KVSUnit>();
            // A fresh visited set is used per call, so results do not carry over between queries.
            FindNexts(unit.X, unit.Y, result, new HashSet<long>());
            return result;
        }

        private void FindNexts(int x, int y, List<KVSUnit> result, HashSet<long> visited)
        {
            // Each start cell is walked once. Without this, vertical lines that join again would
            // repeat work or recurse endlessly.
            if (!visited.Add(((long)y << 32) + x)) return;
            for (int cx = x; ; cx++)
            {
                // 本格右侧的竖线：向下的分支
                if (vlines[cx, y] != null && y + 1 < RowCount)
                    FindNexts(cx, y + 1, result, visited);
                // The walk ends at the right edge.
                if (cx + 1 >= colcount) return;
                KVSUnit next = children[cx + 1, y];
                // An empty cell with a horizontal line continues the path; an empty cell without
                // one ends it.
                if (next == null && hlines[cx + 1, y] != null) continue;
                if (next == null) return;
                // Placeholders and units with no format are stepped over like wires.
                if (next.Code == KVSUnit.PlaceHolderCode || next.Format == null) continue;
                // Several branches can reach the same unit, but it is listed once.
                if (!result.Contains(next)) result.Add(next);
                return;
            }
        }
    }
}
