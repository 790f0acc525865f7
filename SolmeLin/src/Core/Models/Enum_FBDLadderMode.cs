namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD图的运行模式
    /// </summary>
    public enum Enum_FBDLadderMode
    {
        /// <summary>编辑</summary>
        NORMAL
    }
}
