/*
 * A user control whose code only loads its XAML layout.
 */
using SolmeLin.Core;
using SolmeLin.Core.Models;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// SkTestDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SkTestDialog : UserControl
    {
        public SkTestDialog()
        {
            InitializeComponent();
        }
    }
}
