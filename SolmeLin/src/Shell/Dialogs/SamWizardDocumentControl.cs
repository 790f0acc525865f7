using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>向导中只显示几段说明文字的页面内容，每段一个文本块</summary>
    public class SamWizardDocumentControl : StackPanel
    {
        private string[] texts = new string[0];

        public string[] Texts
        {
            get { return texts; }
            set
            {
                // A null assignment is stored as an empty array, so the getter never returns null
                // and the panel is left with no text blocks.
                texts = value ?? new string[0];
                // Clearing first makes each assignment replace the blocks instead of appending to
                // the previous set.
                Children.Clear();
                foreach (string text in texts)
                    Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) });
            }
        }
    }
}
