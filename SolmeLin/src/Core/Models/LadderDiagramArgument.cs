using System.ComponentModel;
using System.IO;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 子程序的一个参数
    /// </summary>
    public class LadderDiagramArgument : INotifyPropertyChanged
    {
        /// <summary>可选的数据类型名</summary>
        public static readonly string[] ValueTypeNames = { "BOOL", "WORD", "DWORD", "FLOAT" };
        /// <summary>可选的输入输出方式名</summary>
        public static readonly string[] IOAccessableNames = { "IN", "OUT", "IN_OUT" };

        private LadderDiagramModel parent;
        private int id;
        private string name;
        private int valuetype;
        private int ioaccessable;
        private string comment;

        public LadderDiagramArgument(LadderDiagramModel _parent, int _id)
        {
            parent = _parent;
            id = _id;
            name = string.Empty;
            comment = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        public LadderDiagramModel Parent { get { return parent; } }
        /// <summary>参数序号</summary>
        public int ID { get { return id; } set { id = value; InvokePropertyChanged("ID"); } }
        /// <summary>
        /// Null is stored as an empty string, so Save never passes null to
        /// BinaryWriter.Write(string).
        /// </summary>
        public string Name { get { return name; } set { name = value ?? string.Empty; InvokePropertyChanged("Name"); } }
        /// <summary>数据类型在ValueTypes_S中的序号</summary>
        public int ValueType_I { get { return valuetype; } set { valuetype = value; InvokePropertyChanged("ValueType_I"); } }
        /// <summary>
        /// This returns the shared static array, so changing an element changes the names for every
        /// argument.
        /// </summary>
        public string[] ValueTypes_S { get { return ValueTypeNames; } }
        /// <summary>输入输出方式在IOAccessables_S中的序号</summary>
        public int IOAccessable_I { get { return ioaccessable; } set { ioaccessable = value; InvokePropertyChanged("IOAccessable_I"); } }
        public string[] IOAccessables_S { get { return IOAccessableNames; } }
        public string Comment { get { return comment; } set { comment = value ?? string.Empty; InvokePropertyChanged("Comment"); } }

        /// <summary>
        /// Fields are written as id, name, value type, IO mode, then comment. Load must read them
        /// back in this same order.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(id);
            writer.Write(name);
            writer.Write(valuetype);
            writer.Write(ioaccessable);
            writer.Write(comment);
        }

        public void Load(BinaryReader reader)
        {
            // Load assigns the fields directly, so no PropertyChanged is raised for the values it
            // reads.
            id = reader.ReadInt32();
            name = reader.ReadString();
            valuetype = reader.ReadInt32();
            ioaccessable = reader.ReadInt32();
            comment = reader.ReadString();
        }
    }
}
