using System.Collections.Generic;

namespace SolmeLin.Core.Helpers
{
    /// <summary>
    /// CSV中的一条数值曲线：地址和各点的时间（毫秒）
    /// </summary>
    public interface ICSVValueLine
    {
        CSVValueInfo ValueInfo { get; }
        /// <summary>
        /// The Values of the derived interfaces pair with Times by index.
        /// </summary>
        IList<uint> Times { get; }
    }

    /// <summary>浮点数曲线</summary>
    public interface ICSVValueLineF : ICSVValueLine
    {
        IList<float> Values { get; }
    }

    /// <summary>整数曲线</summary>
    public interface ICSVValueLineI : ICSVValueLine
    {
        IList<int> Values { get; }
    }
}
