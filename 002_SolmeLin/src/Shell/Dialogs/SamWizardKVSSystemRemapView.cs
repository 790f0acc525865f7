using SolmeLin.Core.Models.Converts.KVS;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 列出用到的系统软元件及其对应的目标软元件。
    /// </summary>
    public class SamWizardKVSSystemRemapView : UserControl
    {
        private DataGrid grid;

        public SamWizardKVSSystemRemapView()
        {
            grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false };
            foreach (var col in new[] { new[] { "系统软元件", "Origin" }, new[] { "目标软元件", "Target" }, new[] { "注释", "Comment" } })
                grid.Columns.Add(new DataGridTextColumn { Header = col[0], Binding = new Binding(col[1]), IsReadOnly = col[1] != "-" });
            Content = grid;
        }

        public KVSConvertProject Core
        {
            get { return (KVSConvertProject)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }
        public static readonly DependencyProperty CoreProperty =
            DependencyProperty.Register("Core", typeof(KVSConvertProject), typeof(SamWizardKVSSystemRemapView), new PropertyMetadata(null, OnPropertyChanged_Core));
        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as SamWizardKVSSystemRemapView;
            var core = e.NewValue as KVSConvertProject;
            if (view != null) view.grid.ItemsSource = core == null ? null : core.SystemRemaps.SelectMany(r => r.Items).ToList();
        }
    }
}
