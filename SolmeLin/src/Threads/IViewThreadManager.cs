namespace SolmeLin.Threads
{
    /// <summary>
    /// 界面更新线程：定时刷新主标签页中可见的编辑器
    /// </summary>
    public interface IViewThreadManager
    {
        InteractionFacade Parent { get; }
        /// <summary>
        /// Stays true after Abort until the thread has actually ended.
        /// </summary>
        bool ThAlive { get; }
        void Start();
        void Abort();
    }
}
