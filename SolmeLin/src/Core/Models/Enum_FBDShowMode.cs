namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD图的显示刷新方式
    /// </summary>
    public enum Enum_FBDShowMode
    {
        /// <summary>刷新指令元件的状态</summary>
        REFRESH_PT_STATES
    }
}
