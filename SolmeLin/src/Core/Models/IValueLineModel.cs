namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 值线（监视曲线）模型：按时间记录各监视值
    /// </summary>
    public interface IValueLineModel : IModel
    {
        /// <summary>采样开始的时刻（毫秒）</summary>
        int StartTime { get; }
        /// <summary>最近一次采样的时刻（毫秒）</summary>
        int CurrentTime { get; }
    }
}
