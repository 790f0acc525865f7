using System;

namespace SolmeLin.Utility
{
    /// <summary>
    /// 界面语言的切换通知
    /// </summary>
    public static class ResourceExtension
    {
        /// <summary>界面语言改变后发生，界面据此刷新本地化的文字</summary>
        public static event EventHandler ResourceLanaguageChanged;

        /// <summary>
        /// 界面语言已改变，通知各界面
        /// </summary>
        public static void InvokeLanaguageChanged()
        {
            // The sender is always null. With no handler attached nothing happens, and handlers
            // stay attached until they are removed.
            ResourceLanaguageChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
