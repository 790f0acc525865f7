namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD网络的只读视图
    /// </summary>
    public interface IFBDNetworkModel
    {
        /// <summary>
        /// The grid is Width columns by Height rows. A unit covering several cells is returned by
        /// GetChild for each of those cells.
        /// </summary>
        int ID { get; }
        /// <summary>列数</summary>
        int Width { get; }
        /// <summary>行数</summary>
        int Height { get; }
        string Comment { get; }
        /// <summary>覆盖(x,y)格的元件，没有或越界时为空</summary>
        IFBDUnitModel GetChild(int x, int y);
        /// <summary>(x,y)格右侧通往下一行的竖线，没有或越界时为空</summary>
        IFBDUnitModel GetVLine(int x, int y);
    }
}
