using System.Collections.Generic;

namespace SolmeLin.Utility.Files.XD
{
    /// <summary>
    /// XD 的一个梯形图（主程序、子程序或中断）：Width 列 Height 行的单元格，行注释按行号排列；
    /// VLines[x, y] 为第 x 列右侧从第 y 行向下的竖线。SBRID、INTID 小于 0 表示不是子程序或中断。
    /// </summary>
    public class XDLadder
    {
        /// <summary>二维格子</summary>
        public class Grid
        {
            private Dictionary<long, XDUnit> cells = new Dictionary<long, XDUnit>();
            public XDUnit this[int x, int y]
            {
                get { XDUnit u; return cells.TryGetValue(((long)y << 32) + x, out u) ? u : null; }
                // Unlike the KVS grid, assigning null stores null instead of removing the cell;
                // reads return null either way.
                set { cells[((long)y << 32) + x] = value; }
            }
        }
        public XDLadder(string _name, int _width)
        {
            Name = _name;
            Width = _width;
        }
        public string Name { get; private set; }
        public int Width { get; private set; }
        public int Height { get; set; }
        /// <summary>
        /// -1 means neither a subroutine nor an interrupt.
        /// </summary>
        public int SBRID { get; set; } = -1;
        public int INTID { get; set; } = -1;
        public Grid Children { get; } = new Grid();
        public Grid VLines { get; } = new Grid();
        public List<XDLineComment> Lines { get; } = new List<XDLineComment>();
    }
}
