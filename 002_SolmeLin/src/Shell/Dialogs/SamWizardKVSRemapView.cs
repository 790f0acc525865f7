using SolmeLin.Core.Models.Converts.KVS;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 列出各软元件区中用到的软元件及其目标软元件，目标可以修改。
    /// </summary>
    public class SamWizardKVSRemapView : UserControl
    {
        private DataGrid grid;

        public SamWizardKVSRemapView()
        {
            grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false };
            foreach (var col in new[] { new[] { "原软元件", "Origin" }, new[] { "个数", "Number" }, new[] { "目标软元件", "EditingTarget" }, new[] { "注释", "Comment" } })
                grid.Columns.Add(new DataGridTextColumn { Header = col[0], Binding = new Binding(col[1]), IsReadOnly = col[1] != "EditingTarget" });
            Content = grid;
        }

        public KVSConvertProject Core
        {
            get { return (KVSConvertProject)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }
        public static readonly DependencyProperty CoreProperty =
            DependencyProperty.Register("Core", typeof(KVSConvertProject), typeof(SamWizardKVSRemapView), new PropertyMetadata(null, OnPropertyChanged_Core));
        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as SamWizardKVSRemapView;
            var core = e.NewValue as KVSConvertProject;
            if (view != null) view.grid.ItemsSource = core == null ? null : core.Remaps.SelectMany(r => r.Items).ToList();
        }
    }
}
