/*
 * Shows, on one text line, the version and bar code of the ExpansionUnitModuleParams set as
 * DataContext. The line is redrawn whenever the context is replaced or the context's Version or
 * BarCode property changes.
 */
using SolmeLin.Core.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// ExpansionModuleMessageBar.xaml 的交互逻辑
    /// </summary>
    public partial class ExpansionModuleMessageBar : UserControl
    {
        public ExpansionModuleMessageBar()
        {
            InitializeComponent();
        }

        public ExpansionUnitModuleParams Core
        {
            get { return DataContext as ExpansionUnitModuleParams; }
        }

        /// <summary>
        /// Has three outcomes: with no context the text is cleared, a null BarCode shows the gray
        /// unknown-bar-code text, and otherwise the version and bar code fill the format string in
        /// black.
        /// </summary>
        public void Update()
        {
            if (Core == null)
            {
                TL_Main.Text = String.Empty;
                return;
            }
            if(Core.BarCode == null)
            {
                TL_Main.Foreground = Brushes.Gray;
                TL_Main.Text = Properties.Resources.UnknownBarCode;
            }
            else
            {
                // Characters from the first NUL onward are dropped, so the characters A, B, 1, 2,
                // NUL, NUL show as AB12.
                String barStr = new String(Core.BarCode);
                int zeroIndex = barStr.IndexOf('\0');
                if (zeroIndex >= 0)
                {
                    barStr = barStr.Substring(0, zeroIndex);
                }
                TL_Main.Foreground = Brushes.Black;
                TL_Main.Text = String.Format(Properties.Resources.StringFormat_Version_BarCode, Core.Version, barStr);
            }
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old context to the new one before
        /// redrawing, so a replaced object no longer updates this bar.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                if(e.OldValue is ExpansionUnitModuleParams)
                {
                    ((ExpansionUnitModuleParams)e.OldValue).PropertyChanged -= OnDataContextPropertyChanged;
                }
                if (e.NewValue is ExpansionUnitModuleParams)
                {
                    ((ExpansionUnitModuleParams)e.NewValue).PropertyChanged += OnDataContextPropertyChanged;
                }
                Update();
            }
        }

        private void OnDataContextPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Version":
                case "BarCode":
                    Update(); break;
            }
        }
    }
}
