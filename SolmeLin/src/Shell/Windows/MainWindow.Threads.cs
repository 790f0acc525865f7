using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolmeLin.Dock;
using SolmeLin.Dock.Interface;
using SolmeLin.Core.Models;
using SolmeLin.Global;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 主窗口的文件菜单中最近打开和备份的工程，以及三键快捷键（Ctrl+K之后再按一个键）
    /// </summary>
    public partial class MainWindow
    {
        private ProjectFileManager mngprojfile;
        private List<IThreeHotKey> threehotkeys = new List<IThreeHotKey>();
        private bool threehotkeyled;

        #region Project files
        /// <summary>
        /// 文件菜单打开时，按工程列表重新生成“最近打开”和“备份”两个子菜单
        /// </summary>
        public void AttachProjectFileMenus(ProjectFileManager _mngprojfile)
        {
            mngprojfile = _mngprojfile;
            MI_File.SubmenuOpened += OnFileSubmenuOpened;
            AttachThreeHotKeys();
        }

        private void OnFileSubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource != MI_File) return;
            FillProjectFileMenu(MI_Recent, mngprojfile.Recents);
            FillProjectFileMenu(MI_Backup, mngprojfile.Backups);
        }

        private void FillProjectFileMenu(MenuItem menu, IList<ProjectFileInfo> infos)
        {
            menu.Items.Clear();
            foreach (ProjectFileInfo info in infos)
            {
                var item = new MenuItem { Header = info.Header, ToolTip = info.FileName, Tag = info.FileName };
                item.Click += OnProjectFileClick;
                menu.Items.Add(item);
            }
            menu.IsEnabled = menu.Items.Count > 0;
        }

        private void OnProjectFileClick(object sender, RoutedEventArgs e)
        {
            ifparent.LoadProject((string)((MenuItem)sender).Tag, true);
        }
        #endregion

        #region Find and replace
        /// <summary>
        /// 查找、替换面板放进各自的FindWindowGrid/ReplaceWindowGrid，由“视图”菜单打开为浮动窗口
        /// </summary>
        public void AttachFindReplace(DockManager dockmanager, FindWindow find, ReplaceWindow replace)
        {
            var findgrid = new FindWindowGrid();
            findgrid.Children.Add(find);
            var replacegrid = new ReplaceWindowGrid();
            replacegrid.Children.Add(replace);
            MI_View.Items.Add(new Separator());
            foreach (IDockContent content in new IDockContent[] { findgrid, replacegrid })
            {
                var item = new MenuItem { Header = content.Header };
                item.Click += (sender, e) => { dockmanager.Float(content); dockmanager.Show(content); };
                MI_View.Items.Add(item);
            }
        }
        #endregion

        #region Clipboard
        /// <summary>
        /// 标签页中的复制（Ctrl+C）和粘贴（Ctrl+V）：程序页复制选中的程序段，把复制的程序段粘贴到选中的之后（单元粘贴进选中的程序段）；
        /// 顺控页复制选中的单元，粘贴到已有单元的下方
        /// </summary>
        public void AttachClipboard(MainTabControl tabcontrol)
        {
            tabcontrol.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, (sender, e) =>
            {
                if (SelectedNetwork() != null) LocalizedClipboard.Copy(SelectedLadder(), SelectedNetwork());
                else if (SelectedSFCUnit() != null) LocalizedClipboard.Copy(new[] { SelectedSFCUnit() }, SelectedSFCUnit().X, SelectedSFCUnit().Y);
            }, (sender, e) => e.CanExecute = SelectedNetwork() != null || SelectedSFCUnit() != null));
            tabcontrol.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (sender, e) => Paste(),
                (sender, e) => e.CanExecute = SelectedNetwork() != null && LocalizedClipboard.AssertNetwork()
                    || tabcontrol.CurrentItem is SFCLadderViewModel && LocalizedClipboard.AssertSFC()));
        }

        /// <summary>定时自动保存（每GlobalSetting.SaveTimeSpan分钟）的开关</summary>
        private void OnAutoSaveClick(object sender, RoutedEventArgs e)
        {
            GlobalSetting.IsSavedByTime = MI_AutoSave.IsChecked;
        }

        private LadderDiagramViewModel SelectedLadder()
        {
            return ifparent.CurrentLadder;
        }

        /// <summary>程序页的列表中选中的程序段</summary>
        private LadderNetworkModel SelectedNetwork()
        {
            var view = SelectedLadder();
            int index = (view?.Content as ListBox)?.SelectedIndex ?? -1;
            return index >= 0 && index < view.Core.Children.Count ? view.Core.Children[index] : null;
        }

        /// <summary>顺控页的列表中选中的单元</summary>
        private SFCUnitModel SelectedSFCUnit()
        {
            var view = ifparent.TCMain.CurrentItem as SFCLadderViewModel;
            int index = (view?.Content as ListBox)?.SelectedIndex ?? -1;
            return index >= 0 && index < view.Core.Children.Count ? view.Core.Children[index] : null;
        }

        private void Paste()
        {
            var network = SelectedNetwork();
            var sfc = (ifparent.TCMain.CurrentItem as SFCLadderViewModel)?.Core;
            var data = network != null ? LocalizedClipboard.Paste(network) : sfc != null ? LocalizedClipboard.Paste(sfc) : null;
            if (data is LocalizedClipboardData_Networks networks)
            {
                int id = network.ID + 1;
                foreach (var n in networks.Networks) n.ID = id++;
                network.Parent.ReplaceN(new LadderNetworkModel[0], networks.Networks);
                SelectedLadder().Refresh();
            }
            else if (data is LocalizedClipboardData_Units units)
            {
                foreach (var unit in units.Units) network.Add(unit);
            }
            else if (data is LocalizedClipboardData_SFC sfcdata && sfcdata.Units.Count > 0)
            {
                int dy = (sfc.Children.Count > 0 ? sfc.Children.Max(u => u.Y) + 1 : 0) - sfcdata.Units.Min(u => u.Y);
                foreach (var unit in sfcdata.Units) unit.Y += dy;
                try { sfc.Add(sfcdata.Units); }
                catch (InvalidOperationException) { }
                (ifparent.TCMain.CurrentItem as SFCLadderViewModel).DynamicUpdate();
            }
            data?.Dispose();
        }
        #endregion

        #region Three-key hot keys
        /// <summary>
        /// Ctrl+K之后：S保存，O打开，N新建；B添加断点，R删除断点，T断点设置，J跳到断点。
        /// 断点命令在主窗口上执行，由绑定了它们的编辑器处理，没有绑定时不执行。
        /// </summary>
        private void AttachThreeHotKeys()
        {
            threehotkeys.Add(new FuncThreeHotKey(() => ifparent.MDProj != null, () => ifparent.SaveProject(false), new KeyPartTwo(Key.S)) { ShowMessage = MI_Save.Header.ToString() });
            threehotkeys.Add(new FuncThreeHotKey(() => true, () => { OnOpenClick(this, null); return true; }, new KeyPartTwo(Key.O)) { ShowMessage = MI_Open.Header.ToString() });
            threehotkeys.Add(new FuncThreeHotKey(() => true, () => { OnNewClick(this, null); return true; }, new KeyPartTwo(Key.N)) { ShowMessage = MI_New.Header.ToString() });
            threehotkeys.Add(new GlobalThreeHotKey(this, BreakpointCommand.Add, new KeyPartTwo(Key.B)));
            threehotkeys.Add(new GlobalThreeHotKey(this, BreakpointCommand.Remove, new KeyPartTwo(Key.R)));
            threehotkeys.Add(new GlobalThreeHotKey(this, BreakpointCommand.Setting, new KeyPartTwo(Key.T)));
            threehotkeys.Add(new GlobalThreeHotKey(this, BreakpointCommand.JumpTo, new KeyPartTwo(Key.J)));
            PreviewKeyDown += OnThreeHotKeyDown;
        }

        private void OnThreeHotKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            // 按住的修饰键不结束等待
            if (key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftShift || key == Key.RightShift
                || key == Key.LeftAlt || key == Key.RightAlt)
                return;
            if (threehotkeyled)
            {
                threehotkeyled = false;
                IThreeHotKey hotkey = threehotkeys.FirstOrDefault(h => h.Assert(key));
                if (hotkey != null)
                {
                    if (hotkey.CanExecute) hotkey.Execute();
                    e.Handled = true;
                }
            }
            else if (KeyPartTwo.AssertPartOne(Keyboard.Modifiers, key))
            {
                threehotkeyled = true;
                e.Handled = true;
            }
        }
        #endregion
    }
}
