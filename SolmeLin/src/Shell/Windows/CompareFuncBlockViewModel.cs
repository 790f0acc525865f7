using System;
using System.Windows.Controls;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 工程比较中显示比较工程一侧的函数块代码，选中比较对中不同的行
    /// </summary>
    public class CompareFuncBlockViewModel : UserControl
    {
        private ProjectCompareViewModel parent;
        private CompareFuncBlockModel core;
        private CompareTextPair pair;
        private TextBox text = new TextBox() { IsReadOnly = true, AcceptsReturn = true, FontFamily = new System.Windows.Media.FontFamily("Consolas"), HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        public CompareFuncBlockViewModel(ProjectCompareViewModel _parent)
        {
            parent = _parent;
            Content = text;
        }

        public ProjectCompareViewModel ViewParent { get { return parent; } }
        public CompareFuncBlockModel Core { get { return core; } set { core = value; Update(); } }
        public CompareTextPair Pair { get { return pair; } set { pair = value; Update(); } }

        private void Update()
        {
            text.Text = core?.Code ?? string.Empty;
            // LineCount is -1 before the box has layout; in that case nothing is selected and the
            // call is not repeated.
            if (pair == null || text.LineCount <= 0) return;
            int first = Math.Min(pair.Line1, text.LineCount - 1);
            int last = Math.Min(pair.Line2, text.LineCount - 1);
            int start = text.GetCharacterIndexFromLineIndex(first);
            int end = text.GetCharacterIndexFromLineIndex(last) + text.GetLineLength(last);
            // When Line2 is before Line1, the selection is empty at the start of Line1.
            text.Select(start, Math.Max(0, end - start));
            text.ScrollToLine(first);
        }
    }
}
