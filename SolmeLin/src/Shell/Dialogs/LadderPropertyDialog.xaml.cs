/*
 * Dialog that sets the project's password protection or, when protection is on, unlocks it. The
 * Loaded handler shows the lock group or the unlock group according to _model.PasswordIsEnable,
 * and EnsureButton_Click branches on the same flag. In lock mode it validates the entry and writes
 * PasswordIsEnable and Password to the model. In unlock mode it compares the typed text with
 * _model.Password and, on a match, turns protection off and switches to the lock group without
 * closing. Each change to the model is announced through InvokeModify.
 */
using SolmeLin.Core.Models;
using SolmeLin.Utility;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 梯形图属性对话框
    /// </summary>
    public partial class LadderPropertyDialog : Window, IDisposable
    {
        #region Private Members

        private ProjectModel _model;

        #endregion

        #region Private Properties
        /// <summary>
        /// The setter fills both the entry box and the confirmation box, while the getter reads
        /// only the entry box.
        /// </summary>
        private string Password
        {
            get { return PW_box.Password; }
            set { PW_box.Password = PW_box_E.Password = value; }
        }

        /// <summary>
        /// Reads and writes whichever unlock box is active: the plain text box while the show
        /// checkbox is ticked, otherwise the password box.
        /// </summary>
        private string Password_Unlock
        {
            get
            {
                if (CB_show_Unlock.IsChecked.Value)
                    return TB_box_Unlock.Text;
                return PW_box_Unlock.Password;
            }

            set
            {
                if (CB_show_Unlock.IsChecked.Value)
                    TB_box_Unlock.Text = value;
                else
                    PW_box_Unlock.Password = value;
            }
        }

        #endregion

        #region Constructor

        public LadderPropertyDialog(ProjectModel model)
        {
            InitializeComponent();
            _model = model;

            EnsureButton.Click += EnsureButton_Click;
            CancelButton.Click += CancelButton_Click;
            this.Loaded += LadderPropertyDialog_Loaded;
        }

        private void LadderPropertyDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes itself so the setup runs only on the first Loaded.
            this.Loaded -= LadderPropertyDialog_Loaded;
            if (_model.PasswordIsEnable == false)
            {
                // Prefills both boxes with the stored password; in this branch the checkbox is
                // always set to false.
                Password = _model.Password;

                CB_IsEnable.IsChecked = _model.PasswordIsEnable;
                this.GB_lock.Visibility = Visibility.Visible;
            }
            else
            {
                GB_Unlock.Visibility = Visibility.Visible;
                PW_box_Unlock.Focus();
            }
        }

        #endregion

        #region Event Handler

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void EnsureButton_Click(object sender, RoutedEventArgs e)
        {
            if (_model.PasswordIsEnable == false)
            {
                bool flag = true;
                Match match = StringHelper.PasswordRegex.Match(Password);
                // 确认建同样是否匹配
                flag &= PW_box.Password.Equals(PW_box_E.Password);

                if (!flag)
                {
                    LocalizedMessageBox.Show(Properties.Resources.Message_ProjectPasswordNotEnsurance,
                        LocalizedMessageIcon.Error, this);
                    return;
                }
                // Format rules apply only when protection is being enabled; with the box
                // unchecked, the text is saved without them.
                if (CB_IsEnable.IsChecked == true)
                {
                    // The password must be 4 to 24 characters long and match PasswordRegex; a
                    // 3-character entry, for example, fails here.
                    flag &= Password.Length <= 24;
                    flag &= Password.Length >= 4;
                    // A match length equal to the full length means the regex covered the whole
                    // text, not just part of it.
                    flag &= match.Success && match.Length == Password.Length && match.Groups.Count == 1;
                }
                if (!flag)
                {
                    LocalizedMessageBox.Show(Properties.Resources.Password_Message, LocalizedMessageIcon.Error, this);
                    return;
                }

                _model.PasswordIsEnable = CB_IsEnable.IsChecked.Value;
                _model.Password = Password;
                _model.InvokeModify(_model);
                // 当勾选密码保护时报提示
                if (_model.PasswordIsEnable)
                    LocalizedMessageBox.Show(Properties.Resources.Password_Protected_Success, LocalizedMessageButton.OK);
                this.Close();
            }
            else
            {
                // A wrong password shows an error and leaves the dialog open for another try.
                if (Password_Unlock != _model.Password)
                {
                    LocalizedMessageBox.Show(Properties.Resources.Password_Error, LocalizedMessageIcon.Error, this);
                    return;
                }
                else
                {
                    // After unlocking, the dialog stays open in lock mode with the stored password
                    // prefilled and the checkbox cleared, so the user can set a new password or
                    // save without one.
                    LocalizedMessageBox.Show(Properties.Resources.Unlocked_Success, LocalizedMessageIcon.Information, this);
                    _model.PasswordIsEnable = false;
                    Password = _model.Password;
                    CB_IsEnable.IsChecked = false;
                    PW_box_Unlock.Password = string.Empty;
                    TB_box_Unlock.Text = string.Empty;
                    GB_Unlock.Visibility = Visibility.Collapsed;
                    GB_lock.Visibility = Visibility.Visible;

                    _model.InvokeModify(_model);
                }
            }
        }
        private void Checked(object sender, RoutedEventArgs e)
        {
            // Copies the hidden password into the text box before swapping visibility, so
            // Password_Unlock reads the same text from whichever box is now active.
            TB_box_Unlock.Text = PW_box_Unlock.Password;
            PW_box_Unlock.Visibility = Visibility.Collapsed;
            TB_box_Unlock.Visibility = Visibility.Visible;
        }

        private void Unchecked(object sender, RoutedEventArgs e)
        {
            // Copies the typed text back into the password box when it is hidden again.
            PW_box_Unlock.Password = TB_box_Unlock.Text;
            TB_box_Unlock.Visibility = Visibility.Collapsed;
            PW_box_Unlock.Visibility = Visibility.Visible;
        }
        #endregion

        /// <summary>
        /// Only releases the model reference; the handlers attached in the constructor stay on the
        /// dialog's own controls.
        /// </summary>
        public void Dispose()
        {
            _model = null;
        }
    }
}
