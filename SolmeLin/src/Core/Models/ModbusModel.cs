using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 一张Modbus表：按顺序执行的若干条主站通信
    /// </summary>
    public class ModbusModel : INotifyPropertyChanged
    {
        private ModbusTableModel parent;
        private string name;
        private string comment;
        private ObservableCollection<ModbusItem> children;

        public ModbusModel(ModbusTableModel _parent, string _name)
        {
            parent = _parent;
            name = _name ?? string.Empty;
            comment = string.Empty;
            children = new ObservableCollection<ModbusItem>();
            // Any add, remove or clear of rows marks the project modified through the parent
            // chain, including the Clear and Add done by Load.
            children.CollectionChanged += (sender, e) => InvokeModify();
        }

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public ModbusTableModel Parent { get { return parent; } }
        public string Name
        {
            get { return name; }
            // An equal name returns early without marking modified or notifying. A null name is
            // stored as an empty string.
            set { if (name == value) return; name = value ?? string.Empty; InvokeModify(); PropertyChanged(this, new PropertyChangedEventArgs("Name")); }
        }
        public string Comment
        {
            get { return comment; }
            // Unlike Name, this marks the table modified and notifies even when the value does not
            // change.
            set { comment = value ?? string.Empty; InvokeModify(); PropertyChanged(this, new PropertyChangedEventArgs("Comment")); }
        }
        public IList<ModbusItem> Children { get { return children; } }

        /// <summary>表的内容改变</summary>
        public void InvokeModify()
        {
            parent?.InvokeModify();
        }

        /// <summary>
        /// Layout is name, comment, Int32 row count, then each row. Load reads the same fields in
        /// the same order.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(comment);
            writer.Write(children.Count);
            foreach (var item in children) item.Save(writer);
        }

        public void Load(BinaryReader reader)
        {
            // Fields are set directly, so loading raises no PropertyChanged for Name or Comment.
            name = reader.ReadString();
            comment = reader.ReadString();
            children.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Each row is created with this table as its parent before its fields are read.
                var item = new ModbusItem(this);
                item.Load(reader);
                children.Add(item);
            }
        }
    }
}
