namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD元件种类的只读视图
    /// </summary>
    public interface IFBDUnitType
    {
        /// <summary>
        /// Tell kinds apart by E, not by Name, which is display text.
        /// </summary>
        Enum_FBDUnitType E { get; }
        /// <summary>显示的名称</summary>
        string Name { get; }
        Enum_FBDUnitShape Shape { get; }
        /// <summary>是否基本元件（非指令方框），基本元件不显示引脚名</summary>
        bool IsBase();
    }
}
