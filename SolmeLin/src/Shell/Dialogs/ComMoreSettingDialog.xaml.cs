/*
 * Code-behind for a dialog that keeps a CommunicationParams object in the Core dependency property
 * and reports the user's choice through the Yes and No events. The owner subscribes to those
 * events and reads the edited values from Core.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using SolmeLin.Core;
using SolmeLin.Core.Models;
using System.Windows.Input;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// CommunicationSettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ComMoreSettingDialog : CustomDialog
    {
        public ComMoreSettingDialog()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty CoreProperty =
            DependencyProperty.Register(
                "Core",
                typeof(CommunicationParams),
                typeof(ComMoreSettingDialog),
               new PropertyMetadata(null, new PropertyChangedCallback(OnProeprtyChanged_Core))
                );
        public CommunicationParams Core
        {
            get { return (CommunicationParams)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }
        /// <summary>
        /// Static callback registered in the property metadata. It forwards each Core change to the
        /// instance's virtual OnCoreChanged, which is empty here so that derived dialogs can react.
        /// </summary>
        private static void OnProeprtyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComMoreSettingDialog)
            {
                (d as ComMoreSettingDialog).OnCoreChanged(e);
            }
        }
        protected virtual void OnCoreChanged(DependencyPropertyChangedEventArgs e) { }
        
        public void Dispose()
        {
            // Setting Core to null also runs OnCoreChanged, with the released object in
            // e.OldValue.
            Core = null;
        }
        
        private void BN_Yes_Click(object sender, RoutedEventArgs e)
        {
            // Focus moves to the baud box before Yes fires, so a control whose binding updates on
            // lost focus commits its text before handlers read Core.
            CB_IAPBaud.Focus();
            Keyboard.Focus(CB_IAPBaud);
            if (Yes != null) Yes(this, e);
        }

        private void BN_No_Click(object sender, RoutedEventArgs e)
        {
            if (No != null) No(this, e);
        }

        public event RoutedEventHandler Yes;
        public event RoutedEventHandler No;
    }
}
