/*
 * View for the temporary-device step; `Core` holds the conversion project as a dependency
 * property, so the control's XAML can bind to it. Changes go to an empty virtual hook.
 */
using SolmeLin.Core.Models.Converts.KVS;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// SamWizardKVSCreateView.xaml 的交互逻辑
    /// </summary>
    public partial class SamWizardKVSCreateView : UserControl
    {
        #region 构造函数
        public SamWizardKVSCreateView()
        {
            InitializeComponent();
        }
        #endregion

        #region 属性
        /// <summary>
        /// 转换工程的属性
        /// </summary>
        public KVSConvertProject Core
        {
            get { return (KVSConvertProject)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }
        /// <summary>
        /// 转换工程的依赖属性
        /// </summary>
        public static readonly DependencyProperty CoreProperty =
            DependencyProperty.Register("Core", typeof(KVSConvertProject), typeof(SamWizardKVSCreateView), new PropertyMetadata(null, OnPropertyChanged_Core));
        /// <summary>
        /// Forwards changes to the instance's virtual `OnCoreChanged`; the type check limits it to
        /// this view.
        /// </summary>
        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SamWizardKVSCreateView)
                ((SamWizardKVSCreateView)d).OnCoreChanged(e);
        }
        /// <summary>
        /// Empty hook, so setting `Core` only stores the value unless a subclass overrides this.
        /// </summary>
        protected virtual void OnCoreChanged(DependencyPropertyChangedEventArgs e) { }
        #endregion
    }
}
