using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SolmeLin.Core.Print
{
    /* 梯形图打印设置：打印哪些程序块（顺序、网络范围），是否打印元件注释 */
    public class PrintLadderSettings : INotifyPropertyChanged
    {
        private SamPrinter parent;
        private List<PrintLadderItem> items; // 打印的程序块，按打印顺序
        private List<PrintLadderItem> others; // 不打印的程序块
        private bool iscommentvisible;

        public PrintLadderSettings(SamPrinter _parent)
        {
            parent = _parent;
            items = new List<PrintLadderItem>();
            others = new List<PrintLadderItem>();
            iscommentvisible = true;
            Refresh();
        }

        public SamPrinter Parent { get { return parent; } }
        public IList<PrintLadderItem> Items { get { return items; } }
        public IList<PrintLadderItem> Others { get { return others; } }

        /* 是否打印元件注释 */
        public bool IsCommentVisible
        {
            get { return iscommentvisible; }
            set { iscommentvisible = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsCommentVisible")); }
        }

        /// <summary>
        /// 按工程当前的程序块更新：删去已不存在的，新的程序块加入打印（主程序在前），保留已有的选择、顺序和范围
        /// </summary>
        public void Refresh()
        {
            var project = parent.Parent;
            var diagrams = new List<Models.LadderDiagramModel>();
            // The main diagram goes first and is excluded from the rest, so it is never added
            // twice.
            if (project?.MainDiagram != null) diagrams.Add(project.MainDiagram);
            if (project != null) diagrams.AddRange(project.Diagrams.Where(d => d != project.MainDiagram));
            // Items whose diagram has left the project are dropped from both lists before new ones
            // are added.
            items.RemoveAll(item => !diagrams.Contains(item.Core));
            others.RemoveAll(item => !diagrams.Contains(item.Core));
            // A diagram already in either list keeps its place. Only unseen diagrams are appended,
            // and they go to the printed list, so new diagrams print by default.
            foreach (var dia in diagrams)
                if (!items.Any(item => item.Core == dia) && !others.Any(item => item.Core == dia))
                    items.Add(new PrintLadderItem(dia));
        }

        /// <summary>
        /// 开始打印第一个程序块，没有时返回false
        /// </summary>
        public bool ToFirst(SamPrintStatus status)
        {
            return Enter(status, 0);
        }

        /// <summary>
        /// 开始打印下一个程序块，没有时返回false
        /// </summary>
        public bool ToNext(SamPrintStatus status)
        {
            int index = items.FindIndex(item => item.Core == status.Diagram);
            // If the current diagram is no longer in the printed list, index is -1 and printing
            // stops instead of restarting at the first item.
            return index >= 0 && Enter(status, index + 1);
        }

        private bool Enter(SamPrintStatus status, int index)
        {
            // An index past the end means every diagram has been printed.
            if (index >= items.Count) return false;
            status.Data = items[index].Core;
            status.Phase = Enum_SamPrintStatus.LadderTitle;
            status.ItemIndex = 0;
            status.SubIndex = 0;
            return true;
        }

        /// <summary>
        /// 开始打印当前程序块范围内的第一个网络；范围为空时进入网络状态，由ToNextNetwork结束这个程序块
        /// </summary>
        public bool ToFirstNetwork(SamPrintStatus status)
        {
            var item = Find(status);
            // Cursor and table continuation are reset, so the first network starts fresh.
            status.SubIndex = status.CursorX = status.CursorY = 0;
            status.IsTableContinue = false;
            // For an empty range, ItemIndex is set to Last, or to -1 when the diagram is not
            // found. The following ToNextNetwork then sees Last+1 outside the range and returns
            // false.
            if (item == null || item.First > item.Last)
            {
                status.Phase = Enum_SamPrintStatus.Network;
                status.ItemIndex = item?.Last ?? -1;
                return false;
            }
            status.Phase = Enum_SamPrintStatus.NetworkTitle;
            status.ItemIndex = item.First;
            return true;
        }

        /// <summary>
        /// 开始打印范围内的下一个网络，已是最后一个时返回false
        /// </summary>
        public bool ToNextNetwork(SamPrintStatus status)
        {
            var item = Find(status);
            int next = status.ItemIndex + 1;
            // Stepping outside the range in either direction stops the diagram, including a next
            // below First left over from an empty range.
            if (item == null || next < item.First || next > item.Last) return false;
            status.Phase = Enum_SamPrintStatus.NetworkTitle;
            status.ItemIndex = next;
            status.SubIndex = status.CursorX = status.CursorY = 0;
            return true;
        }

        private PrintLadderItem Find(SamPrintStatus status)
        {
            return items.FirstOrDefault(item => item.Core == status.Diagram);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
