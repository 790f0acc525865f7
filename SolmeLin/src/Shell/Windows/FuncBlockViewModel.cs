using System;
using System.Windows.Controls;
using System.Windows.Media;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 函数块的标签页：编辑代码，修改立即写回函数块
    /// </summary>
    public class FuncBlockViewModel : BaseTabItem
    {
        private FuncBlockModel core;
        private TextBox text = new TextBox() { AcceptsReturn = true, AcceptsTab = true, FontFamily = new FontFamily("Consolas"), HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        public FuncBlockViewModel(MainTabControl _tabcontrol, FuncBlockModel _core) : base(_tabcontrol)
        {
            core = _core;
            text.Text = core.Code ?? string.Empty;
            text.IsReadOnly = core.IsLibrary;
            text.TextChanged += (sender, e) => { if (core != null && core.Code != text.Text) core.Code = text.Text; };
            Content = text;
            core.View = this;
        }

        public FuncBlockModel Core { get { return core; } }
        /// <summary>编辑中的代码</summary>
        public string Code { get { return text.Text; } }
        public override string Header { get { return core?.Name ?? string.Empty; } }

        /// <summary>
        /// 把光标移到代码中的字符位置
        /// </summary>
        public void Select(int offset)
        {
            offset = Math.Max(0, Math.Min(offset, text.Text.Length));
            text.Focus();
            text.Select(offset, 0);
            text.ScrollToLine(text.GetLineIndexFromCharacterIndex(offset));
        }

        public override void Dispose()
        {
            if (core?.View == this) core.View = null;
            core = null;
            base.Dispose();
        }
    }
}
