using System.Linq;
using System.Windows.Controls;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 工程比较中显示比较工程一侧的程序段：比较对范围内的程序段及其说明
    /// </summary>
    public class CompareDiagramViewModel : UserControl
    {
        private ProjectCompareViewModel parent;
        private CompareDiagramModel core;
        private CompareLadderPair pair;
        private ListBox list = new ListBox();

        public CompareDiagramViewModel(ProjectCompareViewModel _parent)
        {
            parent = _parent;
            Content = list;
        }

        public ProjectCompareViewModel ViewParent { get { return parent; } }
        /// <summary>
        /// Setting either Core or Pair rebuilds the list. Until both are set, the list is empty.
        /// </summary>
        public CompareDiagramModel Core { get { return core; } set { core = value; Update(); } }
        public CompareLadderPair Pair { get { return pair; } set { pair = value; Update(); } }

        private void Update()
        {
            var diagram = core?.Diagram;
            // NetStart and NetEnd are both inclusive; for example, 3..5 lists networks 3, 4 and 5
            // with their row counts and briefs.
            list.ItemsSource = diagram == null || pair == null ? new string[0]
                : diagram.Children.Where(n => n.ID >= pair.NetStart && n.ID <= pair.NetEnd)
                    .Select(n => string.Format("{0} {1}  ({2})  {3}", Properties.Resources.Network, n.ID, n.RowCount, n.Brief)).ToArray();
        }
    }
}
