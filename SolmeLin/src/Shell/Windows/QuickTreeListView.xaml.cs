/*
 * Two data holders for a quick tree list. QuickTreeFolder keeps a name, a read-only flag, a
 * password and a password-enable flag, and each setter raises PropertyChanged with that property's
 * name so bound views can refresh. Its Dispose clears those fields once and marks the object
 * disposed. QuickTreeSpObject holds an icon id, text, subtext and tooltip, and setting them raises
 * no change notification.
 */
using System;
using System.ComponentModel;

namespace SolmeLin.Shell.Windows
{
    public class QuickTreeFolder : INotifyPropertyChanged
    {
        bool isdisposed;
        string name;
        bool namereadonly;
        string password;
        bool pswdable;
        public QuickTreeFolder(String _name, bool _namereadonly = false)
        {
            name = _name;
            namereadonly = _namereadonly;
            // The password starts as an empty string, not null; only Dispose sets it to null.
            password = String.Empty;
            pswdable = false;
        }
        public bool IsDisposed { get { return isdisposed; } }
        public void Dispose()
        {
            // The guard makes a second Dispose call do nothing. Dispose raises no PropertyChanged,
            // leaves subscribers attached, and does not block the setters afterwards.
            if (isdisposed) return;
            isdisposed = true;
            name = null;
            namereadonly = false;
            password = null;
            pswdable = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void InvokePropertyChanged(String propertyname)
        {
            // The null-conditional call means having no subscribers is fine. The event is raised
            // even when the new value equals the old one.
            PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(propertyname));
        }
        public string Name { get { return name; } set { name = value; InvokePropertyChanged("Name"); } }
        public bool NameReadOnly { get { return namereadonly; } set { namereadonly = value; InvokePropertyChanged("NameReadOnly"); } }
        public string Password { get { return password; } set { password = value; InvokePropertyChanged("Password"); } }
        public bool PasswordEnable { get { return pswdable; } set { pswdable = value; InvokePropertyChanged("PasswordEnable"); } }
    }
    public class QuickTreeSpObject
    {
        int iconid;
        String text, subtext, tooltip;
        public QuickTreeSpObject()
        {
            // IconID starts at -1 and the strings start at null until a caller sets them.
            iconid = -1;
            text = null;
            subtext = null;
            tooltip = null;
        }
        public int IconID { get { return iconid; } set { iconid = value; } }
        public String Text { get { return text; } set { text = value; } }
        public String SubText { get { return subtext; } set { subtext = value; } }
        public String ToolTip { get { return tooltip; } set { tooltip = value; } }
    }

}
