/*
 * A WPF user control that exposes a bindable Params dependency property of type FlyParams and
 * hands every change of it to an overridable hook.
 */
using System.Windows;
using System.Windows.Controls;

namespace Draverio.DALVATO.Flys
{
    /// <summary>
    /// FlyParamsView.xaml 的交互逻辑
    /// </summary>
    public partial class FlyParamsView : UserControl
    {
        /// <summary>
        /// 初始化 Draverio.DALVATO.Flys.FlyParamsView 类的新实例。
        /// </summary>
        public FlyParamsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with a null default and OnPropertyChanged_Params as the change callback,
        /// which WPF invokes whenever the value changes.
        /// </summary>
        public static readonly DependencyProperty ParamsProperty = DependencyProperty.Register("Params", typeof(FlyParams), typeof(FlyParamsView), new PropertyMetadata(null, OnPropertyChanged_Params));
        private static void OnPropertyChanged_Params(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so it casts the sender back and forwards to the instance's
            // virtual OnParamsChanged, which does nothing here.
            if (d is FlyParamsView)
            {
                ((FlyParamsView)d).OnParamsChanged(e);
            }
        }
        /// <summary>
        /// 获取或设置绑定的参数。
        /// </summary>
        public FlyParams Params
        {
            get { return (FlyParams)GetValue(ParamsProperty); }
            set { SetValue(ParamsProperty, value); }
        }
        /// <summary>
        /// 当子类重写该方法后，在参数改变时将通过此方法被调用。
        /// </summary>
        protected virtual void OnParamsChanged(DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
