/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// DemoFuncViewModel.xaml 的交互逻辑
    /// </summary>
    public partial class DemoFuncViewModel : UserControl
    {
        public DemoFuncViewModel()
        {
            InitializeComponent();
        }
    }
}
