/*
 * Serializes selections from ladder, SFC, FBD and tree views into byte arrays on the system
 * clipboard under custom format names, and rebuilds them on paste against a target model. Each
 * Copy overload builds a LocalizedClipboardData subclass, calls Save on a BinaryWriter over a
 * MemoryStream, and stores the resulting bytes. Each Paste overload fetches the bytes through
 * GetBinaryReader, checks or consumes a leading type tag, constructs the matching subclass bound
 * to the paste target, and calls Load. Every stream starts with an Int32 type tag; ladder and SFC
 * records then carry a size-prefixed header followed by an item count and the items. Which side
 * reads the tag, the Paste caller or the base Load, differs per format, so each subclass's Save
 * and Load must stay paired with its Paste.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using SolmeLin.Shell;
using SolmeLin.Shell.Windows;

using SolmeLin.Core.Models;
using SolmeLin.Global;
using SolmeLin.Shell.Models;

namespace SolmeLin
{
    /// <summary>
    /// 一套局部剪贴板
    /// </summary>
    public abstract class LocalizedClipboard
    {
        /// <summary>
        /// 复制语句单元
        /// </summary>
        /// <param name="view">图表视图</param>
        /// <param name="unit">单元</param>
        public static void Copy(LadderDiagramViewModel view, LadderUnitModel unit)
        {
            // Wraps the single unit in an array so it goes through the bounding-box overload
            // below.
            Copy(view, new LadderUnitModel[] { unit });
        }

        /// <summary>
        /// 复制语句单元
        /// </summary>
        /// <param name="view">图表视图</param>
        /// <param name="units">单元集合</param>
        public static void Copy(LadderDiagramViewModel view, IEnumerable<LadderUnitModel> units)
        {
            // Bounds are the min and max grid coordinates of the units; e.g. units at (2,0), (5,1)
            // and (3,1) give xstart 2, xend 5, ystart 0, yend 1. The sequence must be non-empty,
            // since Min and Max throw InvalidOperationException on an empty one, and it is
            // enumerated once per bound and again inside the data constructor.
            var xs = units.Select(u => u.X);
            var ys = units.Select(u => u.Y);
            Copy(view, units, xs.Min(), xs.Max(), ys.Min(), ys.Max());
        }

        /// <summary>
        /// 复制语句单元
        /// </summary>
        /// <param name="view">图表视图</param>
        /// <param name="units">单元集合</param>
        /// <param name="xstart">X起始位置</param>
        /// <param name="xend">X结束位置</param>
        /// <param name="ystart">Y起始位置</param>
        /// <param name="yend">Y结束位置</param>
        public static void Copy(LadderDiagramViewModel view, IEnumerable<LadderUnitModel> units, int xstart, int xend, int ystart, int yend)
        {
            // Layout written here: type tag, ladder header (size, column capacity, selection
            // state), unit header (size, four bounds), unit count, then each unit's own Save
            // output.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            new LocalizedClipboardData_Units(units, view.SelectState, xstart, xend, ystart, yend).Save(writer);
            // Unit and network copies share this format name, so a later copy of either kind
            // replaces the other on the clipboard; Paste tells them apart by the leading type tag.
            Clipboard.SetData("SolmeLin_Clipboard_Network", stream.ToArray());
        }

        /// <summary>
        /// 复制网络
        /// </summary>
        /// <param name="view">图标视图</param>
        /// <param name="network">网络模型</param>
        public static void Copy(LadderDiagramViewModel view, LadderNetworkModel network)
        {
            Copy(view, new LadderNetworkModel[] { network });
        }

        /// <summary>
        /// 复制网络
        /// </summary>
        /// <param name="view">图标视图</param>
        /// <param name="networks">网络模型集</param>
        public static void Copy(LadderDiagramViewModel view, IEnumerable<LadderNetworkModel> networks)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Same format name as unit copies; only the Networks tag written first by Save
            // distinguishes the two on paste.
            new LocalizedClipboardData_Networks(networks, view.SelectState).Save(writer);
            Clipboard.SetData("SolmeLin_Clipboard_Network", stream.ToArray());
        }

        /// <summary>
        /// 复制树状菜单项
        /// </summary>
        /// <param name="items">树状菜单项</param>
        public static void Copy(IEnumerable<QuickTreeViewInfo> items)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            new LocalizedClipboardData_TreeItems(items).Save(writer);
            // Tree-item copies get their own format; AssertTreeView and Paste(QuickTreeViewInfo)
            // read this stream back and expect its first Int32 to be 3.
            Clipboard.SetData("SolmeLin_Clipboard_TreeView", stream.ToArray());
        }

        /// <summary>
        /// 复制顺控单元
        /// </summary>
        /// <param name="units">顺控单元</param>
        /// <param name="xstart">顺控单元开始X坐标</param>
        public static void Copy(IEnumerable<SFCUnitModel> units, int xstart, int ystart)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // xstart and ystart are stored as given rather than derived from the units, unlike the
            // ladder-unit overload.
            new LocalizedClipboardData_SFC(units, xstart, ystart).Save(writer);
            Clipboard.SetData("SolmeLin_Clipboard_SFC", stream.ToArray());
        }

        public static void Copy(FBDNetworkModel network, IEnumerable<FBDUnitModel> units)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // Writes an FBD record holding the units with an empty network list.
            new LocalizedClipboardData_FBD(network, units).Save(writer);
            Clipboard.SetData("SolmeLin_Clipboard_FBD", stream.ToArray());
        }

        public static void Copy(FBDDiagramModel diagram, IEnumerable<FBDNetworkModel> networks)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // Writes the opposite FBD shape, whole networks with an empty unit list, under the
            // same format name, so it replaces any copied FBD units.
            new LocalizedClipboardData_FBD(diagram, networks).Save(writer);
            Clipboard.SetData("SolmeLin_Clipboard_FBD", stream.ToArray());
        }

        /// <summary>
        /// 判断是否存在网络数据
        /// </summary>
        /// <returns>是否网络数据存在</returns>
        public static bool AssertNetwork()
        {
            // Only checks that the format is present; neither the type tag nor the stored column
            // capacity is inspected.
            return Clipboard.ContainsData("SolmeLin_Clipboard_Network");
        }

        /// <summary>
        /// 判断是否存在顺控数据
        /// </summary>
        /// <returns>是否顺控数据存在</returns>
        public static bool AssertSFC()
        {
            return Clipboard.ContainsData("SolmeLin_Clipboard_SFC");
        }

        /// <summary>
        /// 判断是否功能块数据存在
        /// </summary>
        /// <returns>是否功能块数据存在</returns>
        public static bool AssertFBD()
        {
            return Clipboard.ContainsData("SolmeLin_Clipboard_FBD");
        }

        /// <summary>
        /// 检测树状菜单中的数据
        /// </summary>
        /// <param name="item">插入菜单项</param>
        /// <returns>是否能使用数据来填充树菜单</returns>
        public static bool AssertTreeView(QuickTreeViewInfo item)
        {
            // Fields are read in the order the tree-item record lays them out: type tag, one Int32
            // that is skipped, the copied item's QuickTreeViewInfo type, and the ladder column
            // capacity at copy time.
            BinaryReader reader = GetBinaryReader("SolmeLin_Clipboard_TreeView");
            if (reader == null)
                return false;
            // 3 is the value of LocalizedClipboardData.Types.TreeItems in the enum below, so any
            // other tag rejects the paste.
            if (reader.ReadInt32() != 3)
                return false;
            reader.ReadInt32();
            QuickTreeViewInfo.Types type = (QuickTreeViewInfo.Types)reader.ReadInt32();
            int capacity = reader.ReadInt32();
            // Decides whether the copied item type may be dropped onto the target: routines and
            // routine folders go into a routine folder, function blocks and their folders into a
            // function-block folder, Modbus entries into a Modbus folder, networks onto a routine
            // or another network. Routines and networks are also refused when the stored capacity
            // differs from the current GlobalSetting.LadderXCapacity, e.g. copied at 11 columns
            // and pasted with the setting at 12.
            switch (type)
            {
                case QuickTreeViewInfo.Types.RoutineFolder:
                case QuickTreeViewInfo.Types.Routine:
                    if (item.Type != QuickTreeViewInfo.Types.RoutineFolder)
                        return false;
                    if (capacity != GlobalSetting.LadderXCapacity)
                        return false;
                    return true;
                case QuickTreeViewInfo.Types.FuncBlockFolder:
                case QuickTreeViewInfo.Types.FuncBlock:
                    if (item.Type != QuickTreeViewInfo.Types.FuncBlockFolder)
                        return false;
                    return true;
                case QuickTreeViewInfo.Types.Modbus:
                    if (item.Type != QuickTreeViewInfo.Types.ModbusFolder)
                        return false;
                    return true;
                case QuickTreeViewInfo.Types.Network:
                    if (item.Type != QuickTreeViewInfo.Types.Routine && item.Type != QuickTreeViewInfo.Types.Network)
                        return false;
                    if (capacity != GlobalSetting.LadderXCapacity)
                        return false;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 将剪贴板粘贴到某个网络上
        /// </summary>
        /// <param name="network">网络模型</param>
        /// <returns>粘贴结果包装类</returns>
        public static LocalizedClipboardData Paste(LadderNetworkModel network)
        {
            // Returns null when nothing of this format is present; the stream may hold either a
            // unit record or a network record.
            BinaryReader reader = GetBinaryReader("SolmeLin_Clipboard_Network");
            if (reader == null)
                return null;

            LocalizedClipboardData localData;
            // The type tag is consumed here and not by Load: the ladder subclasses' Load starts at
            // the size field and never calls the base Load that would read a tag. Unknown tags
            // fall through to null.
            switch ((LocalizedClipboardData.Types)reader.ReadInt32())
            {
                case LocalizedClipboardData.Types.Units:
                    // Units are rebuilt against the target network, while copied networks are
                    // rebuilt against that network's parent diagram.
                    localData = new LocalizedClipboardData_Units(network);
                    localData.Load(reader);
                    return localData;
                case LocalizedClipboardData.Types.Networks:
                    localData = new LocalizedClipboardData_Networks(network.Parent);
                    localData.Load(reader);
                    return localData;
            }
            return null;
        }

        public static LocalizedClipboardData Paste(QuickTreeViewInfo item)
        {
            var reader = GetBinaryReader("SolmeLin_Clipboard_TreeView");
            if (reader == null)
                return null;
            // Only the type tag is checked here; target-type and capacity compatibility are
            // decided separately by AssertTreeView.
            if (reader.ReadInt32() == 3)
            {
                LocalizedClipboardData_TreeItems localData = null;
                // Binds the record to the ladder diagram behind the target item: the diagram
                // itself, or a network's parent; any other target yields a record with a null
                // diagram.
                if (item.RelativeObject is LadderDiagramModel)
                    localData = new LocalizedClipboardData_TreeItems(item.RelativeObject as LadderDiagramModel);
                else if (item.RelativeObject is LadderNetworkModel)
                    localData = new LocalizedClipboardData_TreeItems((item.RelativeObject as LadderNetworkModel).Parent);
                else
                    localData = new LocalizedClipboardData_TreeItems((LadderDiagramModel)null);
                localData.Load(reader);
                return localData;
            }
            else
                return null;
        }
        
        /// <summary>
        /// 将顺控数据粘贴
        /// </summary>
        /// <param name="sfcladder">顺控梯形图</param>
        /// <returns>粘贴结果包装类</returns>
        public static LocalizedClipboardData Paste(SFCLadderModel sfcladder)
        {
            BinaryReader reader = GetBinaryReader("SolmeLin_Clipboard_SFC");
            if (reader == null)
                return null;
            
            // The tag is consumed here; LocalizedClipboardData_SFC.Load reads from the size field
            // onward.
            if (reader.ReadInt32() == (int)LocalizedClipboardData.Types.SFC)
            {
                // Units are rebuilt with the target SFC ladder as parent, not the ladder they were
                // copied from.
                LocalizedClipboardData localData = new LocalizedClipboardData_SFC(sfcladder);
                localData.Load(reader);
                return localData;
            }
            else
                return null;
        }

        public static LocalizedClipboardData Paste(FBDNetworkModel network)
        {
            // No tag is read here, unlike the other Paste overloads:
            // LocalizedClipboardData_FBD.Load calls the base Load, which reads and checks the tag
            // itself and throws InvalidDataException on mismatch.
            var reader = GetBinaryReader("SolmeLin_Clipboard_FBD");
            if (reader == null)
                return null;
            // One wrapper receives both record shapes: stored networks are rebuilt on the target
            // network's parent diagram, stored units on the target network itself.
            var localdata = new LocalizedClipboardData_FBD(network);
            localdata.Load(reader);
                return localdata;
        }

        /// <summary>
        /// 获取剪贴板BinaryReader
        /// </summary>
        /// <param name="dataname">数据名称</param>
        /// <returns>剪贴板BinaryReader</returns>
        public static BinaryReader GetBinaryReader(string dataname = "SolmeLin_Clipboard")
        {
            // Returns null when the format is absent or holds something other than a byte array;
            // otherwise the reader wraps a new MemoryStream over those bytes, positioned at the
            // start.
            object data = Clipboard.GetData(dataname);
            if (!(data is byte[]))
                return null;
            byte[] bytes = (byte[])data;
            return new BinaryReader(new MemoryStream(bytes));
        }
    }

    /// <summary>
    /// 代表一个局部剪贴板包装数据
    /// </summary>
    public abstract class LocalizedClipboardData : ILocalizedClipboardData
    {
        #region Dispose

        /// <summary>
        /// Set once by Dispose so that _Dispose runs at most once per instance.
        /// </summary>
        private bool isdisposed = false;

        /// <summary>
        /// 装饰
        /// </summary>
        public LocalizedClipboardData()
            : base()
        {
        }

        /// <summary>
        /// 获取类实例是否被释放
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return isdisposed;
            }
        }

        /// <summary>
        /// 需要封装的释放函数
        /// </summary>
        protected virtual void _Dispose()
        {
        }

        /// <summary>
        /// 释放类实例
        /// </summary>
        public void Dispose()
        {
            // Repeated Dispose calls return here; subclasses put their cleanup in _Dispose rather
            // than overriding Dispose.
            if (isdisposed)
                return;
            isdisposed = true;
            _Dispose();
        }

        #endregion

        #region Interface

        /// <summary>
        /// 代表一个复制数据类型
        /// </summary>
        public enum Types
        {
            /// <summary>
            /// Each member's Int32 value is the tag Save writes first: Null 0, Units 1, Networks 2,
            /// TreeItems 3, SFC 4. Reordering would shift stored tags away from the literal 3
            /// checked for tree items.
            /// </summary>
            Null,
            Units,
            Networks,
            TreeItems,
            SFC
        }

        /// <summary>
        /// 获取剪贴板复制类型
        /// </summary>
        public virtual Types Type { get { return Types.Null; } }

        /// <summary>
        /// 保存剪贴板数据
        /// </summary>
        /// <param name="writer">写入的数据输出流</param>
        public virtual void Save(BinaryWriter writer)
        {
            // Every record starts with this tag; subclasses call base.Save first so it leads the
            // stream.
            writer.Write((Int32)Type);
        }

        /// <summary>
        /// 加载剪贴板数据
        /// </summary>
        /// <param name="reader">读入的数据输入流</param>
        public virtual void Load(BinaryReader reader)
        {
            // On mismatch the stream is stepped back over the 4 bytes just read before throwing,
            // leaving the reader positioned at the tag again.
            if (reader.ReadInt32() != (int)Type)
            {
                reader.BaseStream.Seek(-4, SeekOrigin.Current);
                throw new InvalidDataException();
            }
        }

        #endregion
    }

    /// <summary>
    /// 梯形图局部剪贴板数据
    /// </summary>
    public abstract class LocalizedClipboardData_Ladder : LocalizedClipboardData, ILocalizedClipboardData_Ladder
    {
        /// <summary>
        /// Column count of the ladder grid, taken from GlobalSetting at construction and replaced
        /// by the stored value on Load.
        /// </summary>
        private int ladderxcapacity;
        private SelectStatus selectionstatus;

        /// <summary>
        /// 装饰
        /// </summary>
        public LocalizedClipboardData_Ladder(SelectStatus _selectionstatus)
            : base()
        {
            ladderxcapacity = GlobalSetting.LadderXCapacity;
            selectionstatus = _selectionstatus;
        }

        /// <summary>
        /// 获取梯形图网格列数
        /// </summary>
        public int LadderXCapacity
        {
            get
            {
                return ladderxcapacity;
            }
        }

        /// <summary>
        /// 获取选择状态
        /// </summary>
        public SelectStatus SelectionStatus
        {
            get
            {
                return selectionstatus;
            }
        }

        /// <summary>
        /// 保存剪贴板数据
        /// </summary>
        /// <param name="writer">写入的数据输出流</param>
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            // This size counts three Int32 values, the size field itself plus capacity and
            // selection state, so 12 is written.
            int size = 0;
            size += sizeof(int) * 3;
            writer.Write(size);

            writer.Write(ladderxcapacity);
            writer.Write((int)selectionstatus);
        }

        /// <summary>
        /// 加载剪贴板数据
        /// </summary>
        /// <param name="reader">读入的数据输入流</param>
        public override void Load(BinaryReader reader)
        {
            // Reads from the size field on, the tag having been consumed by the caller.
            // Subtracting 12 leaves the count of extra header bytes, skipped after the known
            // fields; a stored 12 skips nothing.
            int size = reader.ReadInt32();
            size -= sizeof(int) * 3;

            ladderxcapacity = reader.ReadInt32();
            selectionstatus = (SelectStatus)reader.ReadInt32();

            if (size > 0)
                reader.ReadBytes(size);
        }
    }

    /// <summary>
    /// 语句单元剪贴板数据
    /// </summary>
    public class LocalizedClipboardData_Units : LocalizedClipboardData_Ladder, ILocalizedClipboardData_Units
    {
        /// <summary>
        /// Target network on paste; on copy it is the first unit's parent, or null when no units
        /// were given.
        /// </summary>
        private LadderNetworkModel network;
        private LadderUnitModel[] units;
        private int xstart, xend; //仅作记录作用
        private int ystart, yend; //仅作记录作用

        /// <summary>
        /// 装饰
        /// </summary>
        /// <param name="_units">语句单元集</param>
        /// <param name="_xstart">行起始位置</param>
        /// <param name="_xend">行结束位置</param>
        /// <param name="_ystart">列起始位置</param>
        /// <param name="_yend">列结束位置</param>
        public LocalizedClipboardData_Units(IEnumerable<LadderUnitModel> _units, SelectStatus _selectionstatus, int _xstart, int _xend, int _ystart, int _yend)
            : base(_selectionstatus)
        {
            units = _units.ToArray();
            network = units.FirstOrDefault()?.Parent;
            xstart = _xstart; xend = _xend;
            ystart = _ystart; yend = _yend;
        }

        /// <summary>
        /// 装饰
        /// </summary>
        /// <param name="_network">向哪一个网络上加载该剪贴板数据</param>
        public LocalizedClipboardData_Units(LadderNetworkModel _network)
            : base(default(SelectStatus))
        {
            // Paste-side constructor: starts with no units and a default selection state until
            // Load fills them in.
            network = _network;
            units = new LadderUnitModel[0];
        }

        protected override void _Dispose()
        {
            base._Dispose();
            units = null;
            network = null;
        }

        /// <summary>
        /// 获取剪贴板复制类型
        /// </summary>
        public override Types Type { get { return Types.Units; } }

        /// <summary>
        /// 获取相应的图表
        /// </summary>
        public LadderNetworkModel Network { get { return network; } }
        ILadderNetworkModel ILocalizedClipboardData_Units.Network { get { return network; } }

        /// <summary>
        /// 获取剪贴板数据包含的语句单元
        /// </summary>
        public IList<LadderUnitModel> Units { get { return units; } }
        /// <summary>
        /// Yields null after Dispose, since _Dispose clears the array.
        /// </summary>
        IEnumerable<ILadderUnitModel> ILocalizedClipboardData_Units.Units { get { return units?.Cast<ILadderUnitModel>(); } }

        /// <summary>
        /// 获取行起始位置
        /// </summary>
        public int XStart { get { return xstart; } }

        /// <summary>
        /// 获取行结束位置
        /// </summary>
        public int XEnd { get { return xend; } }

        /// <summary>
        /// 获取列起始位置
        /// </summary>
        public int YStart { get { return ystart; } }

        /// <summary>
        /// 获取列结束位置
        /// </summary>
        public int YEnd { get { return yend; } }

        /// <summary>
        /// 保存剪贴板数据
        /// </summary>
        /// <param name="writer">写入的数据输出流</param>
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            int size = 0;
            // Unlike the ladder header, this size counts only the four bounds and not the size
            // field itself, so 16 is written.
            size += 4 * sizeof(int);
            writer.Write(size);

            writer.Write(xstart);
            writer.Write(xend);
            writer.Write(ystart);
            writer.Write(yend);
            // The unit count follows the header and precedes each unit's serialized form.
            writer.Write(units.Length);
            foreach (LadderUnitModel unit in units)
                unit.Save(writer);
        }
        /// <summary>
        /// 加载剪贴板数据
        /// </summary>
        /// <param name="reader">读入的数据输入流</param>
        public override void Load(BinaryReader reader)
        {
            // The ladder header comes first, matching the order in Save.
            base.Load(reader);
            int size = reader.ReadInt32();
            size -= 4 * sizeof(int);

            xstart = reader.ReadInt32();
            xend = reader.ReadInt32();
            ystart = reader.ReadInt32();
            yend = reader.ReadInt32();
            
            // Header bytes past the four bounds are skipped so the reader lands on the unit count.
            if (size > 0)
                reader.ReadBytes(size);
            units = new LadderUnitModel[reader.ReadInt32()];
            // Each unit is created by LadderUnitModel.Create with the target network, so pasted
            // units belong to the paste target rather than the source network.
            for (int i = 0; i < units.Length; i++)
                units[i] = LadderUnitModel.Create(network, reader);
        }
    }

    /// <summary>
    /// 程序区块剪贴板数据
    /// </summary>
    public class LocalizedClipboardData_Networks : LocalizedClipboardData_Ladder, ILocalizedClipboardData_Networks
    {
        private LadderDiagramModel diagram;
        private LadderNetworkModel[] networks;
        private int nstart, nend; //仅作记录作用

        /// <summary>
        /// 装饰
        /// </summary>
        /// <param name="_networks">程序网络集</param>
        public LocalizedClipboardData_Networks(IEnumerable<LadderNetworkModel> _networks, SelectStatus _selectionstatus)
            : base(_selectionstatus)
        {
            networks = _networks.ToArray();
            diagram = networks.FirstOrDefault()?.Parent;
            // Records the lowest and highest network ID; e.g. IDs 4, 7 and 5 give nstart 4 and
            // nend 7. An empty sequence makes Min throw InvalidOperationException.
            nstart = networks.Select(n => n.ID).Min();
            nend = networks.Select(n => n.ID).Max();
        }

        /// <summary>
        /// 装饰
        /// </summary>
        /// <param name="_diagram">向哪一个图表加载剪贴版数据</param>
        public LocalizedClipboardData_Networks(LadderDiagramModel _diagram)
            : base(default(SelectStatus))
        {
            // Paste-side constructor; networks stay empty until Load fills them.
            diagram = _diagram;
            networks = new LadderNetworkModel[0];
        }


        protected override void _Dispose()
        {
            base._Dispose();
            networks = null;
            diagram = null;
        }

        /// <summary>
        /// 获取剪贴板复制类型
        /// </summary>
        public override Types Type { get { return Types.Networks; } }

        /// <summary>
        /// 获取相应的图表
        /// </summary>
        public LadderDiagramModel Diagram { get { return diagram; } }
        ILadderDiagramModel ILocalizedClipboardData_Networks.Diagram { get { return diagram; } }

        /// <summary>
        /// 获取剪贴板数据包含的程序网络集
        /// </summary>
        public IList<LadderNetworkModel> Networks { get { return networks; } }
        IEnumerable<ILadderNetworkModel> ILocalizedClipboardData_Networks.Networks { get { return networks?.Cast<ILadderNetworkModel>(); } }

        /// <summary>
        /// 获取程序区块起始位置
        /// </summary>
        public int NStart { get { return nstart; } }

        /// <summary>
        /// 获取程序区块结束位置
        /// </summary>
        public int NEnd { get { return nend; } }
        
        /// <summary>
        /// 保存剪贴板数据
        /// </summary>
        /// <param name="writer">写入的数据输出流</param>
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            int size = 0;
            // Size counts the two bounds only, so 8 is written.
            size += 2 * sizeof(int);
            writer.Write(size);

            writer.Write(nstart);
            writer.Write(nend);
            writer.Write(networks.Length);
            foreach (LadderNetworkModel network in networks)
                network.Save(writer);
        }
        /// <summary>
        /// 加载剪贴板数据
        /// </summary>
        /// <param name="reader">读入的数据输入流</param>
        public override void Load(BinaryReader reader)
        {
            base.Load(reader);
            int size = reader.ReadInt32();
            size -= 2 * sizeof(int);

            nstart = reader.ReadInt32();
            nend = reader.ReadInt32();

            if (size > 0)
                reader.ReadBytes(size);
            networks = new LadderNetworkModel[reader.ReadInt32()];
            for (int i = 0; i < networks.Length; i++)
            {
                // Each stored network becomes a fresh network on the target diagram, which its own
                // Load then fills from the stream.
                networks[i] = new LadderNetworkModel(diagram, i, 1, false);
                networks[i].Load(reader);
            }
        }
    }
    
    /// <summary>
    /// 顺控剪贴板数据
    /// </summary>
    public class LocalizedClipboardData_SFC : LocalizedClipboardData, ILocalizedClipboardData_SFC
    {
        private SFCUnitModel[] units;
        private SFCLadderModel parent;
        private int xstart, ystart;
        
        /// <summary>
        /// Copy-side constructor; the parent is the first unit's parent, or null if there are none.
        /// </summary>
        public LocalizedClipboardData_SFC(IEnumerable<SFCUnitModel> _units, int _xstart, int _ystart)
        {
            units = _units.ToArray();
            parent = units.FirstOrDefault()?.Parent;
            xstart = _xstart;
            ystart = _ystart;
        }
        
        public LocalizedClipboardData_SFC(SFCLadderModel _parent)
        {
            // Paste-side constructor; the given ladder becomes the parent of every loaded unit.
            units = new SFCUnitModel[0];
            parent = _parent;
        }

        protected override void _Dispose()
        {
            base._Dispose();
            parent = null;
            units = null;
        }
        
        /// <summary>
        /// 获取剪贴板复制类型
        /// </summary>
        public override Types Type { get { return Types.SFC; } }

        public IList<SFCUnitModel> Units { get { return units; } }

        IEnumerable<ISFCUnitModel> ILocalizedClipboardData_SFC.SFCUnits { get { return units?.Cast<ISFCUnitModel>(); } }

        public SFCLadderModel Parent { get { return parent; } }
        ISFCLadderModel ILocalizedClipboardData_SFC.SFCLadder { get { return parent; } }

        public int XStart { get { return xstart; } }
        
        public int YStart { get { return ystart; } }
        
        /// <summary>
        /// 保存剪贴板数据
        /// </summary>
        /// <param name="writer">写入的数据输出流</param>
        public override void Save(BinaryWriter writer)
        {
            // Layout: type tag, size (8, counting the two start coordinates), xstart, ystart, unit
            // count, then each unit.
            base.Save(writer);
            int size = 0;
            size += 2 * sizeof(int);
            writer.Write(size);

            writer.Write(xstart);
            writer.Write(ystart);
            writer.Write(units.Count());
            foreach (SFCUnitModel unit in units)
                unit.Save(writer);
        }
        /// <summary>
        /// 加载剪贴板数据
        /// </summary>
        /// <param name="reader">读入的数据输入流</param>
        public override void Load(BinaryReader reader)
        {
            // Starts at the size field without calling the base Load, because
            // Paste(SFCLadderModel) has already read and checked the tag.
            int size = reader.ReadInt32();
            size -= 2 * sizeof(int);

            xstart = reader.ReadInt32();
            ystart = reader.ReadInt32();
            if (size > 0)
                reader.ReadBytes(size);
            // Header bytes past the two coordinates are skipped above, so this reads the unit
            // count; each unit is then loaded with the target SFC ladder as parent.
            units = new SFCUnitModel[reader.ReadInt32()];
            for (int i = 0; i < units.Length; i++)
                units[i] = SFCUnitModel.Load(parent, reader);
        }
    }

    /// <summary>
    /// FBD局部剪贴板包装数据
    /// </summary>
    public class LocalizedClipboardData_FBD : LocalizedClipboardData, ILocalizedClipboardData_FBD
    {
        /// <summary>
        /// The wrapper carries either a unit list with its source network or a network list with
        /// its diagram; the copy constructors leave the other list empty.
        /// </summary>
        private FBDDiagramModel diagram;
        private FBDNetworkModel network;
        private FBDNetworkModel[] networks;
        private FBDUnitModel[] units;

        public LocalizedClipboardData_FBD(FBDNetworkModel _network, IEnumerable<FBDUnitModel> _units)
        {
            network = _network;
            diagram = network?.Parent;
            units = _units.ToArray();
            networks = new FBDNetworkModel[0];
        }

        public LocalizedClipboardData_FBD(FBDDiagramModel _diagram, IEnumerable<FBDNetworkModel> _networks)
        {
            network = null;
            diagram = _diagram;
            units = new FBDUnitModel[0];
            networks = _networks.ToArray();
        }

        /// <summary>
        /// Paste-side constructors: both lists start empty and Load fills them in.
        /// </summary>
        public LocalizedClipboardData_FBD(FBDNetworkModel _network)
        {
            network = _network;
            diagram = network?.Parent;
            units = new FBDUnitModel[0];
            networks = new FBDNetworkModel[0];
        }

        public LocalizedClipboardData_FBD(FBDDiagramModel _diagram)
        {
            network = null;
            diagram = _diagram;
            units = new FBDUnitModel[0];
            networks = new FBDNetworkModel[0];
        }

        public FBDDiagramModel Diagram { get { return diagram; } }

        public FBDNetworkModel Network { get { return network; } }

        public FBDNetworkModel[] Networks { get { return networks; } }

        public FBDUnitModel[] Units { get { return units; } }

        IFBDDiagramModel ILocalizedClipboardData_FBD.Diagram { get { return diagram; } }

        IFBDNetworkModel ILocalizedClipboardData_FBD.Network { get { return network; } }

        IEnumerable<IFBDNetworkModel> ILocalizedClipboardData_FBD.Networks { get { return networks; } }

        IEnumerable<IFBDUnitModel> ILocalizedClipboardData_FBD.Units { get { return units; } }

        public override void Save(BinaryWriter writer)
        {
            // No size header here, unlike the ladder and SFC records: the tag is followed directly
            // by both counts, all networks, then all units.
            base.Save(writer);
            writer.Write(networks.Length);
            writer.Write(units.Length);
            foreach (var network in networks)
                network.Save(writer);
            foreach (var unit in units)
                unit.Save(writer);
        }

        public override void Load(BinaryReader reader)
        {
            // Reads and checks the tag, 0 since Type is not overridden, throwing
            // InvalidDataException if it differs.
            base.Load(reader);
            var networklength = reader.ReadInt32();
            var unitlength = reader.ReadInt32();
            networks = new FBDNetworkModel[networklength];
            units = new FBDUnitModel[unitlength];
            for (int i = 0; i < networklength; i++)
            {
                // Each stored network is rebuilt on the target diagram before its own Load fills
                // it.
                var network = new FBDNetworkModel(diagram, 0);
                network.Load(reader);
                networks[i] = network;
            }
            for (int i = 0; i < unitlength; i++)
            {
                // The loop-scoped network above is out of scope here, so this is the field: units
                // load into the paste target network, which is null when the wrapper was built
                // from a diagram.
                var unit = FBDUnitModel.Load(network, reader);
                units[i] = unit;
            }
        }
    }
}
