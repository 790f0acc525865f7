namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD引脚的方向：输入画在元件左侧，输出和执行输出画在右侧
    /// </summary>
    public enum Enum_FBDValueIO
    {
        /// <summary>
        /// Member order sets the underlying values, 0 to 3.
        /// </summary>
        INPUT,
        INOUTPUT,
        OUTPUT,
        /// <summary>执行输出（ENO）</summary>
        EXEC
    }
}
