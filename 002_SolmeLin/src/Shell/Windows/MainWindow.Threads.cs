using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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
