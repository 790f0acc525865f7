namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 窗口之间传递的事件参数
    /// </summary>
    public interface IWindowEventArgs
    {
        int Flags { get; }
        object TargetedObject { get; }
        object RelativeObject { get; }
    }
}
