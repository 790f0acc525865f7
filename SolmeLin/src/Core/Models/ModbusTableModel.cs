using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

using SolmeLin.Shell.Models;
using SolmeLin.Shell.Windows;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 工程的全部Modbus表
    /// </summary>
    public class ModbusTableModel : IModel
    {
        private ProjectModel parent;
        private ObservableCollection<ModbusModel> children;
        /// <summary>
        /// The view is set only through View, which goes through ModelViews.Link.
        /// </summary>
        private IViewModel view; // 视图类型不出现在字段上，无WPF时也能加载本类

        public ModbusTableModel(ProjectModel _parent)
        {
            parent = _parent;
            children = new ObservableCollection<ModbusModel>();
            // Adding or removing a table marks the project modified.
            children.CollectionChanged += (sender, e) => InvokeModify();
        }

        public void Dispose()
        {
            // The view is unlinked before the tables are cleared and the parent dropped.
            View = null;
            children.Clear();
            parent = null;
        }

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public ProjectModel Parent { get { return parent; } }
        IModel IModel.Parent { get { return parent; } }
        public IList<ModbusModel> Children { get { return children; } }
        /// <summary>打开的Modbus表页，未打开时为空</summary>
        public ModbusTableViewModel View
        {
            get { return (ModbusTableViewModel)view; }
            set { ModelViews.Link(this, ref view, value); }
        }
        IViewModel IModel.View { get { return View; } set { View = (ModbusTableViewModel)value; } }

        /// <summary>某张表的内容改变</summary>
        public void InvokeModify()
        {
            parent?.InvokeModify(this);
        }

        public void Save(BinaryWriter writer)
        {
            // Layout is an Int32 table count followed by each table. Load must mirror this.
            writer.Write(children.Count);
            foreach (var model in children) model.Save(writer);
        }

        public void Load(BinaryReader reader)
        {
            children.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // The empty name is a placeholder that model.Load overwrites.
                var model = new ModbusModel(this, string.Empty);
                model.Load(reader);
                children.Add(model);
            }
        }
    }
}
