using System.Windows;

namespace SolmeLin.Shell
{
    /// <summary>
    /// 曲线图中的一个图元，ColorID选择GridPenningPanel.RGBA_Pens中的颜色
    /// </summary>
    public interface IGridPenningEntity
    {
        /// <summary>
        /// GridPenning uses only the low three bits to pick a colour.
        /// </summary>
        int ColorID { get; }
    }

    /// <summary>
    /// 一条线段
    /// </summary>
    public interface IGridPenningLine : IGridPenningEntity
    {
        bool IsReal { get; }
        Point Start { get; }
        Point End { get; }
    }

    /// <summary>
    /// 可按X求Y的函数曲线，channel为各自独立的查找游标
    /// </summary>
    public interface IGridPenningFunctionXY : IGridPenningEntity
    {
        double XMin { get; }
        double XMax { get; }
        bool GetY(double x, ref double y);
        bool GetY(double x, ref double y, int channel);
        bool GetYString(double x, ref string y);
        bool GetYString(double x, ref string y, int channel);
    }

    /// <summary>
    /// 开关量标尺：画在图下方的一行通断条
    /// </summary>
    public interface IGridPenningBoolRuler : IGridPenningEntity
    {
        string Name { get; }
        /// <summary>第几行标尺，-1为不显示</summary>
        int RulerID { get; }
        double XMin { get; }
        double XMax { get; }
        bool GetY(double x, ref bool y);
        bool GetY(double x, ref bool y, int channel);
        /// <summary>区间[x1, x2]内的状态，sp为最后一次变化的位置</summary>
        bool GetMsg(double x1, double x2, ref GridPenningBoolRangeResults result, ref double sp);
    }

    /// <summary>
    /// 开关量在一个区间内的状态
    /// </summary>
    public enum GridPenningBoolRangeResults
    {
        /// <summary>
        /// GridPenning draws OFF as a low bar and every other value as a full bar.
        /// </summary>
        OFF, ON, POS, NEG, MIXED
    }
}
