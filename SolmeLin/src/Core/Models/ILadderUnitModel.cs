namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 梯形图的一个单元（剪贴板等只读的使用者看到的部分）
    /// </summary>
    public interface ILadderUnitModel
    {
        /// <summary>列坐标</summary>
        int X { get; }
        /// <summary>行坐标</summary>
        int Y { get; }
        /// <summary>指令表中的指令名，连线为空</summary>
        string InstName { get; }
    }
}
