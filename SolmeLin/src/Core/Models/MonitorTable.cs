/*
 * Holds one named monitor table: an ordered list of MonitorElement rows owned by a MonitorModel,
 * which can be saved and loaded as XML, as a length-prefixed binary record or as file headers.
 * Rows enter through Add or Insert. These subscribe the table to each row's PropertyChanged, so
 * row changes are re-raised as ChildrenPropertyChanged, and every add, insert or remove reports a
 * modification through the parent model's own parent. Each Load first disposes and clears the
 * current rows, then rebuilds them through Add. A separate set of bitmasks records which kinds of
 * register access have been seen; VisitClear resets them and Visit sets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using System.IO;
using System.Xml.Linq;

using SolmeLin.Core.Models;

using SolmeLin.Utility;
using SolmeLin.Core.Files;
using SolmeLin.Shell.Windows;
using SolmeLin.Shell.Models;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 监视表格。
    /// </summary>
    public class MonitorTable:IMonitorTable
    {
        #region 数据域

        /// <summary>
        /// Owning model and the route to ValueManager and to modification notices; Dispose sets it
        /// to null.
        /// </summary>
        private MonitorModel parent;

        private string name;

        private List<MonitorElement> children;

        private IViewModel view; // 视图类型不出现在字段上，无WPF时也能加载本类

        /// <summary>
        /// Tree item for this table, held as object and cast back by PTVItem.
        /// </summary>
        private object ptvitem;

        #endregion

        #region 事件
        /// <summary>
        /// 属性更改事件，特指当前对象的属性改变时执行
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };
        /// <summary>
        /// 子节点属性更改事件
        /// </summary>
        public event PropertyChangedEventHandler ChildrenPropertyChanged = (a, b) => { };
        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化一个新对象。
        /// </summary>
        /// <param name="_parent">模型对象。</param>
        public MonitorTable(MonitorModel _parent,string _name)
        {
            parent = _parent;
            name = _name;
            // The list starts empty; rows arrive later through Add, Insert or one of the Load
            // methods.
            children = new List<MonitorElement>();
        }

        #endregion

        #region IDisposable 成员

        /// <summary>
        /// Each row is hidden and detached from ChildrenPropertyChanged before it is disposed.
        /// Afterwards the table has neither list nor parent, so Children returns null, ValueManager
        /// cannot be reached and InvokeModify does nothing.
        /// </summary>
        public void Dispose()
        {
            foreach (var child in children)
            {
                child.IsVisible = false;
                child.PropertyChanged -= OnChildrenPropertyChanged;
                child.Dispose();
            }
            children.Clear();
            children = null;
            parent = null;

        }

        #endregion

        #region IMonitorTable 成员

        /// <summary>
        /// 上一级对象。
        /// </summary>
        public MonitorModel Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// Read from the parent model on every call, so it needs the parent still set.
        /// </summary>
        public ValueManager ValueManager
        {
            get { return parent.ValueManager; }
        }

        /// <summary>
        /// 上一级对象。
        /// </summary>
        IModel IModel.Parent
        {
            get { return Parent; }
        }

        /// <summary>
        /// Setting Name raises PropertyChanged even when the value is unchanged; both events start
        /// with an empty handler, so they are raised without a null check.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Name"));
            }
        }

        /// <summary>
        /// 子节点列表。请使用Add,Insert,Remove方法。
        /// </summary>
        public List<MonitorElement> Children
        {
            // Editing this list directly skips the event subscription and the modification notice
            // that Add, Insert and Remove perform.
            get { return children; }
        }
        IEnumerable<IMonitorElement> IMonitorTable.Children
        {
            get { return children; }
        }

        /// <summary>
        /// Re-raises a row's change with the row as sender, so listeners can watch one table
        /// instead of every row.
        /// </summary>
        private void OnChildrenPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ChildrenPropertyChanged(sender, e);
        }

        /// <summary>
        /// 判断是否包含与ele地址重复的MonitorElement
        /// </summary>
        /// <param name="element">待判断MonitorElement</param>
        /// <returns></returns>
        public bool Contains(MonitorElement element)
        {
            // Two rows count as duplicates when address type, start address, data type, all three
            // intrasegment settings and the store flag match; object identity and other fields are
            // not compared.
            foreach(var item in Children)
            {
                if (item.AddrType == element.AddrType &&
                    item.StartAddr == element.StartAddr &&
                    item.DataType == element.DataType && 
                    item.IsIntrasegment == element.IsIntrasegment &&
                    item.IntrasegmentAddr == element.IntrasegmentAddr &&
                    item.IntrasegmentType == element.IntrasegmentType &&
                    item.Store.Flag == element.Store.Flag)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 添加元素。
        /// </summary>
        /// <param name="ele">MonitorElement对象。</param>
        public void Add(MonitorElement ele)
        {
            // The row is subscribed before it is added, so its changes are forwarded as soon as it
            // is in the list; the modification notice follows.
            ele.PropertyChanged += OnChildrenPropertyChanged;
            children.Add(ele);
            InvokeModify();
        }

        /// <summary>
        /// 插入元素。
        /// </summary>
        /// <param name="ele">MonitorElement对象。</param>
        /// <param name="index">编号。</param>
        public void Insert(MonitorElement ele, int index)
        {
            ele.PropertyChanged += OnChildrenPropertyChanged;
            // index must lie between 0 and Count inclusive, as List.Insert requires.
            children.Insert(index, ele);
            InvokeModify();
        }

        /// <summary>
        /// 删除元素。
        /// </summary>
        /// <param name="ele">MonitorElement对象。</param>
        public void Remove(MonitorElement ele)
        {
            // The row is hidden and detached but, unlike in Dispose and Load, its own Dispose is
            // not called.
            ele.IsVisible = false;
            ele.PropertyChanged -= OnChildrenPropertyChanged;
            children.Remove(ele);
            InvokeModify();
        }

        public void InvokeModify()
        {
            // Notifies the model's parent and passes the model along; if either link is null
            // nothing happens, which is the case after Dispose.
            parent?.Parent?.InvokeModify(parent);
        }

        /// <summary>
        /// 界面视图对象。
        /// </summary>
        public MonitorWindow_New View
        {
            get { return (MonitorWindow_New)view; }
            set
            {
                // Assigning the current view again returns early.
                if (view == value)
                    return;
                view = null;
                view = value;
            }
        }

        IViewModel IModel.View
        {
            get { return View; }
            // Any IViewModel other than a MonitorWindow_New makes this cast throw
            // InvalidCastException.
            set { View = (MonitorWindow_New)value; }
        }

        public ProjectTreeViewItem PTVItem
        {
            get { return (ProjectTreeViewItem)ptvitem; }
            set { ptvitem = value; }
        }
        #endregion

        #region 对象I/O操作

        /// <summary>
        /// 保存至XML。
        /// </summary>
        /// <param name="xele">XML元素。</param>
        public void Save(XElement xele)
        {
            // Each row becomes one Element child, in list order, and Load(XElement) reads them
            // back in that order.
            xele.SetAttributeValue("Name", name);
            foreach (var child in children)
            {
                XElement _xele = new XElement("Element");
                child.Save(_xele);
                xele.Add(_xele);
            }
        }

        /// <summary>
        /// 保存至二进制文件。
        /// </summary>
        /// <param name="writer">二进制读写对象。</param>
        public void Save(BinaryWriter writer)
        {
            // Record layout: an Int32 block length covering the name-length field plus the name
            // bytes, then the Int32 name length, the name bytes, the Int32 row count and each
            // row's own record. For a 6-byte name the block length is 4 + 6 = 10.
            Int32 _datalen = 0;
            _datalen += 4;
            _datalen += ValueConverter.GetLength(name);
            writer.Write(_datalen);
            writer.Write(ValueConverter.GetLength(name));
            writer.Write(ValueConverter.GetBytes(name, false));
            writer.Write(children.Count);
            foreach (var child in children)
            {
                child.Save(writer);
            }
        }

        /// <summary>
        /// 从XML读取。
        /// </summary>
        /// <param name="xele">XML元素。</param>
        public void Load(XElement xele)
        {
            // A missing Name attribute leaves _name null, and the next line throws before any row
            // is disposed.
            var _name = xele.Attribute("Name");
            name = _name.Value;
            foreach (MonitorElement item in children)
            {
                item.Dispose();
            }
            children.Clear();
            
            foreach (var _xele in xele.Elements("Element"))
            {
                // A row whose constructor throws is skipped, so the table may end up with fewer
                // rows than the XML has Element nodes.
                try
                {
                    MonitorElement _item = new MonitorElement(this, _xele);
                    Add(_item);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 从二进制文件读取。
        /// </summary>
        /// <param name="reader">二进制读写对象。</param>
        public void Load(BinaryReader reader)
        {
            Int32 _datalen = reader.ReadInt32();
            Int32 _len = reader.ReadInt32();
            // Whatever remains of the block length after the name is skipped below, so a block
            // longer than 4 + name length can still be read. A stored length of 14 with a 6-byte
            // name leaves 4 bytes to skip, while 10 leaves none.
            _datalen -= 4 + _len;
            name = ValueConverter.ParseToString(reader.ReadBytes(_len), false);

            foreach (MonitorElement item in children)
            {
                item.Dispose();
            }
            children.Clear();

            #region 过度

            if (_datalen > 0)
            {
                reader.ReadBytes(_datalen);
            }

            #endregion

            // The row count and the rows follow the name block, in the order Save(BinaryWriter)
            // writes them.
            _len = reader.ReadInt32();
            for (int i = 0; i < _len; i++)
            {
                MonitorElement _item = new MonitorElement(this, reader);
                Add(_item);
            }

        }

        /// <summary>
        /// 写入文件头结点
        /// </summary>
        /// <param name="header">文件头结点</param>
        public void Save(MonitorTableHeader header)
        {
            FileFormat.AllocHeaderString(header, 0, Name);

            // One item header is allocated per row before any is filled; lpItem points at the
            // first one, or is -1 when the table is empty.
            LocatedFileHeader[] headers = Children.Select(i => FileFormat.AllocHeader(FileHeaderTypes.MonitorTableItem, -1)).ToArray();

            header.dwItemCount = (uint)Children.Count();
            header.lpItem = Children.Count() > 0 ? headers.First().LPHeader : -1;

            // Row i writes into header i, so rows and headers stay in the same order.
            for (int i = 0; i < Children.Count(); i++)
            {
                MonitorItemHeader lhValue = (MonitorItemHeader)headers[i].Header;
                Children[i].Save(lhValue);
            }
        }

        /// <summary>
        /// 从文件头结点读数据
        /// </summary>
        /// <param name="header">文件头结点</param>
        public void Load(MonitorTableHeader header)
        {
            name = FileFormat.GetString(header.spName);

            // Item headers are walked from lpItem, advancing by each header's HeaderSize, so they
            // are read as a run laid end to end.
            int addr = header.lpItem;
            for (int i = 0; i < header.dwItemCount; i++)
            {
                MonitorItemHeader yhItem = (MonitorItemHeader)FileFormat.GetHeader(addr, FileHeaderTypes.MonitorTableItem);
                // 当前设备没有的软元件（如改了机型）跳过，同从XML读取
                if (ValueManager[FileFormat.GetString(yhItem.spName)] != ValueManager.EmptyInfo)
                {
                    MonitorElement item = new MonitorElement(this, yhItem);

                    Add(item);
                }
                // The address advances even for a skipped row, so later rows still line up.
                addr += yhItem.HeaderSize;
            }
        }

        #endregion

        #region 寄存器访问器
        /// <summary>清除访问记录</summary>
        public void VisitClear() { flag = 0; vflag = 0; zflag = 0; wbflag = 0; bwflag = 0; }
        /// <summary>进行访问,异常时返回false</summary>
        public bool Visit(ValueModel vmodel)
        {
            // V-indexed and Z-indexed values each use one bit per intrasegment offset. The first
            // Visit for V with IntraOffset 3 sets bit 3 of vflag and returns true; a second one
            // before VisitClear finds the bit set and returns false.
            if (vmodel.Intra == ValueModel.Bases.V)
            {
                if (((vflag >> vmodel.IntraOffset) & 1) != 0) return false;
                vflag |= 1U << vmodel.IntraOffset;
                return true;
            }
            if (vmodel.Intra == ValueModel.Bases.Z)
            {
                if (((zflag >> vmodel.IntraOffset) & 1) != 0) return false;
                zflag |= 1U << vmodel.IntraOffset;
                return true;
            }
            // Word-bit values share wbflag by their bit position within a word, Offset & 15, so
            // offsets 5 and 21 both map to bit 5.
            if (vmodel.IsWordBit)
            {
                if (((wbflag >> (vmodel.Offset & 15)) & 1) != 0) return false;
                wbflag |= 1U << (vmodel.Offset & 15);
                return true;
            }
            // Bit-word and bit-double-word values are keyed by their Size.
            if (vmodel.IsBitWord || vmodel.IsBitDoubleWord)
            {
                if (((bwflag >> vmodel.Size) & 1) != 0) return false;
                bwflag |= 1U << vmodel.Size;
                return true;
            }
            // Every other value uses bit 0 of flag, so only one such access passes between
            // VisitClear calls.
            if (((flag >> 0) & 1) != 0) return false;
            flag |= 1U << 0;
            return true;
        }
        #endregion
        private uint flag, vflag, zflag, wbflag, bwflag;//访问标记: 只读 [V][Z] [VW ZW] [VD ZD] [SM SD HSC, SMB SW SDB]
    }
}
