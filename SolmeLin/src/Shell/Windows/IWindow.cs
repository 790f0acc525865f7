namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 主窗口中的窗口：通过Post把事件交给交互中心，由它转发给其他窗口
    /// </summary>
    public interface IWindow
    {
        IInteractionFacade IFParent { get; }
        event IWindowEventHandler Post;
    }
}
