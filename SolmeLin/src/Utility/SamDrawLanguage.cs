namespace SolmeLin.Utility
{
    /// <summary>
    /// 宿主程序启动本程序时第二个参数给出的界面语言
    /// </summary>
    public enum SamDrawLanguage
    {
        /// <summary>
        /// Chinese is 0 and English is 1, so reordering changes the numbers.
        /// </summary>
        Chinese,
        English
    }
}
