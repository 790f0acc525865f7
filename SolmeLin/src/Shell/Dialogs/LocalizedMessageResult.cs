namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 消息框结果
    /// </summary>
    public enum LocalizedMessageResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }
}
