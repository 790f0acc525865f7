using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 查找面板（放在FindWindowGrid中）：输入的文字改变后，由查找/替换线程调用TB_Input_Update刷新结果
    /// </summary>
    public class FindWindow : UserControl
    {
        private InteractionFacade ifparent;
        private TextBox tbinput;
        private ListBox lbresult;
        private volatile bool inputchanged;
        private LadderUnitModel[] results;

        public FindWindow(InteractionFacade _ifparent)
        {
            ifparent = _ifparent;
            results = new LadderUnitModel[0];
            tbinput = new TextBox();
            tbinput.TextChanged += (sender, e) => { inputchanged = true; };
            lbresult = new ListBox();
            // 双击结果跳到该单元
            lbresult.MouseDoubleClick += (sender, e) =>
            {
                var unit = lbresult.SelectedIndex >= 0 ? results[lbresult.SelectedIndex] : null;
                if (unit?.Parent != null) ifparent.Navigate(unit.Parent, unit.X, unit.Y);
            };
            var panel = new DockPanel();
            DockPanel.SetDock(tbinput, System.Windows.Controls.Dock.Top);
            panel.Children.Add(tbinput);
            panel.Children.Add(lbresult);
            Content = panel;
        }

        public InteractionFacade IFParent { get { return ifparent; } }
        public TextBox TB_Input { get { return tbinput; } }
        /// <summary>输入改变后还没有刷新结果</summary>
        public bool InputChanged { get { return inputchanged; } }
        /// <summary>找到的单元</summary>
        public IList<LadderUnitModel> Results { get { return results; } }

        /// <summary>
        /// 按输入重新查找（在界面线程中调用）
        /// </summary>
        public void TB_Input_Update()
        {
            inputchanged = false;
            results = Search(ifparent.MDProj, tbinput.Text).ToArray();
            lbresult.ItemsSource = results.Select(u => Describe(u, u.ToString())).ToArray();
        }

        /// <summary>
        /// 工程中指令文字（如“LD X0”）包含text的单元，不分大小写；text为空时没有结果
        /// </summary>
        public static IEnumerable<LadderUnitModel> Search(ProjectModel project, string text)
        {
            if (project == null || string.IsNullOrWhiteSpace(text))
                return Enumerable.Empty<LadderUnitModel>();
            text = text.Trim();
            return project.Diagrams.SelectMany(d => d.Children).SelectMany(n => n.Children)
                .Where(u => u.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// 结果的一行：程序名、网络序号、坐标和文字
        /// </summary>
        public static string Describe(LadderUnitModel unit, string text)
        {
            return string.Format("{0} [{1}] ({2},{3}): {4}", unit.Parent?.Parent?.Name, unit.Parent?.ID, unit.X, unit.Y, text);
        }
    }
}
