using System.Windows.Media;
using SolmeLin.Core.Models;
using SolmeLin.Dock.Interface;
using SolmeLin.Shell.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 监视表窗口作为监视模型的视图和停靠面板
    /// </summary>
    public partial class MonitorWindow_New : IViewModel, IDockContent
    {
        public ushort DockID { get { return 5; } }
        public string Header { get { return SolmeLin.Utility.App.CultureIsZH_CN() ? "监视表" : "Monitor Table"; } }
        public ImageSource Icon { get { return null; } }

        IModel IViewModel.Core
        {
            get { return Core; }
            set { Core = (MonitorModel)value; }
        }

        IViewModel IViewModel.ViewParent { get { return ifparent?.VMDProj; } }

        public void Dispose()
        {
            Core = null;
        }
    }
}
