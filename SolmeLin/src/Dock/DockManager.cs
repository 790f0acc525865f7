using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolmeLin.Dock.Interface;

namespace SolmeLin.Dock
{
    /// <summary>
    /// 主窗口中的停靠区：每个停靠区是一个标签控件，面板作为其中一页显示；
    /// 面板也可以浮动到单独的窗口中
    /// </summary>
    public class DockManager
    {
        private readonly Window owner;
        /// <summary>
        /// Registration persists while a panel is hidden or floated, so Show can always dock it
        /// back.
        /// </summary>
        private readonly Dictionary<IDockContent, TabControl> places = new Dictionary<IDockContent, TabControl>();
        private readonly Dictionary<IDockContent, Window> floats = new Dictionary<IDockContent, Window>();

        public DockManager(Window _owner)
        {
            owner = _owner;
        }

        /// <summary>
        /// 指定面板停靠的标签控件（停靠区）
        /// </summary>
        public void Register(IDockContent content, TabControl place)
        {
            places[content] = place;
        }

        private TabItem Find(IDockContent content)
        {
            TabControl place;
            // A panel that was never registered is treated as not docked.
            if (!places.TryGetValue(content, out place)) return null;
            return place.Items.OfType<TabItem>().FirstOrDefault(t => t.Content == content);
        }

        public bool IsDocked(IDockContent content) { return Find(content) != null; }
        public bool IsFloated(IDockContent content) { return floats.ContainsKey(content); }

        /// <summary>
        /// 显示面板：浮动的激活其窗口，否则停靠并选中
        /// </summary>
        public void Show(IDockContent content)
        {
            Window window;
            if (floats.TryGetValue(content, out window)) { window.Activate(); return; }
            // Throws KeyNotFoundException for a panel that is neither floated nor registered.
            TabControl place = places[content];
            TabItem tab = Find(content);
            if (tab == null)
            {
                tab = new TabItem() { Header = content.Header, Content = content };
                place.Items.Add(tab);
            }
            // The area may have been collapsed when its last tab was removed, so it is made
            // visible again.
            place.Visibility = Visibility.Visible;
            place.SelectedItem = tab;
        }

        /// <summary>
        /// 隐藏面板：从停靠区或浮动窗口中移除
        /// </summary>
        public void Hide(IDockContent content)
        {
            Window window;
            if (floats.TryGetValue(content, out window))
            {
                // The entry is removed before Close, so the Closed handler finds nothing and does
                // no more.
                floats.Remove(content);
                // The panel is detached so it can later be put into a tab or another window.
                window.Content = null;
                window.Close();
                return;
            }
            TabItem tab = Find(content);
            if (tab == null) return;
            TabControl place = places[content];
            place.Items.Remove(tab);
            // Detached for the same reason, before the panel is floated or shown again.
            tab.Content = null;
            if (place.Items.Count == 0) place.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 把面板移到单独的窗口中，关闭窗口即隐藏面板
        /// </summary>
        public void Float(IDockContent content)
        {
            if (IsFloated(content)) return;
            // The panel is taken out of its tab first, since a WPF element can have only one
            // parent.
            Hide(content);
            var window = new Window() { Title = content.Header, Owner = owner, Width = 480, Height = 360, Content = content, ShowInTaskbar = false };
            // This covers the user closing the window; when Hide closed it, the entry is already
            // gone.
            window.Closed += (sender, e) => { if (floats.ContainsKey(content)) { floats.Remove(content); window.Content = null; } };
            floats.Add(content, window);
            window.Show();
        }
    }
}
