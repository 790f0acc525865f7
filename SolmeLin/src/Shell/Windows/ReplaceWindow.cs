using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 替换面板（放在ReplaceWindowGrid中）：查找的文字或替换的文字改变后，由查找/替换线程刷新结果和替换预览
    /// </summary>
    public class ReplaceWindow : UserControl
    {
        /// <summary>
        /// Read from the search thread while the text boxes' handlers write them, hence volatile.
        /// </summary>
        private InteractionFacade ifparent;
        private TextBox tbinput;
        private TextBox tbchange;
        private ListBox lbresult;
        private volatile bool inputchanged;
        private volatile bool replacechanged;
        private LadderUnitModel[] results;

        public ReplaceWindow(InteractionFacade _ifparent)
        {
            ifparent = _ifparent;
            // Starts empty so a preview refresh before the first search lists nothing instead of
            // failing on null.
            results = new LadderUnitModel[0];
            tbinput = new TextBox();
            tbinput.TextChanged += (sender, e) => { inputchanged = true; };
            tbchange = new TextBox();
            tbchange.TextChanged += (sender, e) => { replacechanged = true; };
            var btreplace = new Button { Content = Properties.Resources.MainWindow_Replace };
            btreplace.Click += (sender, e) => ReplaceAll();
            lbresult = new ListBox();
            var panel = new DockPanel();
            foreach (UIElement top in new UIElement[] { tbinput, tbchange, btreplace })
            {
                DockPanel.SetDock(top, System.Windows.Controls.Dock.Top);
                panel.Children.Add(top);
            }
            panel.Children.Add(lbresult);
            Content = panel;
        }

        public InteractionFacade IFParent { get { return ifparent; } }
        public TextBox TB_Input { get { return tbinput; } }
        public TextBox TB_Change { get { return tbchange; } }
        /// <summary>查找的文字改变后还没有刷新结果</summary>
        public bool InputChanged { get { return inputchanged; } }
        /// <summary>替换的文字改变后还没有刷新预览</summary>
        public bool ReplaceChanged { get { return replacechanged; } }

        /// <summary>
        /// 按查找的文字重新查找，并刷新预览
        /// </summary>
        public void TB_Input_Update()
        {
            // Cleared before searching, so an edit made during the search sets it again and causes
            // another refresh.
            inputchanged = false;
            results = FindWindow.Search(ifparent.MDProj, tbinput.Text).ToArray();
            TB_Change_Update();
        }

        /// <summary>
        /// 刷新每个结果替换后的文字
        /// </summary>
        public void TB_Change_Update()
        {
            replacechanged = false;
            lbresult.ItemsSource = results.Select(u => FindWindow.Describe(u, u + " -> " + Replace(u))).ToArray();
        }

        /// <summary>
        /// 单元替换后的文字，不分大小写
        /// </summary>
        private string Replace(LadderUnitModel unit)
        {
            // Regex.Escape makes the search text match literally, and both texts are trimmed. For
            // example, "LD X0" with search "x0" and replacement "Y1" becomes "LD Y1".
            return Regex.Replace(unit.ToString(), Regex.Escape(tbinput.Text.Trim()), tbchange.Text.Trim(), RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 把每个结果换成替换后的指令，放在原来的格中；替换后不是合法指令的单元保持不变
        /// </summary>
        private void ReplaceAll()
        {
            // Units without a parent have no grid to receive the new unit, so they are skipped.
            foreach (var unit in results.Where(u => u.Parent != null))
            {
                LadderUnitModel newunit;
                try
                {
                    newunit = LadderUnitModel.Parse(unit.Parent, Replace(unit));
                }
                catch (FormatException)
                {
                    // Replaced text that does not parse as an instruction leaves this unit
                    // unchanged.
                    continue;
                }
                // The new unit takes the cell of the unit it replaces.
                newunit.X = unit.X;
                newunit.Y = unit.Y;
                unit.Parent.Add(newunit);
            }
            // Search again so the results and preview refer to the units now in the grids.
            TB_Input_Update();
        }
    }
}
