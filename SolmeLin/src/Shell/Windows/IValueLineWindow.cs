using System.ComponentModel;
using SolmeLin.Dock.Interface;
using SolmeLin.Shell.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 数值趋势窗口
    /// </summary>
    public interface IValueLineWindow : IWindow, IViewModel, IDockContent, INotifyPropertyChanged
    {
        void ZoomIn();
        void ZoomOut();
        void MoveUp();
        void MoveDown();
        void MoveLeft();
        void MoveRight();
    }
}
