using SolmeLin.Core.Models.Converts.KVS;
using System;
using System.Collections;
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
        private Func<KVSConvertProject, IEnumerable> rows;

        /// <summary>
        /// Remap items from all areas are flattened into one list, and only the target column can
        /// be edited.
        /// </summary>
        public SamWizardKVSRemapView()
            : this(core => core.Remaps.SelectMany(r => r.Items), "EditingTarget",
                new[] { "原软元件", "Origin" }, new[] { "个数", "Number" }, new[] { "目标软元件", "EditingTarget" }, new[] { "注释", "Comment" })
        {
        }

        /// <summary>
        /// 表格列出转换工程中的行；columns为（标题，属性）对，只有名为editable的属性可以修改
        /// </summary>
        protected SamWizardKVSRemapView(Func<KVSConvertProject, IEnumerable> _rows, string editable, params string[][] columns)
        {
            rows = _rows;
            grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false };
            foreach (var col in columns)
                grid.Columns.Add(new DataGridTextColumn { Header = col[0], Binding = new Binding(col[1]), IsReadOnly = col[1] != editable });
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
            // The rows are copied into a list only when Core changes, so items added to the
            // project later show only after Core is set again; a null Core empties the grid.
            if (view != null) view.grid.ItemsSource = core == null ? null : view.rows(core).Cast<object>().ToList();
        }
    }
}
