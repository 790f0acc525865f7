namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD元件引脚的只读视图
    /// </summary>
    public interface IFBDValueModel
    {
        /// <summary>
        /// An empty Text with IsRouteOccupied false means the pin is still unfilled.
        /// </summary>
        IFBDUnitModel Parent { get; }
        /// <summary>格式在元件种类引脚表中的序号</summary>
        int ID { get; }
        /// <summary>在元件内的行</summary>
        int Y { get; }
        /// <summary>软元件或常数文本，空表示连线或未填写</summary>
        string Text { get; }
        /// <summary>是否已经连线</summary>
        bool IsRouteOccupied { get; }
        IFBDValueFormat Format { get; }
        /// <summary>对应梯形图操作数的格式，没有时为空</summary>
        IValueFormat VF { get; }
    }
}
