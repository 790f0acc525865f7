using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 主标签页中的一页
    /// </summary>
    public class BaseTabItem : UserControl, INotifyPropertyChanged, IDisposable
    {
        private MainTabControl tabcontrol;

        public BaseTabItem(MainTabControl _tabcontrol)
        {
            tabcontrol = _tabcontrol;
        }

        public MainTabControl TabControl { get { return tabcontrol; } }
        /// <summary>
        /// Null after Dispose, because the tab control reference is cleared.
        /// </summary>
        public InteractionFacade IFParent { get { return tabcontrol?.IFParent; } }

        /// <summary>标签标题</summary>
        public virtual string Header { get { return string.Empty; } }
        /// <summary>标签图标</summary>
        public virtual ImageSource Icon { get { return null; } }

        /// <summary>
        /// The empty delegate lets InvokePropertyChanged raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        /// <summary>
        /// Overrides call this so that TabControl and IFParent become null.
        /// </summary>
        public virtual void Dispose()
        {
            tabcontrol = null;
        }
    }
}
