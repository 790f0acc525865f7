/*
 * Message dialog that shows the given text and offers website, confirm and cancel buttons; the
 * website button is hidden unless the global main title matches a fixed title string exactly.
 */
using Lierda.WPFHelper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// VersionMessageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class VersionMessageDialog : CustomDialog, IDisposable
    {
        /// <summary>
        /// Each event adds and removes handlers directly on its button's `Click`, so subscribers
        /// receive the button's own routed arguments.
        /// </summary>
        public event RoutedEventHandler Webside
        {
            add { BT_Webside.Click += value; }
            remove { BT_Webside.Click -= value; }
        }
        public event RoutedEventHandler Ensure
        {
            add { BT_Ensure.Click += value; }
            remove { BT_Ensure.Click -= value; }
        }
        public event RoutedEventHandler Cancel
        {
            add { BT_Cancel.Click += value; }
            remove { BT_Cancel.Click -= value; }
        }

        #region 方法
        public VersionMessageDialog(string _message)
            : base()
        {
            InitializeComponent();
            TB_Message.Text = _message;
            // Plain `Equals` is an exact, case-sensitive comparison; any other main title hides
            // the website button.
            if (!Global.GlobalSetting.MainTitle.Equals("SolmeLin"))
                BT_Webside.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// `Dispose` does nothing; handlers attached through the events stay on the buttons.
        /// </summary>
        public void Dispose() { }
        #endregion
    }
}
