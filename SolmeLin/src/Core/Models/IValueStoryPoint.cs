namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 值线故事中的一个采样点
    /// </summary>
    public interface IValueStoryPoint
    {
        /// <summary>是否整数点</summary>
        bool IsInt { get; }
        /// <summary>是否浮点点</summary>
        bool IsFloat { get; }
        /// <summary>相对采样开始的时间（毫秒）</summary>
        int TimeMS { get; }
        /// <summary>整数值（浮点向零取整）</summary>
        int ValueI { get; }
        /// <summary>双精度值</summary>
        double ValueD { get; }
    }
}
