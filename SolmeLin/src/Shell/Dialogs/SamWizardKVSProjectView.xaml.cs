/*
 * View for the model-selection step; it exposes the conversion project as the dependency property
 * `Core`. Setting it only stores the value, because the change callback does nothing.
 */
using SolmeLin.Core.Models.Converts.KVS;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// SamWizardKVSProjectView.xaml 的交互逻辑
    /// </summary>
    public partial class SamWizardKVSProjectView : UserControl
    {
        #region 构造函数
        public SamWizardKVSProjectView()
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
            DependencyProperty.Register("Core", typeof(KVSConvertProject), typeof(SamWizardKVSProjectView), new PropertyMetadata(null, OnPropertyChanged_Core));
        /// <summary>
        /// The callback is registered but empty, so no code here reacts when the project is
        /// assigned.
        /// </summary>
        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion
    }
}
