namespace Draverio.DALVATO.Curves
{
#pragma warning disable 1591

    /// <summary>
    /// 表示中间点的结构。
    /// </summary>
    public struct MidPoint
    {

        /// <summary>
        /// 初始化 Draverio.DALVATO.Curves.MidPoint 结构的新实例。
        /// </summary>
        public MidPoint(int _x, int _y)
            : this()
        {
            // default(MidPoint) is (0, 0). Curve.GetMidPoint returns it for an out-of-range index.
            X = _x;
            Y = _y;
        }

        /// <summary>
        /// 该中间点的横坐标。
        /// </summary>
        public int X { get; set; }
        /// <summary>
        /// 该中间点的纵坐标。
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// 返回包含该中间点数据的文本。
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0},{1})", X, Y);
        }

    }

#pragma warning restore 1591
}
