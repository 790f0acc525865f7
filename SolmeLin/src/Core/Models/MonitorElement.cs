using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using SolmeLin.Utility;
using SolmeLin.Core.Files;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 监视表格中的一项：一个软元件在一种读取方式（数据类型、变址、附加标志）下的监视值。
    /// 保存软元件名称和读取方式，读取时按名称从软元件管理器取回共享的ValueStore。
    /// </summary>
    public class MonitorElement : IMonitorElement
    {
        #region 数据域

        private MonitorTable parent;

        /// <summary>
        /// Null only after Dispose. AddrType, StartAddr and the other store-backed properties then
        /// throw.
        /// </summary>
        private ValueStore store;

        private bool isvisible;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #region 构造函数

        /// <summary>
        /// 以一个监视值建立元素。
        /// </summary>
        public MonitorElement(MonitorTable _parent, ValueStore _store)
        {
            parent = _parent;
            // Every constructor goes through Attach, so each live element holds exactly one RefNum
            // count on its store. Reload and Dispose give that count back.
            Attach(_store);
        }

        /// <summary>
        /// 从XML读取。软元件不存在时抛出异常。
        /// </summary>
        public MonitorElement(MonitorTable _parent, XElement xele)
        {
            parent = _parent;
            // A missing attribute throws NullReferenceException. Type and Intra are parsed by enum
            // name, which is how Save(XElement) writes them.
            Attach(FindStore(xele.Attribute("Name").Value,
                (ValueModel.Types)Enum.Parse(typeof(ValueModel.Types), xele.Attribute("Type").Value),
                (ValueModel.Bases)Enum.Parse(typeof(ValueModel.Bases), xele.Attribute("Intra").Value),
                int.Parse(xele.Attribute("IntraOffset").Value),
                int.Parse(xele.Attribute("Flag").Value)));
        }

        /// <summary>
        /// 从二进制文件读取。整块读完后才查找软元件，所以软元件不存在时抛出异常，读取位置仍在块尾。
        /// </summary>
        public MonitorElement(MonitorTable _parent, BinaryReader reader)
        {
            parent = _parent;
            // The block length counts every byte after itself.
            Int32 _datalen = reader.ReadInt32();
            Int32 _len = reader.ReadInt32();
            string _name = ValueConverter.ParseToString(reader.ReadBytes(_len), false);
            var _type = (ValueModel.Types)reader.ReadByte();
            var _intra = (ValueModel.Bases)reader.ReadByte();
            int _intraoffset = reader.ReadInt32();
            int _flag = reader.ReadInt32();
            // 新版本附加的字段跳过
            _datalen -= 4 + _len + 1 + 1 + 4 + 4;
            if (_datalen > 0) reader.ReadBytes(_datalen);
            Attach(FindStore(_name, _type, _intra, _intraoffset, _flag));
        }

        /// <summary>
        /// 从文件头结点读取。软元件不存在时抛出异常。
        /// </summary>
        public MonitorElement(MonitorTable _parent, MonitorItemHeader header)
        {
            parent = _parent;
            Attach(FindStore(FileFormat.GetString(header.spName),
                (ValueModel.Types)header.bDataType, (ValueModel.Bases)header.bIntraType,
                header.wIntraOffset, header.wFlag));
        }

        /// <summary>
        /// 按名称和读取方式取得监视值：软元件已有相同方式的就共用，否则新建并登记。
        /// </summary>
        private ValueStore FindStore(string name, ValueModel.Types type, ValueModel.Bases intra, int intraoffset, int flag)
        {
            ValueManager vmanager = parent?.ValueManager;
            ValueInfo vinfo = vmanager?[name];
            // An unknown name, the manager's EmptyInfo, or a missing parent or manager all end in
            // this ArgumentException.
            if (vinfo == null || vinfo == vmanager.EmptyInfo)
                throw new ArgumentException(string.Format("Unknown value {0}.", name));
            // Elements with the same name, type, index register, index number and flag share one
            // store, counted by RefNum.
            ValueStore vstore = vinfo.Stores.FirstOrDefault(vs => vs.Type == type && vs.Intra == intra && vs.IntraOffset == intraoffset && vs.Flag == flag);
            if (vstore == null)
            {
                vstore = new ValueStore(vinfo, type, intra, intraoffset, flag);
                vinfo.Stores.Add(vstore);
            }
            return vstore;
        }

        private void Attach(ValueStore _store)
        {
            store = _store;
            store.RefNum++;
        }

        /// <summary>
        /// 软元件表重建后（改了机型）按名称和读取方式取回新表的监视值，同读取时；显示状态随之转到新的监视值。
        /// 新表没有该软元件时抛出异常。
        /// </summary>
        public void Reload()
        {
            ValueStore old = store;
            bool visible = isvisible;
            // Hiding first takes this element's VisualRefNum and ValueChanged handler off the old
            // store.
            IsVisible = false;
            // The new store is attached before the old one is released. If the lookup returns the
            // same store, its count never reaches zero and it is not removed.
            Attach(FindStore(old.Parent.Name, old.Type, old.Intra, old.IntraOffset, old.Flag));
            if (--old.RefNum == 0)
                old.Parent?.RemoveStore(old);
            // The visibility saved above is reapplied, so the count and the subscription move to
            // the new store.
            IsVisible = visible;
        }

        #endregion

        #region IDisposable 成员

        /// <summary>
        /// 放弃监视值，最后一个使用者将它从软元件上移除。之后IsVisible仍可设置但不再计数。
        /// </summary>
        public void Dispose()
        {
            // A second Dispose does nothing.
            if (store == null) return;
            // Hiding before release undoes VisualRefNum and the event subscription while the store
            // is still known.
            IsVisible = false;
            if (--store.RefNum == 0)
                store.Parent?.RemoveStore(store);
            store = null;
            parent = null;
        }

        #endregion

        #region 属性

        public MonitorTable Parent { get { return parent; } }
        IMonitorTable IMonitorElement.Parent { get { return parent; } }

        public ValueStore Store { get { return store; } }
        IValueStore IMonitorElement.Store { get { return store; } }

        /// <summary>名称，变址时带变址寄存器，如D100V2</summary>
        public string Name { get { return store?.Name; } }
        /// <summary>当前值</summary>
        public object Value { get { return store?.Value; } }

        /// <summary>软元件类型</summary>
        public ValueModel.Bases AddrType { get { return store.Base; } }
        /// <summary>软元件地址</summary>
        public int StartAddr { get { return store.Offset; } }
        /// <summary>数据类型</summary>
        public ValueModel.Types DataType { get { return store.Type; } }
        /// <summary>是否经V/Z变址</summary>
        public bool IsIntrasegment { get { return store.IsIntra; } }
        /// <summary>变址寄存器的编号</summary>
        public int IntrasegmentAddr { get { return store.IntraOffset; } }
        /// <summary>变址寄存器（V/Z）</summary>
        public ValueModel.Bases IntrasegmentType { get { return store.Intra; } }

        /// <summary>
        /// 是否显示：显示时计入监视值的VisualRefNum，使其被刷新，并随监视值通知Value的改变。
        /// </summary>
        public bool IsVisible
        {
            get { return isvisible; }
            set
            {
                if (isvisible == value) return;
                isvisible = value;
                if (store != null)
                {
                    // The early return on an equal value keeps VisualRefNum balanced: each +1 is
                    // matched by exactly one -1.
                    store.VisualRefNum += value ? 1 : -1;
                    WatchStore(value);
                }
                PropertyChanged(this, new PropertyChangedEventArgs("IsVisible"));
            }
        }

        /// <summary>显示时跟随监视值的改变（单独的方法：没有显示过的元素不用到WPF的事件类型）</summary>
        private void WatchStore(bool iswatch)
        {
            if (iswatch) store.ValueChanged += OnStoreValueChanged;
            else store.ValueChanged -= OnStoreValueChanged;
        }

        private void OnStoreValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("Value"));
        }

        #endregion

        #region 对象I/O操作

        /// <summary>
        /// 保存至XML：软元件名称和读取方式。
        /// </summary>
        public void Save(XElement xele)
        {
            // Enums are written by name, matching the Enum.Parse calls in the XML constructor.
            xele.SetAttributeValue("Name", store.Parent.Name);
            xele.SetAttributeValue("Type", store.Type);
            xele.SetAttributeValue("Intra", store.Intra);
            xele.SetAttributeValue("IntraOffset", store.IntraOffset);
            xele.SetAttributeValue("Flag", store.Flag);
        }

        /// <summary>
        /// 保存至二进制文件：Int32块长（不含本身），Int32名称字节数，名称，
        /// Byte数据类型，Byte变址寄存器，Int32变址编号，Int32附加标志。
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            string _name = store.Parent.Name;
            // The block length must equal the fields written below, the same sum the reader
            // subtracts. A 6-byte name gives 20.
            writer.Write(4 + ValueConverter.GetLength(_name) + 1 + 1 + 4 + 4);
            writer.Write(ValueConverter.GetLength(_name));
            writer.Write(ValueConverter.GetBytes(_name, false));
            writer.Write((Byte)store.Type);
            writer.Write((Byte)store.Intra);
            writer.Write((Int32)store.IntraOffset);
            writer.Write((Int32)store.Flag);
        }

        /// <summary>
        /// 写入文件头结点。编号和标志按16位保存。
        /// </summary>
        public void Save(MonitorItemHeader header)
        {
            FileFormat.AllocHeaderString(header, 0, store.Parent.Name);
            header.bDataType = (Byte)store.Type;
            header.bIntraType = (Byte)store.Intra;
            // Only values within Int16 survive this header. For example, an offset of 40000 reads
            // back as -25536.
            header.wIntraOffset = (Int16)store.IntraOffset;
            header.wFlag = (Int16)store.Flag;
        }

        #endregion

        public override string ToString()
        {
            return Name ?? string.Empty;
        }
    }
}
