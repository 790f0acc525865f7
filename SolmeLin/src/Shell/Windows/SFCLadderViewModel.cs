using System.Linq;
using System.Windows.Controls;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 顺控图的标签页：列出各单元及检查出的错误
    /// </summary>
    public class SFCLadderViewModel : BaseTabItem
    {
        private SFCLadderModel core;
        private ListBox list = new ListBox();

        public SFCLadderViewModel(MainTabControl _tabcontrol, SFCLadderModel _core) : base(_tabcontrol)
        {
            core = _core;
            Content = list;
            DynamicUpdate();
        }

        public SFCLadderModel Core { get { return core; } }
        public override string Header { get { return "SFC"; } }

        /// <summary>
        /// 按模型刷新列表，有错的单元标出
        /// </summary>
        public void DynamicUpdate()
        {
            // Calls from other threads are re-posted to the UI thread, and the return keeps the
            // list from being touched off that thread.
            if (!Dispatcher.CheckAccess()) { Dispatcher.BeginInvoke(new System.Action(DynamicUpdate)); return; }
            if (core == null) { list.ItemsSource = null; return; }
            var errors = core.Check();
            // Each line reads like "(2,3) text", with "  !" appended when Check reported that
            // unit.
            list.ItemsSource = core.Children
                .Select(u => string.Format("({0},{1}) {2}{3}", u.X, u.Y, u, errors.Contains(u) ? "  !" : string.Empty)).ToArray();
        }
    }
}
