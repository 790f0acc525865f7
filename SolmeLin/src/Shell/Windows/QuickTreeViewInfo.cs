using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 工程树的一个结点：种类、可用操作、关联的逻辑对象和子结点。显示由QuickTreeViewItem负责。
    /// </summary>
    public class QuickTreeViewInfo : IModel, IComparable<QuickTreeViewInfo>
    {
        /// <summary>
        /// 结点种类。数值写入剪贴板和工程文件（程序段为6），不可更改。
        /// </summary>
        public enum Types
        {
            Root = 0, Program, RoutineFolder, Routine, FuncBlockFolder, NetworkFolder,
            Network = 6, FuncBlock, Func, ModbusFolder, Modbus, SFCEditor,
            ElementList, ElementInitialize, Const, Ladders, Instruction, Register
        }

        /// <summary>
        /// 结点可用的右键操作，从CreateFolder起的20个连续位各对应一个菜单项
        /// </summary>
        [Flags]
        public enum Flags
        {
            Empty = 0,
            CreateFolder = 1 << 0,
            CreateRoutine = 1 << 1,
            CreateNetwork = 1 << 2,
            CreateFuncBlock = 1 << 3,
            CreateModbus = 1 << 4,
            CreateNetworkBefore = 1 << 5,
            CreateNetworkAfter = 1 << 6,
            Rename = 1 << 7,
            Cut = 1 << 8,
            Copy = 1 << 9,
            Paste = 1 << 10,
            Remove = 1 << 11,
            Import = 1 << 12,
            ImportFolder = 1 << 13,
            Config = 1 << 14,
            Export = 1 << 15,
            Property = 1 << 16,
            CreateParamsFunc = 1 << 17,
            CreateLadderFunc = 1 << 18,
            Convert = 1 << 19,
            /// <summary>可被复制到其他程序（不对应菜单项）</summary>
            RCopy = 1 << 20,
        }

        #region 构造/析构
        private bool isdisposed;
        private QuickTreeView rootview;
        private QuickTreeViewInfo parent;
        private ObservableCollection<QuickTreeViewInfo> children;
        private object relativeobject;
        private QuickTreeViewItem item;

        public QuickTreeViewInfo(QuickTreeView _rootview, QuickTreeViewInfo _parent) : this(_rootview, _parent, true) { }

        public QuickTreeViewInfo(QuickTreeView _rootview, QuickTreeViewInfo _parent, bool _iscritical)
        {
            rootview = _rootview;
            parent = _parent;
            IsCritical = _iscritical;
            children = new ObservableCollection<QuickTreeViewInfo>();
            children.CollectionChanged += OnChildrenChanged;
        }

        public bool IsDisposed { get { return isdisposed; } }

        public void Dispose()
        {
            if (isdisposed) return;
            if (IsRenaming) RenameClose();
            RelativeObject = null;
            children.CollectionChanged -= OnChildrenChanged;
            isdisposed = true;
            item = null;
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        #region 结构
        public QuickTreeView RootView { get { return rootview; } }
        public QuickTreeViewInfo Parent { get { return parent; } }
        IModel IModel.Parent { get { return parent; } }
        public IList<QuickTreeViewInfo> Children { get { return children; } }
        /// <summary>显示此结点的行，未显示时为空</summary>
        public QuickTreeViewItem Item
        {
            get { return item; }
            set { item = value; }
        }
        IViewModel IModel.View { get { return item; } set { item = value as QuickTreeViewItem; } }

        public Types Type { get; set; }
        public Flags Flag { get; set; }
        /// <summary>不能拖动、删除和剪切</summary>
        public bool IsCritical { get; set; }
        /// <summary>子结点按CompareTo排序插入</summary>
        public bool IsOrder { get; set; }
        /// <summary>在列表中的行号，列表刷新时重新编号</summary>
        public int ID { get; set; }
        public int Level { get { return parent == null ? 0 : parent.Level + 1; } }
        public bool IsFolder { get { return Type == Types.RoutineFolder || Type == Types.FuncBlockFolder; } }

        /// <summary>
        /// 从根开始以'.'连接的各级名称，例如“工程.程序.子程序.文件夹.名称”
        /// </summary>
        public string Path { get { return parent == null ? Text : string.Format("{0}.{1}", parent.Path, Text); } }

        public void AddRange(IEnumerable<QuickTreeViewInfo> items)
        {
            foreach (var i in items.ToArray()) children.Add(i);
        }

        public void InsertRange(int index, IEnumerable<QuickTreeViewInfo> items)
        {
            foreach (var i in items.ToArray()) children.Insert(index++, i);
        }

        public void RemoveRange(IEnumerable<QuickTreeViewInfo> items)
        {
            foreach (var i in items.ToArray()) children.Remove(i);
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null) return;
            foreach (QuickTreeViewInfo child in e.NewItems)
            {
                child.parent = this;
                child.UpdateModelPath();
            }
        }

        /// <summary>
        /// 子程序和函数块的文件夹位置记在模型的Path中，随工程保存
        /// </summary>
        private void UpdateModelPath()
        {
            if (relativeobject is LadderDiagramModel ldmodel && !ldmodel.IsMainLadder)
            {
                if (ldmodel.Path != Path) ldmodel.Path = Path;
            }
            else if (relativeobject is FuncBlockModel fbmodel && !fbmodel.IsLibrary)
            {
                if (fbmodel.Path != Path) fbmodel.Path = Path;
            }
            foreach (var child in children) child.UpdateModelPath();
        }

        public int CompareTo(QuickTreeViewInfo that)
        {
            // 文件夹在前，同类按名称排序
            if (IsFolder != that.IsFolder) return IsFolder ? -1 : 1;
            return string.Compare(Text, that.Text, StringComparison.CurrentCulture);
        }
        #endregion

        #region 关联对象
        /// <summary>
        /// 关联的逻辑对象。程序、函数块和Modbus表的结点记在模型上；集合变化交给树处理。
        /// </summary>
        public object RelativeObject
        {
            get { return relativeobject; }
            set
            {
                if (relativeobject == value) return;
                _Unhook();
                relativeobject = value;
                _Hook();
                InvokePropertyChanged("Text");
                item?.Container?.Update();
            }
        }

        private void _Hook()
        {
            if (relativeobject is INotifyPropertyChanged npc) npc.PropertyChanged += OnRelativePropertyChanged;
            switch (relativeobject)
            {
                case LadderDiagramModel ldmodel:
                    ldmodel.QTVItem = this;
                    ((INotifyCollectionChanged)ldmodel.Children).CollectionChanged += OnNetworksChanged;
                    break;
                case FuncBlockModel fbmodel:
                    fbmodel.QTVItem = this;
                    break;
                case ModbusTableModel mtmodel:
                    ((INotifyCollectionChanged)mtmodel.Children).CollectionChanged += OnModbusChanged;
                    break;
                case ProjectModel project:
                    ((INotifyCollectionChanged)project.Diagrams).CollectionChanged += OnDiagramsChanged;
                    ((INotifyCollectionChanged)project.FuncBlocks).CollectionChanged += OnFuncBlocksChanged;
                    break;
            }
        }

        private void _Unhook()
        {
            if (relativeobject is INotifyPropertyChanged npc) npc.PropertyChanged -= OnRelativePropertyChanged;
            switch (relativeobject)
            {
                case LadderDiagramModel ldmodel:
                    if (ldmodel.QTVItem == this) ldmodel.QTVItem = null;
                    ((INotifyCollectionChanged)ldmodel.Children).CollectionChanged -= OnNetworksChanged;
                    break;
                case FuncBlockModel fbmodel:
                    if (fbmodel.QTVItem == this) fbmodel.QTVItem = null;
                    break;
                case ModbusTableModel mtmodel:
                    ((INotifyCollectionChanged)mtmodel.Children).CollectionChanged -= OnModbusChanged;
                    break;
                case ProjectModel project:
                    ((INotifyCollectionChanged)project.Diagrams).CollectionChanged -= OnDiagramsChanged;
                    ((INotifyCollectionChanged)project.FuncBlocks).CollectionChanged -= OnFuncBlocksChanged;
                    break;
            }
        }

        private void OnRelativePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Name":
                case "ProjName":
                case "Brief":
                case "Comment":
                case "ID":
                    InvokePropertyChanged("Text");
                    item?.Container?.Update();
                    if (e.PropertyName == "Name") UpdateModelPath();
                    break;
            }
        }

        private void OnDiagramsChanged(object sender, NotifyCollectionChangedEventArgs e) { rootview?.Handle(this, e, Types.Routine); }
        private void OnFuncBlocksChanged(object sender, NotifyCollectionChangedEventArgs e) { rootview?.Handle(this, e, Types.FuncBlock); }
        private void OnNetworksChanged(object sender, NotifyCollectionChangedEventArgs e) { rootview?.Handle(this, e, Types.Network); }
        private void OnModbusChanged(object sender, NotifyCollectionChangedEventArgs e) { rootview?.Handle(this, e, Types.Modbus); }
        #endregion

        #region 显示
        /// <summary>显示的名称</summary>
        public string Text
        {
            get
            {
                switch (relativeobject)
                {
                    case null: return string.Empty;
                    case string str: return str;
                    case int category: return category >= 0 && category < QuickTreeView.QTVIH_Insts.Length ? QuickTreeView.QTVIH_Insts[category] : category.ToString();
                    case ProjectModel project: return project.ProjName;
                    case LadderDiagramModel ldmodel: return ldmodel.Name;
                    case LadderNetworkModel network: return string.Format("{0} {1}", Properties.Resources.Network, network.ID);
                    case FuncBlockModel fbmodel: return fbmodel.Name;
                    case FuncModel func: return func.Name;
                    case ModbusTableModel _: return Properties.Resources.Modbus_Table;
                    case ModbusModel modbus: return modbus.Name;
                    case QuickTreeFolder folder: return folder.Name ?? string.Empty;
                    case QuickTreeSpObject sp: return sp.Text ?? string.Empty;
                    case ValueInfo vinfo: return vinfo.Name;
                    case LadderUnitModel.Types type: return type.ToString();
                    default: return relativeobject.ToString();
                }
            }
        }

        /// <summary>名称右侧的说明</summary>
        public string SubText
        {
            get
            {
                switch (relativeobject)
                {
                    case LadderNetworkModel network: return network.Brief;
                    case ValueInfo vinfo: return vinfo.Comment;
                    case QuickTreeSpObject sp: return sp.SubText;
                    case ModbusModel modbus: return modbus.Comment;
                    default: return null;
                }
            }
        }

        /// <summary>QuickTreeViewInner.Icons中的图标序号，-1为无图标</summary>
        public int IconID
        {
            get
            {
                switch (Type)
                {
                    case Types.Root: return 0;
                    case Types.Program: return 16;
                    case Types.RoutineFolder:
                    case Types.FuncBlockFolder:
                    case Types.NetworkFolder: return IsExpanded ? 2 : 3;
                    case Types.Routine: return 1;
                    case Types.Network: return 4;
                    case Types.FuncBlock: return 5;
                    case Types.Func: return 6;
                    case Types.ModbusFolder:
                    case Types.Modbus: return 7;
                    case Types.SFCEditor: return 15;
                    case Types.ElementList: return 8;
                    case Types.ElementInitialize: return 9;
                    case Types.Ladders: return 10;
                    case Types.Instruction: return 11;
                    case Types.Register: return 28;
                    default: return relativeobject is QuickTreeSpObject sp ? sp.IconID : -1;
                }
            }
        }

        private bool isexpanded;
        public bool IsExpanded
        {
            get { return isexpanded; }
            set { if (isexpanded == value) return; isexpanded = value; InvokePropertyChanged("IsExpanded"); item?.Container?.Update(); }
        }

        private bool isselected;
        public bool IsSelected
        {
            get { return isselected; }
            set { if (isselected == value) return; isselected = value; InvokePropertyChanged("IsSelected"); item?.Container?.Update(); }
        }

        private bool isdragover;
        public bool IsDragOver
        {
            get { return isdragover; }
            set { if (isdragover == value) return; isdragover = value; item?.Container?.Update(); }
        }

        private bool ismouseinexpand;
        public bool IsMouseInExpand
        {
            get { return ismouseinexpand; }
            set { if (ismouseinexpand == value) return; ismouseinexpand = value; item?.Container?.Update(); }
        }

        /// <summary>
        /// 让列表选中并滚动到此结点，再把焦点交给它的行
        /// </summary>
        public void Focus()
        {
            if (rootview == null) return;
            rootview.LB_Main.ScrollIntoView(this);
            item?.Focus();
        }
        #endregion

        #region 重命名
        private static QuickTreeViewInfo renaming;
        /// <summary>是否有结点正在重命名</summary>
        public static bool HasRenaming { get { return renaming != null; } }
        public bool IsRenaming { get { return renaming == this; } }

        /// <summary>
        /// 打开重命名输入框，errormsg不为空时在其下方显示
        /// </summary>
        public void Rename(string errormsg = null)
        {
            if (renaming != null && renaming != this) renaming.RenameClose();
            renaming = this;
            Focus();
            item?.OpenRenameTextBox(errormsg);
        }

        public void RenameBegin()
        {
            Rename(null);
        }

        public void RenameClose()
        {
            if (renaming == this) renaming = null;
            item?.CloseRenameTextBox();
        }
        #endregion

        #region 保存/读取（剪贴板）
        /// <summary>
        /// 种类、操作、名称，然后是模型或文件夹数据；文件夹还写出子结点
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write((int)Type);
            writer.Write((int)Flag);
            writer.Write(Text);
            switch (relativeobject)
            {
                case LadderDiagramModel ldmodel: ldmodel.Save(writer); break;
                case FuncBlockModel fbmodel: fbmodel.Save(writer); break;
                case ModbusModel modbus: modbus.Save(writer); break;
                case LadderNetworkModel network: network.Save(writer); break;
                default:
                    var folder = relativeobject as QuickTreeFolder;
                    writer.Write(folder != null && folder.PasswordEnable);
                    writer.Write(folder?.Password ?? string.Empty);
                    break;
            }
            var saved = IsFolder ? children.ToArray() : new QuickTreeViewInfo[0];
            writer.Write(saved.Length);
            foreach (var child in saved) child.Save(writer);
        }

        /// <summary>
        /// 读取Save写出的结点，模型由树建立并加入工程
        /// </summary>
        public void Load(BinaryReader reader)
        {
            Type = (Types)reader.ReadInt32();
            Flag = (Flags)reader.ReadInt32();
            IsCritical = false;
            string text = reader.ReadString();
            switch (Type)
            {
                case Types.Routine:
                case Types.FuncBlock:
                case Types.Modbus:
                    rootview.CreateRelativeObject(this, reader);
                    break;
                case Types.Network:
                    RelativeObject = new LadderNetworkModel(null, reader);
                    break;
                default:
                    _LoadFolder(reader, text);
                    break;
            }
            IsOrder = IsFolder;
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++) rootview.CreateItem(this, reader);
        }

        /// <summary>
        /// 读取剪贴板中的结点，不加入工程：程序段归属diagram
        /// </summary>
        public void LoadFromClipboard(BinaryReader reader, LadderDiagramModel diagram)
        {
            Type = (Types)reader.ReadInt32();
            Flag = (Flags)reader.ReadInt32();
            IsCritical = false;
            string text = reader.ReadString();
            var project = diagram?.Parent;
            switch (Type)
            {
                case Types.Routine:
                    var ldmodel = new LadderDiagramModel(project, string.Empty, false);
                    ldmodel.Load(reader);
                    RelativeObject = ldmodel;
                    foreach (var network in ldmodel.Children) _AddChild(Types.Network, network);
                    break;
                case Types.FuncBlock:
                    RelativeObject = new FuncBlockModel(project, reader);
                    break;
                case Types.Modbus:
                    var modbus = new ModbusModel(project?.Modbus, string.Empty);
                    modbus.Load(reader);
                    RelativeObject = modbus;
                    break;
                case Types.Network:
                    RelativeObject = new LadderNetworkModel(diagram, reader);
                    break;
                default:
                    _LoadFolder(reader, text);
                    break;
            }
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var child = new QuickTreeViewInfo(null, this, false);
                child.LoadFromClipboard(reader, diagram);
                children.Add(child);
            }
        }

        private void _AddChild(Types type, object relative)
        {
            children.Add(new QuickTreeViewInfo(null, this, false) { Type = type, RelativeObject = relative });
        }

        private void _LoadFolder(BinaryReader reader, string text)
        {
            bool pswdenable = reader.ReadBoolean();
            string password = reader.ReadString();
            RelativeObject = new QuickTreeFolder(text, false) { PasswordEnable = pswdenable, Password = password };
        }
        #endregion
    }
}
