using System.Windows.Media;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 主标签页中显示一个程序的页
    /// </summary>
    public class MainTabDiagramItem : BaseTabItem
    {
        private LadderDiagramViewModel ldvmodel;

        public MainTabDiagramItem(MainTabControl _tabcontrol, LadderDiagramViewModel _ldvmodel) : base(_tabcontrol)
        {
            ldvmodel = _ldvmodel;
            Content = ldvmodel;
        }

        public LadderDiagramViewModel LDVModel { get { return ldvmodel; } }
        public override string Header { get { return ldvmodel.Header; } }
        public override ImageSource Icon { get { return ldvmodel.Icon; } }

        public override void Dispose()
        {
            ldvmodel.Dispose();
            base.Dispose();
        }
    }
}
