using System.Collections.Generic;
using System.Windows;

namespace SolmeLin.Shell
{
    /// <summary>
    /// 曲线图的数据源：坐标范围、单位和范围内的图元
    /// </summary>
    public interface IGridPenningSource
    {
        double XStart { get; }
        /// <summary>
        /// A length of zero or less is treated as 1e-6 by GridPenning.
        /// </summary>
        double XLength { get; }
        double YStart { get; }
        double YLength { get; }
        string XUnit { get; }
        string YUnit { get; }
        /// <summary>更大的X单位，依次以XValueBase的倍数换算</summary>
        IList<string> XUnitEx { get; }
        IList<int> XValueBase { get; }
        /// <summary>更大的Y单位，依次以YValueBase的倍数换算</summary>
        IList<string> YUnitEx { get; }
        IList<int> YValueBase { get; }
        /// <summary>与矩形相交的图元</summary>
        IEnumerable<IGridPenningEntity> GetEntities(Rect rect);
        /// <summary>最右侧（最新）的点</summary>
        Point GetRightsidePoint();
    }

    /// <summary>
    /// 带扫描线、刻度文字和变化通知的数据源
    /// </summary>
    public interface IGridPenningSourceEX : IGridPenningSource
    {
        bool IsScanXEnabled { get; }
        bool IsScanYEnabled { get; }
        double ScanX { get; }
        double ScanY { get; }
        string GetXUnit(double xvalue);
        string GetYUnit(double yvalue);
        event GridPenningEntityChangedEventHandler EntityChanged;
        event GridPenningSizeChangedEventHandler SizeChanged;
    }
}
