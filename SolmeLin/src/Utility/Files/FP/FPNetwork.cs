using System.Collections.Generic;

namespace SolmeLin.Utility.Files.FP
{
    /// <summary>FP 梯形图的一个网络：Width 列 Height 行，每格都有单元（空格为连线）；VLines[x, y] 为第 x 列左侧向下的竖线</summary>
    public class FPNetwork
    {
        public class Grid<T> where T : class
        {
            private Dictionary<long, T> cells = new Dictionary<long, T>();
            public T this[int x, int y]
            {
                // Same y-high, x-low key packing as DeltaNetwork; an unset cell reads as null.
                get { T t; return cells.TryGetValue(((long)y << 32) + x, out t) ? t : null; }
                set { cells[((long)y << 32) + x] = value; }
            }
        }
        public int Width { get; set; }
        public int Height { get; set; }
        public Grid<FPUnit> Children { get; } = new Grid<FPUnit>();
        /// <summary>
        /// A non-null value means a line is present; the value itself is not inspected.
        /// </summary>
        public Grid<object> VLines { get; } = new Grid<object>();
    }
}
