namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 顺控单元的只读视图
    /// </summary>
    public interface ISFCUnitModel
    {
        /// <summary>列坐标</summary>
        int X { get; }
        /// <summary>行坐标</summary>
        int Y { get; }
        /// <summary>检查结果的信息，没有问题时为空串</summary>
        string Message { get; }
    }
}
