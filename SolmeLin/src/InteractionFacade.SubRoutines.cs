using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolmeLin.Core.Models;

namespace SolmeLin
{
    /// <summary>
    /// 插入子程序：从程序旁的插件库载入子程序插入器，编辑后把生成的子程序加入工程
    /// </summary>
    public partial class InteractionFacade
    {
        #region 插入子程序
        /// <summary>
        /// 插入器的编辑界面：插入器的类（或其基类）的全名到插件中编辑控件的全名，控件的Params属性接收插入器
        /// </summary>
        private static readonly Dictionary<string, string> ladExSubEditors = new Dictionary<string, string>
        {
            { "Draverio.DALVATO.DALVATOParams", "Draverio.DALVATO.Shell.DALVATOView" },
            { "Draverio.DALVATO.DALVATOAttributeParams", "Draverio.DALVATO.Shell.DALVATOParamsAttributeView" },
        };

        /// <summary>
        /// 插入子程序对话框：列出插件中的条目（按目录），在插件的编辑界面中编辑所选条目，命名后加入打开的工程
        /// </summary>
        public void ShowCreateSubRoutineDialog()
        {
            if (mdProj == null) return;
            // Plug-ins are loaded from the directory that holds this assembly, not from the
            // working directory.
            string directory = Path.GetDirectoryName(typeof(InteractionFacade).Assembly.Location);
            // 每项：插入器和条目在GetCreates中的序号（条目在确定时重新取得，以反映编辑后的参数）
            var entries = new List<Tuple<ILadExSubCreator, int>>();
            var list = new ListBox();
            foreach (ILadExSubCreator creator in LadExSubCreators.Load(directory, mdProj))
            {
                int index = 0;
                foreach (ILadExSubCreate create in creator.GetCreates())
                {
                    // The index counts only within one creator's GetCreates. Entries are added in
                    // the same order as list items, so list.SelectedIndex also indexes entries.
                    entries.Add(Tuple.Create(creator, index++));
                    list.Items.Add(new ListBoxItem
                    {
                        Content = string.Format("{0} / {1} ({2})", create.DirectoryPath, create.DefaultName, creator.GetType().Name),
                        ToolTip = create.Description,
                    });
                }
            }
            var description = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
            var editor = new ContentControl();
            var namebox = new TextBox { Width = 240, Margin = new Thickness(4) };
            var ok = new Button { Content = Properties.Resources.Ensure, IsDefault = true, Width = 80, Margin = new Thickness(4) };
            var cancel = new Button { Content = "Cancel", IsCancel = true, Width = 80, Margin = new Thickness(4) };
            var bottom = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            bottom.Children.Add(namebox);
            bottom.Children.Add(ok);
            bottom.Children.Add(cancel);
            var panel = new DockPanel();
            DockPanel.SetDock(bottom, System.Windows.Controls.Dock.Bottom);
            DockPanel.SetDock(list, System.Windows.Controls.Dock.Left);
            DockPanel.SetDock(description, System.Windows.Controls.Dock.Top);
            list.Width = 280;
            panel.Children.Add(bottom);
            panel.Children.Add(list);
            panel.Children.Add(description);
            panel.Children.Add(new ScrollViewer { Content = editor, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });
            var window = new Window
            {
                Title = Properties.Resources.PTV_New_SubRoutine,
                Owner = wndMain,
                Width = 1000,
                Height = 720,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = panel,
            };
            list.SelectionChanged += (sender, e) =>
            {
                if (list.SelectedIndex < 0) return;
                var entry = entries[list.SelectedIndex];
                // GetCreates is called again here, so it must return the entries in the same order
                // and number on every call.
                ILadExSubCreate create = entry.Item1.GetCreates().ElementAt(entry.Item2);
                description.Text = create.Description;
                namebox.Text = create.DefaultName;
                // A null editor leaves the content area empty, and the entry can still be added
                // with its current parameters.
                editor.Content = _CreateLadExSubEditor(entry.Item1);
            };
            ok.Click += (sender, e) =>
            {
                if (list.SelectedIndex < 0) return;
                var entry = entries[list.SelectedIndex];
                ILadExSubCreate create = entry.Item1.GetCreates().ElementAt(entry.Item2);
                // The typed name is set on a freshly fetched entry just before adding it.
                create.Name = namebox.Text;
                try
                {
                    LadExSubCreators.AddSubRoutine(mdProj, create);
                }
                catch (Exception ex) when (ex is ArgumentException || ex is FormatException)
                {
                    MessageBox.Show(window, ex.Message, window.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Setting DialogResult closes the window.
                window.DialogResult = true;
            };
            // Selecting the first item fires SelectionChanged, which fills the description, the
            // name and the editor before the window appears.
            if (list.Items.Count > 0) list.SelectedIndex = 0;
            window.ShowDialog();
            // The title is updated whether the dialog ended with OK or Cancel.
            wndMain.UpdateTitle();
        }

        /// <summary>
        /// 建立插入器的编辑控件并把插入器交给它的Params属性；插件中没有对应控件时返回空
        /// </summary>
        private static FrameworkElement _CreateLadExSubEditor(ILadExSubCreator creator)
        {
            // The walk goes from the creator's own type up through its base types, so a subclass
            // of a mapped type gets that type's editor. The most derived match wins.
            for (Type type = creator.GetType(); type != null; type = type.BaseType)
            {
                string editorname;
                if (type.FullName == null || !ladExSubEditors.TryGetValue(type.FullName, out editorname)) continue;
                // The editor is looked up in the assembly that defines the matched type.
                Type editortype = type.Assembly.GetType(editorname);
                // A mapped editor that cannot be found ends the search, and base types are not
                // tried.
                if (editortype == null) return null;
                var editor = (FrameworkElement)Activator.CreateInstance(editortype);
                // The editor must have a public Params property that accepts the creator.
                editortype.GetProperty("Params").SetValue(editor, creator);
                return editor;
            }
            return null;
        }
        #endregion
    }
}
