namespace SolmeLin.Core.Print
{
    /// <summary>
    /// 续行：超出页宽的一行从第X列起在后面接着打印，两边用“*ID”标记对应
    /// </summary>
    public class SamPrintContinueLine
    {
        private int id;
        private int x;
        private int y;

        /// <summary>
        /// Immutable after construction; the ID pairs the two marks of one continued line.
        /// </summary>
        public SamPrintContinueLine(int _id, int _x, int _y)
        {
            id = _id;
            x = _x;
            y = _y;
        }

        /// <summary>续行编号</summary>
        public int ID { get { return id; } }
        /// <summary>续接的列</summary>
        public int X { get { return x; } }
        /// <summary>续接的行</summary>
        public int Y { get { return y; } }
    }
}
