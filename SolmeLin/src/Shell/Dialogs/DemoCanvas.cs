using System.Windows.Controls;
using SolmeLin.Shell.Managers;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 字体设置的预览区：梯形图、FBD或函数块代码，三者之一
    /// </summary>
    public class DemoCanvas : ContentControl
    {
        private const string DemoCode = "void Add(WORD* a, WORD* b)\n{\n    // 示范函数\n    b[0] = a[0] + a[1];\n}\n";

        private DemoTextView textview;
        private DemoFBDViewModel fbd;
        private DemoFuncViewModel func;

        public DemoCanvas()
        {
            textview = new DemoTextView();
            fbd = new DemoFBDViewModel();
            func = new DemoFuncViewModel();
            func.CodeTextBox.Text = DemoCode;
            func.CodeTextBox.IsReadOnly = true;
            textview.Refreshed += (sender, e) => ApplyFuncFont();
            Content = textview;
        }

        public DemoTextView TextView { get { return textview; } }
        public DemoFBDViewModel FBD { get { return fbd; } }

        public void ShowDiagram()
        {
            textview.RefreshText();
            Content = textview;
        }

        public void ShowFBD()
        {
            fbd.Update();
            Content = fbd;
        }

        public void ShowFuncBlock()
        {
            ApplyFuncFont();
            Content = func;
        }

        private void ApplyFuncFont()
        {
            var font = DemoFontManager.GetFunc();
            func.CodeTextBox.FontFamily = font.FontFamily;
            func.CodeTextBox.FontSize = font.FontSize;
            func.CodeTextBox.Foreground = font.FontColor;
        }
    }
}
