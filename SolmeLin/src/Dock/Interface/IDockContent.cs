using System.Windows.Media;

namespace SolmeLin.Dock.Interface
{
    /// <summary>
    /// 可停靠在主窗口中的面板
    /// </summary>
    public interface IDockContent
    {
        /// <summary>面板编号，每种面板各不相同</summary>
        ushort DockID { get; }
        /// <summary>面板标题</summary>
        string Header { get; }
        /// <summary>面板图标，可为空</summary>
        ImageSource Icon { get; }
    }
}
