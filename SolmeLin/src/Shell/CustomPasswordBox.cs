using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolmeLin.Shell
{
    /// <summary>
    /// 密码框（PasswordBox为密封类，这里包装一个）
    /// </summary>
    public class CustomPasswordBox : ContentControl
    {
        private PasswordBox box;

        public CustomPasswordBox()
        {
            box = new PasswordBox { VerticalContentAlignment = VerticalAlignment.Center, MinHeight = 22 };
            box.PasswordChanged += (sender, e) => PasswordChanged?.Invoke(this, e);
            Content = box;
            Focusable = false;
        }

        /// <summary>输入的密码</summary>
        public string Password
        {
            get { return box.Password; }
            set { box.Password = value ?? string.Empty; }
        }

        /// <summary>密码改变</summary>
        public event RoutedEventHandler PasswordChanged;

        /// <summary>
        /// 焦点交给内部的密码框
        /// </summary>
        public new bool Focus()
        {
            return box.Focus();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this) Keyboard.Focus(box);
        }
    }
}
