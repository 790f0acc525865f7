using SolmeLin.Core.Models.Converts.KVS;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 列出工程中用到而无法转换的指令。
    /// </summary>
    public class SamWizardKVSUnsupportedInstructionView : UserControl
    {
        private DataGrid grid;

        public SamWizardKVSUnsupportedInstructionView()
        {
            grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false };
            foreach (var col in new[] { new[] { "指令", "Inst" }, new[] { "名称", "Name" } })
                grid.Columns.Add(new DataGridTextColumn { Header = col[0], Binding = new Binding(col[1]), IsReadOnly = col[1] != "-" });
            Content = grid;
        }

        public KVSConvertProject Core
        {
            get { return (KVSConvertProject)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }
        public static readonly DependencyProperty CoreProperty =
            DependencyProperty.Register("Core", typeof(KVSConvertProject), typeof(SamWizardKVSUnsupportedInstructionView), new PropertyMetadata(null, OnPropertyChanged_Core));
        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as SamWizardKVSUnsupportedInstructionView;
            var core = e.NewValue as KVSConvertProject;
            if (view != null) view.grid.ItemsSource = core == null ? null : core.UnInsts.ToList();
        }
    }
}
