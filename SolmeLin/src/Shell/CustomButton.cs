using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell
{
    /// <summary>
    /// 统一样式的按钮
    /// </summary>
    public class CustomButton : Button
    {
        public CustomButton()
        {
            MinWidth = 60;
            MinHeight = 22;
            Padding = new Thickness(8, 2, 8, 2);
        }
    }
}
