using System.Collections.Generic;
using System.ComponentModel;

using SolmeLin.Shell.Models;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 监视模型：工程的全部监视表格，至少有一张。
    /// </summary>
    public class MonitorModel : IModel
    {
        #region 数据域

        private ProjectModel parent;

        private List<MonitorTable> children;

        private IViewModel view;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #region 构造函数

        /// <summary>
        /// 初始化一个新对象，带一张默认表格。
        /// </summary>
        /// <param name="_parent">所属工程。</param>
        public MonitorModel(ProjectModel _parent)
        {
            parent = _parent;
            children = new List<MonitorTable>();
            // The model is never empty after construction. ProjectModel.Load replaces this default
            // table only when the file contains tables.
            children.Add(new MonitorTable(this, Properties.Resources.PTV_Table));
        }

        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
            View = null;
            // Tables are disposed before the list is cleared so their elements release their
            // stores.
            foreach (var table in children)
                table.Dispose();
            children.Clear();
            parent = null;
        }

        #endregion

        #region 属性

        public ProjectModel Parent { get { return parent; } }
        IModel IModel.Parent { get { return parent; } }

        /// <summary>
        /// This is null once the project is gone, and element lookups then throw.
        /// </summary>
        public ValueManager ValueManager { get { return parent?.ValueManager; } }

        /// <summary>监视表格</summary>
        public IList<MonitorTable> Children { get { return children; } }

        public IViewModel View
        {
            get { return view; }
            set { ModelViews.Link(this, ref view, value); }
        }

        #endregion
    }
}
