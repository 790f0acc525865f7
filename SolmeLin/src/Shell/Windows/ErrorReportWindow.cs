using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SolmeLin.Dock.Interface;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 错误列表：编译得到的错误和警告，双击一行跳到出错处
    /// </summary>
    public class ErrorReportWindow : UserControl, IWindow, IDockContent
    {
        private InteractionFacade ifparent;
        private List<ErrorReportElement> items = new List<ErrorReportElement>();
        private ErrorReportToggleButtonInfo[] infos;
        private ToggleButton[] toggles;
        private DataGrid grid;

        public ErrorReportWindow(InteractionFacade _ifparent)
        {
            ifparent = _ifparent;
            infos = new[] { new ErrorReportToggleButtonInfo(this, 0), new ErrorReportToggleButtonInfo(this, 1) };
            var bar = new StackPanel() { Orientation = Orientation.Horizontal };
            toggles = infos.Select(info =>
            {
                var content = new StackPanel() { Orientation = Orientation.Horizontal, DataContext = info };
                content.Children.Add(new Image() { Source = info.Icon, Width = 16, Height = 16 });
                var text = new TextBlock() { Margin = new Thickness(4, 0, 0, 0) };
                text.SetBinding(TextBlock.TextProperty, new Binding("Text"));
                content.Children.Add(text);
                var toggle = new ToggleButton() { Content = content, IsChecked = true, Margin = new Thickness(2) };
                toggle.Click += (sender, e) => Refresh();
                bar.Children.Add(toggle);
                return toggle;
            }).ToArray();
            grid = new DataGrid() { AutoGenerateColumns = false, IsReadOnly = true, SelectionMode = DataGridSelectionMode.Single };
            grid.Columns.Add(new DataGridTextColumn() { Header = SolmeLin.Utility.App.CultureIsZH_CN() ? "描述" : "Message", Binding = new Binding("Message") });
            grid.Columns.Add(new DataGridTextColumn() { Header = SolmeLin.Utility.App.CultureIsZH_CN() ? "位置" : "Location", Binding = new Binding("Location") });
            grid.MouseDoubleClick += OnGridDoubleClick;
            var panel = new DockPanel();
            DockPanel.SetDock(bar, System.Windows.Controls.Dock.Top);
            panel.Children.Add(bar);
            panel.Children.Add(grid);
            Content = panel;
        }

        public InteractionFacade IFParent { get { return ifparent; } }
        IInteractionFacade IWindow.IFParent { get { return ifparent; } }
        public event IWindowEventHandler Post = delegate { };

        public ushort DockID { get { return 2; } }
        public string Header { get { return Properties.Resources.ErrorReportWindow_Error; } }
        public ImageSource Icon { get { return null; } }

        public int ErrorCount { get { return items.Count(i => i.IsError); } }
        public int WarningCount { get { return items.Count(i => i.IsWarning); } }
        public IList<ErrorReportElement> Items { get { return items; } }

        /// <summary>
        /// 换成新的错误列表
        /// </summary>
        public void Update(IEnumerable<ErrorReportElement> elements)
        {
            items = elements.ToList();
            foreach (var info in infos) info.Update();
            Refresh();
        }

        private void Refresh()
        {
            bool showerror = toggles[0].IsChecked == true;
            bool showwarning = toggles[1].IsChecked == true;
            grid.ItemsSource = items.Where(i => (i.IsError && showerror) || (i.IsWarning && showwarning)).ToArray();
        }

        private void OnGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            switch (grid.SelectedItem)
            {
                case ErrorReportElement_FB fb:
                    if (fb.FuncBlock != null) ifparent.Navigate(fb.FuncBlock, fb.Offset);
                    break;
                case ErrorReportElement element:
                    var unit = element.OriginInst?.ProtoType;
                    if (element.Network != null) ifparent.Navigate(element.Network, unit?.X ?? 0, unit?.Y ?? 0);
                    break;
            }
        }
    }
}
