namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD引脚格式的只读视图
    /// </summary>
    public interface IFBDValueFormat
    {
        /// <summary>引脚名，如EN、S1</summary>
        string Name { get; }
        /// <summary>方向</summary>
        Enum_FBDValueIO IO { get; }
        /// <summary>能否连线到其它元件的引脚</summary>
        bool CanRoute { get; }
        /// <summary>是否对应梯形图指令的操作数</summary>
        bool ToPT { get; }
        /// <summary>对应的操作数序号</summary>
        int PTID { get; }
    }
}
