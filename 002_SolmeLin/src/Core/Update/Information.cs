using SolmeLin.Base;
using SolmeLin.Properties;
using SolmeLin.Shell.Windows.Update;
using System;

namespace SolmeLin.Core.Update
{
    /// <summary>
    /// One update notice owned by an UpdateManager; its view is built only when CreateView is
    /// called.
    /// </summary>
    public class Information : IDisposable
    {
        private bool ignore;
        private UpdateManager parent;
        private InformationUnit view;

        public bool Ignore
        {
            get { return ignore; }
            // The parent is notified only when the flag actually flips; setting the same value
            // again raises nothing.
            set { if (ignore ^ value) parent.ChildrensChanged(); ignore = value; }
        }

        public UpdateManager Parent
        {
            get { return parent; }
        }

        /* サブビュー */
        public InformationUnit View
        {
            get { return view; }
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
            view.Dispose();
            parent = null;
            view = null;
        }
    }
}
