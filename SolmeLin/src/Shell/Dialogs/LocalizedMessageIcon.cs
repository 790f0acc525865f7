namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 消息框图标
    /// </summary>
    public enum LocalizedMessageIcon
    {
        None,
        Information,
        Question,
        Warning,
        Error,
        Stop
    }
}
