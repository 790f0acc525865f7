namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD图的编辑模式
    /// </summary>
    public enum Enum_FBDEditMode
    {
        /// <summary>选择</summary>
        SELECT
    }
}
