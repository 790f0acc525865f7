namespace SolmeLin.Utility
{
    /// <summary>
    /// 宿主程序启动本程序时第一个参数给出的命令
    /// </summary>
    public enum SamDrawCode
    {
        /// <summary>
        /// Values follow declaration order from 0, so reordering changes each member's number.
        /// </summary>
        RNew,
        NewProject,
        ROpen,
        ROpenRCompile,
        ROpenRSave,
        Developer
    }
}
