using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 软元件初始化窗口（标签页）：列出工程中要初始化的软元件、初始值和数据类型，可添加、删除和修改；
    /// 内容是工程的软元件初始化表（ValueManager.EleInits），随工程保存，打印时读其中的各项
    /// </summary>
    public class ElementInitializeWindow : BaseTabItem, IElementInitializeWindow
    {
        private static readonly ImageSource icon = new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/EleInit_En.png"));

        private InteractionFacade ifparent;
        private TextBox tbname;
        private DataGrid dgitems;

        public ElementInitializeWindow(MainTabControl _tabcontrol) : base(_tabcontrol)
        {
            // Kept in its own field so it still works after the base Dispose clears the tab
            // control.
            ifparent = _tabcontrol.IFParent;
            tbname = new TextBox { Width = 120, Margin = new Thickness(4) };
            tbname.KeyDown += (sender, e) => { if (e.Key == Key.Enter) Add(); };
            var btadd = new CustomButton { Content = Properties.Resources.Add, Margin = new Thickness(4) };
            btadd.Click += (sender, e) => Add();
            var btremove = new CustomButton { Content = Properties.Resources.MainWindow_Del, Margin = new Thickness(4) };
            btremove.Click += (sender, e) =>
            {
                // The selection is copied first, because removing rows from the bound collection
                // changes SelectedItems during the loop.
                foreach (var item in dgitems.SelectedItems.OfType<ElementInitializeModel>().ToArray())
                    ifparent.MDProj?.ValueManager.EleInits.Remove(item);
                // Called even when nothing was removed. Without a project, InvokeModify is skipped
                // by the null check.
                Modify();
            };
            var tools = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (var element in new UIElement[] { new TextBlock { Text = Properties.Resources.Element, Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center }, tbname, btadd, btremove })
                tools.Children.Add(element);

            dgitems = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false };
            dgitems.Columns.Add(new DataGridTextColumn { Header = Properties.Resources.Element, Binding = new Binding("ShowName"), IsReadOnly = true });
            // A value the model rejects by throwing is shown as a cell error instead of escaping
            // the edit.
            dgitems.Columns.Add(new DataGridTextColumn { Header = Properties.Resources.On_Off_Value, Binding = new Binding("ShowValue") { ValidatesOnExceptions = true } });
            var combo = new FrameworkElementFactory(typeof(ComboBox));
            combo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ShowTypes"));
            // The type is written on every selection change, not when focus leaves.
            combo.SetBinding(Selector.SelectedIndexProperty, new Binding("SelectIndex") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            dgitems.Columns.Add(new DataGridTemplateColumn { Header = Properties.Resources.Data_Type, CellTemplate = new DataTemplate { VisualTree = combo } });
            // Only committed edits mark the project modified; cancelled edits do not.
            dgitems.CellEditEnding += (sender, e) => { if (e.EditAction == DataGridEditAction.Commit) Modify(); };
            // 数据类型的下拉框直接改写模型
            dgitems.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler((sender, e) => { if (e.OriginalSource is ComboBox && e.RemovedItems.Count > 0) Modify(); }));

            var dock = new DockPanel();
            DockPanel.SetDock(tools, System.Windows.Controls.Dock.Top);
            dock.Children.Add(tools);
            dock.Children.Add(dgitems);
            Content = dock;
            // With no project open the grid starts empty. Update has to be called again after the
            // project changes.
            Update();
        }

        public override string Header { get { return Properties.Resources.MainWindow_Soft_Element_Init; } }
        public override ImageSource Icon { get { return icon; } }

        /// <summary>工程中要初始化的软元件，没有工程时为空</summary>
        public IEnumerable<IElementInitializeModel> Elements
        {
            get { return ifparent.MDProj?.ValueManager.EleInits ?? Enumerable.Empty<IElementInitializeModel>(); }
        }

        /// <summary>显示打开的工程的软元件初始化表</summary>
        public void Update()
        {
            // A null project clears the grid.
            dgitems.ItemsSource = ifparent.MDProj?.ValueManager.EleInits;
        }

        /// <summary>
        /// 加入输入的软元件：工程中没有时提示，已在表中时选中它
        /// </summary>
        private void Add()
        {
            var manager = ifparent.MDProj?.ValueManager;
            if (manager == null) return;
            var info = manager[tbname.Text];
            // A name the manager cannot resolve yields EmptyInfo. The user is warned and the typed
            // text is kept.
            if (info == manager.EmptyInfo)
            {
                ifparent.ShowWarning(Properties.Resources.Exceed_Adddress);
                return;
            }
            // An element already in the table is not added a second time; its existing row is
            // selected instead.
            var item = manager.EleInits.FirstOrDefault(e => e.ShowName == info.Name);
            if (item == null)
            {
                item = new ElementInitializeModel(info);
                manager.EleInits.Add(item);
                Modify();
            }
            dgitems.SelectedItem = item;
            dgitems.ScrollIntoView(item);
            // The box is cleared only after the element was found.
            tbname.Clear();
        }

        private void Modify()
        {
            ifparent.MDProj?.InvokeModify(this);
        }
    }
}
