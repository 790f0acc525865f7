using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 向导的页面与翻页：Current 为当前页，Next、Prev 跳过可跳过的页；CanExit 决定能否中途关闭
    /// </summary>
    public class SamWizardCore : INotifyPropertyChanged, IDisposable
    {
        public SamWizardCore(SamWizardDialog _parent)
        {
            parent = _parent;
        }

        #region 成员
        private SamWizardDialog parent;
        private List<SamWizardPage> pages = new List<SamWizardPage>();
        private SamWizardPage current;
        #endregion

        #region 属性
        public SamWizardDialog Parent { get { return parent; } }
        public IList<SamWizardPage> Pages { get { return pages; } }
        public SamWizardPage Current
        {
            get { return current; }
            set
            {
                current = value;
                IvProp("Current");
                IvProp("HasPrev");
                IvProp("HasNext");
            }
        }
        /// <summary>前面是否还有不跳过的页</summary>
        public bool HasPrev { get { return Find(-1) != null; } }
        /// <summary>后面是否还有不跳过的页（没有时为最后一页，可以完成）</summary>
        public bool HasNext { get { return Find(1) != null; } }
        #endregion

        #region 方法
        private SamWizardPage Find(int step)
        {
            int i = current == null ? -1 : pages.IndexOf(current);
            for (i += step; i >= 0 && i < pages.Count; i += step)
                if (!pages[i].CanSkip()) return pages[i];
            return null;
        }

        /// <summary>前进到下一个不跳过的页，没有时不变</summary>
        public void Next()
        {
            Current = Find(1) ?? current;
        }

        /// <summary>后退到上一个不跳过的页，没有时不变</summary>
        public void Prev()
        {
            Current = Find(-1) ?? current;
        }

        /// <summary>是否允许关闭（未完成时关闭向导）</summary>
        public virtual bool CanExit()
        {
            return true;
        }

        public virtual void Dispose()
        {
            pages.Clear();
            current = null;
            parent = null;
        }

        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        protected void IvProp(string name)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
