/*
 * Wraps an Enum_LineType value so it can be bound as a list item, with a display text provided by
 * ToString.
 */
namespace Draverio.DALVATO.Curves
{
    /// <summary>
    /// 表示曲线类型，以提供数据绑定封装。
    /// </summary>
    public class LineType
    {
        private Enum_LineType e;

        /// <summary>
        /// 初始化 Draverio.DALVATO.Curves.LineType 类的新实例。
        /// </summary>
        public LineType(Enum_LineType _e)
        {
            e = _e;
        }

        /// <summary>
        /// 获取该类型的枚举值。
        /// </summary>
        public Enum_LineType E
        {
            get { return e; }
        }

        /// <summary>
        /// 返回该类型的文字表示形式。
        /// </summary>
        public override string ToString()
        {
            switch (e)
            {
                case Enum_LineType.Line:
                    return "直线";
                case Enum_LineType.Polygen2:
                    return "二次曲线";
                case Enum_LineType.Polygen3:
                    return "三次曲线";
                case Enum_LineType.Sin:
                    return "正弦曲线";
                case Enum_LineType.Exp:
                    return "自然指数曲线";
                default:
                    // Values outside the five named members fall back to object.ToString, which
                    // yields the class's full type name.
                    return base.ToString();
            }
        }

    }
}
