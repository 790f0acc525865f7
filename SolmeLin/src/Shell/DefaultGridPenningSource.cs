using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SolmeLin.Shell
{
    /// <summary>
    /// 没有数据时曲线图使用的空数据源：X为0到1000ms，Y为0到100
    /// </summary>
    public class DefaultGridPenningSource : IGridPenningSource
    {
        public double XStart { get { return 0; } }
        public double XLength { get { return 1000; } }
        public double YStart { get { return 0; } }
        public double YLength { get { return 100; } }
        public string XUnit { get { return "ms"; } }
        public string YUnit { get { return string.Empty; } }
        public IList<string> XUnitEx { get { return new string[] { "s", "min", "h" }; } }
        public IList<int> XValueBase { get { return new int[] { 1000, 60, 60 }; } }
        public IList<string> YUnitEx { get { return new string[0]; } }
        public IList<int> YValueBase { get { return new int[0]; } }
        public IEnumerable<IGridPenningEntity> GetEntities(Rect rect) { return Enumerable.Empty<IGridPenningEntity>(); }
        public Point GetRightsidePoint() { return new Point(0, 0); }
    }
}
