/*
 * Dialog that collects a password and, on request, a second identity password, then passes them
 * on. Pressing the confirm button copies both password boxes into the read-only Password and
 * Identify properties before raising EnsureButtonClick, so handlers read the values from the
 * dialog itself. Cancel just closes the dialog. Dispose detaches the confirm handler and drops all
 * subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SolmeLin.Core.Models;
using SolmeLin.Shell;
using Lierda.WPFHelper;
using System.Windows.Shell;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// PasswordDialog.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordDialog : CustomDialog, IDisposable
    {
        public string Password { get; private set; } = string.Empty;
        public string Identify { get; private set; } = string.Empty;

        public PasswordDialog(string _title = null, string _message = null,bool _inputidentify = false)
        {
            InitializeComponent();
            EnsureButton.Click += EnsureButton_Click;
            CancelButton.Click += (sender, e) => Close();
            PB_Password.Focus();
            if(_title!=null)
                Title = _title;
            if (_message != null)
                TB_Message.Text = _message;
            // Hidden rather than Collapsed keeps the identity row's layout space when it is not
            // requested.
            if(_inputidentify)
            {
                TB_Identify.Visibility = Visibility.Visible;
                PB_Identify.Visibility = Visibility.Visible;
            }
            else
            {
                TB_Identify.Visibility = Visibility.Hidden;
                PB_Identify.Visibility = Visibility.Hidden;
            }
        }

        public void Dispose()
        {
            EnsureButton.Click -= EnsureButton_Click;
            EnsureButtonClick = null;
        }

        public event RoutedEventHandler EnsureButtonClick;
        private void EnsureButton_Click(object sender, RoutedEventArgs e)
        {
            Password = PB_Password.Password;
            // Identify is copied even when its box is hidden, so it then holds whatever that
            // hidden box contains.
            Identify = PB_Identify.Password;
            EnsureButtonClick?.Invoke(this, e);
        }
    }
}
