using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolmeLin.Shell.Windows;

namespace SolmeLin.Shell
{
    public interface IMainTabControl : IWindow
    {
        void ShowItem(BaseTabItem item);
        void CloseItem(BaseTabItem item);
    }

    public enum TabAction { SelectionChanged, Opened, Closed }

    public class MainTabControlEventArgs : IWindowEventArgs
    {
        public MainTabControlEventArgs(TabAction _action, BaseTabItem _item)
        {
            Action = _action;
            Item = _item;
        }

        public TabAction Action { get; private set; }
        public BaseTabItem Item { get; private set; }
        /// <summary>
        /// Flags is the TabAction as int: SelectionChanged 0, Opened 1, Closed 2.
        /// </summary>
        public int Flags { get { return (int)Action; } }
        public object TargetedObject { get { return Item; } }
        public object RelativeObject { get { return null; } }
    }

    /// <summary>
    /// 主窗口中央的标签页：每页是一个BaseTabItem，标签头显示其Header，可关闭
    /// </summary>
    public class MainTabControl : TabControl, IMainTabControl
    {
        private InteractionFacade ifparent;

        public MainTabControl(InteractionFacade _ifparent)
        {
            ifparent = _ifparent;
        }

        public InteractionFacade IFParent { get { return ifparent; } }
        IInteractionFacade IWindow.IFParent { get { return ifparent; } }
        /// <summary>
        /// The empty delegate lets Post be raised without a null check.
        /// </summary>
        public event IWindowEventHandler Post = delegate { };

        /// <summary>
        /// This list mirrors the open pages under a lock so other threads can read it; Items itself
        /// belongs to the UI thread.
        /// </summary>
        private readonly List<BaseTabItem> tabitems = new List<BaseTabItem>();
        /// <summary>打开的页（副本，可在其他线程中遍历）</summary>
        public BaseTabItem[] TabItems { get { lock (tabitems) return tabitems.ToArray(); } }

        /// <summary>当前显示的页</summary>
        public BaseTabItem CurrentItem { get { return (SelectedItem as TabItem)?.Content as BaseTabItem; } }

        private TabItem Find(BaseTabItem item)
        {
            // Tabs are matched by reference to the item, and ShowItem adds each item at most once.
            return Items.OfType<TabItem>().FirstOrDefault(t => t.Content == item);
        }

        /// <summary>
        /// 显示一页，没有打开时先加入
        /// </summary>
        public void ShowItem(BaseTabItem item)
        {
            TabItem tab = Find(item);
            if (tab == null)
            {
                var close = new Button() { Content = "×", Padding = new Thickness(2, 0, 2, 0), Margin = new Thickness(4, 0, 0, 0) };
                close.Click += (sender, e) => CloseItem(item);
                var header = new StackPanel() { Orientation = Orientation.Horizontal };
                header.Children.Add(new Image() { Source = item.Icon, Width = 16, Height = 16 });
                header.Children.Add(new TextBlock() { Text = item.Header });
                header.Children.Add(close);
                tab = new TabItem() { Header = header, Content = item };
                Items.Add(tab);
                lock (tabitems) tabitems.Add(item);
                // Opened is posted before the tab is selected, so listeners see Opened, then
                // SelectionChanged.
                Post(this, new MainTabControlEventArgs(TabAction.Opened, item));
            }
            SelectedItem = tab;
        }

        public void CloseItem(BaseTabItem item)
        {
            TabItem tab = Find(item);
            if (tab == null) return;
            // Removing the selected tab can change the selection and post SelectionChanged before
            // Closed.
            Items.Remove(tab);
            lock (tabitems) tabitems.Remove(item);
            // The item is detached from the tab, but listeners still get it through the Closed
            // event.
            tab.Content = null;
            Post(this, new MainTabControlEventArgs(TabAction.Closed, item));
        }

        /// <summary>
        /// 关闭并释放所有页（关闭工程时）
        /// </summary>
        public void Reset()
        {
            // The snapshot is needed because CloseItem removes tabs from Items during the loop.
            foreach (var item in Items.OfType<TabItem>().Select(t => t.Content).OfType<BaseTabItem>().ToArray())
            {
                CloseItem(item);
                // Pages are disposed only here; CloseItem alone leaves them alive.
                item.Dispose();
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            Post(this, new MainTabControlEventArgs(TabAction.SelectionChanged, CurrentItem));
        }
    }
}
