using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell
{
    /// <summary>
    /// 统一样式的文本框：内容垂直居中，获得焦点时全选
    /// </summary>
    public class CustomTextBox : TextBox
    {
        public CustomTextBox()
        {
            VerticalContentAlignment = VerticalAlignment.Center;
        }

        protected override void OnGotKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (!IsReadOnly) SelectAll();
        }
    }
}
