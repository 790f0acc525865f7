/*
 * Holds one update item's ignore flag and its view for the owning UpdateManager. Changing Ignore
 * notifies the parent through ChildrensChanged, and CreateView builds the InformationUnit that
 * View returns.
 */
using SolmeLin.Properties;
using SolmeLin.Shell.Models;
using SolmeLin.Shell.Windows.Update;
using System;

namespace SolmeLin.Core.Update
{
    public class Information : IDisposable
    {
        private bool ignore;
        private UpdateManager parent;
        private IViewModel view; // 视图类型不出现在字段上，无WPF时也能加载本类

        public bool Ignore
        {
            get { return ignore; }
            // Setting the same value returns early, so the parent is notified only on a real
            // change, and not at all after Dispose has cleared it.
            set { if (ignore == value) return; ignore = value; parent?.ChildrensChanged(); }
        }

        public UpdateManager Parent
        {
            get { return parent; }
        }

        /* サブビュー */
        public InformationUnit View
        {
            // Returns null until CreateView has run or a view has been set.
            get { return (InformationUnit)view; }
            set { view = value; }
        }

        public Information(UpdateManager _parent)
        {
            parent = _parent;
        }

        public void CreateView()
        {
            view = new InformationUnit(this);
        }

        public void Dispose()
        {
            view?.Dispose();
            parent = null;
            view = null;
        }
    }
}
