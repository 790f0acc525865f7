namespace SolmeLin.Utility
{
    /// <summary>
    /// 本程序的启动信息
    /// </summary>
    public class SolmeLinStartInfo
    {
        /// <summary>
        /// 是否为RT1061内核的版本
        /// </summary>
        public bool IsRT1061 { get; set; }
    }
}
