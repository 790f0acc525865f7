namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD元件的图形
    /// </summary>
    public enum Enum_FBDUnitShape
    {
        /// <summary>连线，穿过所在格</summary>
        Left,
        /// <summary>方框，占Width×Height格，左侧输入右侧输出</summary>
        Right,
        /// <summary>触点与线圈，占一列三行：上行软元件，中行符号，下行第二操作数</summary>
        Column
    }
}
