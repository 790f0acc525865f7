using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolmeLin.Shell
{
    /// <summary>
    /// 内容为图文组合的按钮：透明底，内容拉伸填满
    /// </summary>
    public class CustomRichButton : Button
    {
        public CustomRichButton()
        {
            Background = Brushes.Transparent;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            Padding = new Thickness(0);
        }
    }
}
