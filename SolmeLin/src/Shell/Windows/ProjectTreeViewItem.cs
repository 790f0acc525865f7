using System.Windows.Controls;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 旧式工程树的结点：低4位为结点种类，其上各位为可用操作（见ProjectMenuItem）
    /// </summary>
    public class ProjectTreeViewItem : TreeViewItem
    {
        public ProjectTreeViewItem(object _relativeobject, int _flags)
        {
            RelativeObject = _relativeobject;
            Flags = _flags;
            Header = _relativeobject?.ToString();
        }

        public int Flags { get; private set; }
        public object RelativeObject { get; private set; }
    }
}
