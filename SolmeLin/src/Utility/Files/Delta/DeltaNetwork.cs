using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>Delta 程序中的一个网络：Width 列 Height 行的单元，竖线 [x, y] 在第 x 列左侧从第 y 行连到下一行</summary>
    public class DeltaNetwork
    {
        private Dictionary<long, DeltaUnit> units = new Dictionary<long, DeltaUnit>();
        private HashSet<long> vlines = new HashSet<long>();
        public int Width { get; set; }
        public int Height { get; set; }
        public string Comment { get; set; }

        public DeltaUnit GetUnit(int x, int y)
        {
            DeltaUnit u;
            // The key packs y into the high 32 bits and x into the low bits: (2, 3) gives 3·2³² +
            // 2. Keys stay distinct only for non-negative x.
            return units.TryGetValue(((long)y << 32) + x, out u) ? u : null;
        }
        public void SetUnit(int x, int y, DeltaUnit unit)
        {
            // Overwrites the unit's X and Y so they match its cell; any unit already in that cell
            // is replaced.
            unit.X = x;
            unit.Y = y;
            units[((long)y << 32) + x] = unit;
        }
        /// <summary>有竖线时返回其位置，否则为 null</summary>
        public object GetVLine(int x, int y)
        {
            // A new array on every call; callers need only test for null.
            return vlines.Contains(((long)y << 32) + x) ? (object)new int[] { x, y } : null;
        }
        public void SetVLine(int x, int y)
        {
            vlines.Add(((long)y << 32) + x);
        }
    }
}
