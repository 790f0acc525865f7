using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 元件清单（标签页）：工程中的全部软元件及其注释，注释可以修改
    /// </summary>
    public class ElementListWindow : BaseTabItem
    {
        private static readonly ImageSource icon = new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/EleList_En.png"));

        public ElementListWindow(MainTabControl _tabcontrol) : base(_tabcontrol)
        {
            var dgitems = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false };
            dgitems.Columns.Add(new DataGridTextColumn { Header = Properties.Resources.Element, Binding = new Binding("ListName"), IsReadOnly = true });
            dgitems.Columns.Add(new DataGridTextColumn { Header = Properties.Resources.Comment, Binding = new Binding("Comment"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            // Comments are written into the element through the binding, so a committed edit only
            // has to mark the project modified.
            dgitems.CellEditEnding += (sender, e) => { if (e.EditAction == DataGridEditAction.Commit) IFParent.MDProj?.InvokeModify(this); };
            // Read in the constructor, so the tab control must already be set. Without a manager
            // the grid stays empty and no handler is attached.
            var manager = IFParent.MNGValue;
            // A copied list, so later changes to the manager appear only after PropertyChanged.
            dgitems.ItemsSource = manager?.ToList();
            // 改机型时软元件表重建，清单随之换成新的软元件
            if (manager != null) manager.PropertyChanged += (sender, e) => dgitems.ItemsSource = manager.ToList();
            Content = dgitems;
        }

        public override string Header { get { return Properties.Resources.MainWindow_Element_List; } }
        public override ImageSource Icon { get { return icon; } }
    }
}
