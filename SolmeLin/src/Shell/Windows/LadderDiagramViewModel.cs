using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 程序的标签页：列出各程序段，可选中某一程序段的单元格
    /// </summary>
    public class LadderDiagramViewModel : BaseTabItem, IViewModel
    {
        private LadderDiagramModel core;
        private ListBox list = new ListBox();

        public LadderDiagramViewModel(MainTabControl _tabcontrol, LadderDiagramModel _core) : base(_tabcontrol)
        {
            Content = list;
            Core = _core;
        }

        public LadderDiagramModel Core
        {
            get { return core; }
            set
            {
                if (core == value) return;
                var old = core;
                core = null;
                if (old != null && old.View == this) old.View = null;
                core = value;
                if (core != null && core.View != this) core.View = this;
                Refresh();
                InvokePropertyChanged("Header");
            }
        }
        IModel IViewModel.Core { get { return Core; } set { Core = (LadderDiagramModel)value; } }
        IViewModel IViewModel.ViewParent { get { return IFParent?.VMDProj; } }

        public override string Header { get { return core?.Name ?? string.Empty; } }

        /// <summary>选中的单元格</summary>
        public int SelectX { get; private set; }
        public int SelectY { get; private set; }
        /// <summary>选择状态，复制时随单元一起放进剪贴板</summary>
        public SelectStatus SelectState { get; private set; }

        public void Refresh()
        {
            list.ItemsSource = core == null ? new string[0]
                : core.Children.Select(n => string.Format("{0} {1}  {2}", Properties.Resources.Network, n.ID, n.Brief)).ToArray();
        }

        /// <summary>
        /// 选中并显示程序段中的单元格
        /// </summary>
        public void Select(LadderNetworkModel network, int x, int y)
        {
            Refresh();
            int index = core.Children.IndexOf(network);
            if (index < 0) return;
            SelectX = x;
            SelectY = y;
            SelectState = SelectStatus.SingleSelected;
            list.SelectedIndex = index;
            list.ScrollIntoView(list.SelectedItem);
        }

        public override void Dispose()
        {
            Core = null;
            base.Dispose();
        }
    }
}
