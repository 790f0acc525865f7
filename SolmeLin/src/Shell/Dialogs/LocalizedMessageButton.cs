namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 消息框按钮组合
    /// </summary>
    public enum LocalizedMessageButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel
    }
}
