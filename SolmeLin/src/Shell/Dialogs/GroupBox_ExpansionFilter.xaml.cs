/*
 * Shows the filter settings of one expansion module; assigning a module to Core makes the box
 * Visible and assigning null collapses it, which is how FilterSettingWidget shows and hides its
 * cached boxes.
 */
using System.Windows;
using System.Windows.Controls;

using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// GroupBox_ExpansionFilter.xaml 的交互逻辑
    /// </summary>
    public partial class GroupBox_ExpansionFilter : UserControl
    {
        protected static readonly DependencyProperty CoreProperty =
            DependencyProperty.Register("Core", typeof(ExpansionUnitModuleParams), typeof(GroupBox_ExpansionFilter),
                new PropertyMetadata(null, OnPropertyChanged_Core));
        public ExpansionUnitModuleParams Core
        {
            get { return (ExpansionUnitModuleParams)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }
        /// <summary>
        /// The static dependency-property callback forwards to the virtual OnCoreChanged so a
        /// subclass can change the reaction.
        /// </summary>
        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { if (d is GroupBox_ExpansionFilter) ((GroupBox_ExpansionFilter)d).OnCoreChanged(e); }
        protected virtual void OnCoreChanged(DependencyPropertyChangedEventArgs e)
        {
            Visibility = e.NewValue is ExpansionUnitModuleParams ? Visibility.Visible : Visibility.Collapsed;
        }

        public GroupBox_ExpansionFilter()
        {
            InitializeComponent();
        }
    }
}
