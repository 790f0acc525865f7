using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

using SolmeLin.Shell.Models;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 工程的全部Modbus表
    /// </summary>
    public class ModbusTableModel : IModel
    {
        private ProjectModel parent;
        private ObservableCollection<ModbusModel> children;
        private IViewModel view;

        public ModbusTableModel(ProjectModel _parent)
        {
            parent = _parent;
            children = new ObservableCollection<ModbusModel>();
            children.CollectionChanged += (sender, e) => InvokeModify();
        }

        public void Dispose()
        {
            View = null;
            children.Clear();
            parent = null;
        }

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public ProjectModel Parent { get { return parent; } }
        IModel IModel.Parent { get { return parent; } }
        public IList<ModbusModel> Children { get { return children; } }
        public IViewModel View
        {
            get { return view; }
            set { ModelViews.Link(this, ref view, value); }
        }

        /// <summary>某张表的内容改变</summary>
        public void InvokeModify()
        {
            parent?.InvokeModify(this);
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(children.Count);
            foreach (var model in children) model.Save(writer);
        }

        public void Load(BinaryReader reader)
        {
            children.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var model = new ModbusModel(this, string.Empty);
                model.Load(reader);
                children.Add(model);
            }
        }
    }
}
