using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolmeLin.Shell
{
    /// <summary>
    /// 只能输入数字的文本框（键入与粘贴都过滤）
    /// </summary>
    public class OnlyNumsTextBox : TextBox
    {
        public OnlyNumsTextBox()
        {
            VerticalContentAlignment = VerticalAlignment.Center;
            // With the input method off, text arrives as direct characters that OnPreviewTextInput
            // checks.
            InputMethod.SetIsInputMethodEnabled(this, false);
            DataObject.AddPastingHandler(this, OnPasting);
        }

        private static bool IsNums(string text)
        {
            // Only ASCII 0 to 9 pass, so signs, decimal points and full-width digits are rejected.
            // An empty string passes.
            return text.All(c => c >= '0' && c <= '9');
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!IsNums(e.Text)) e.Handled = true;
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // 空格不经过TextInput
            if (e.Key == Key.Space) e.Handled = true;
            base.OnPreviewKeyDown(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            var text = e.DataObject.GetData(typeof(string)) as string;
            // A paste is either accepted whole or cancelled; it is never trimmed to its digits.
            if (text == null || !IsNums(text)) e.CancelCommand();
        }
    }
}
