using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;

using SolmeLin.Device;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 软元件管理器：按设备的地址范围为每个软元件建立一个ValueInfo，排成一张表。
    /// 每种软元件占一段连续的位置，地址a的位置为 GetOffset(基址) + a - 范围起点；
    /// X、Y、AI、AO的扩展范围另占一段（GetOffsetEx）。
    /// </summary>
    public class ValueManager : IModel, IEnumerable<ValueInfo>
    {
        /// <summary>按顺序排列的软元件类型</summary>
        private static readonly ValueModel.Bases[] bases = new ValueModel.Bases[]
        {
            ValueModel.Bases.X, ValueModel.Bases.Y, ValueModel.Bases.M, ValueModel.Bases.S,
            ValueModel.Bases.C, ValueModel.Bases.T, ValueModel.Bases.D, ValueModel.Bases.CV,
            ValueModel.Bases.TV, ValueModel.Bases.AI, ValueModel.Bases.AO, ValueModel.Bases.V,
            ValueModel.Bases.Z, ValueModel.Bases.SM, ValueModel.Bases.SD,
        };
        /// <summary>有扩展范围的软元件类型</summary>
        private static readonly ValueModel.Bases[] exbases = new ValueModel.Bases[]
        {
            ValueModel.Bases.X, ValueModel.Bases.Y, ValueModel.Bases.AI, ValueModel.Bases.AO,
        };
        /// <summary>ValueInfo.Prototype解析名称所用的格式：不限定软元件类型</summary>
        public static readonly ValueFormat PrototypeFormat = new ValueFormat("VAL", ValueModel.Types.Invalid);

        #region 成员变量
        private InteractionFacade parent;
        private PLCDevice device;
        private List<ValueInfo> infos;
        private Dictionary<string, ValueInfo> infodict;
        private Dictionary<ValueModel.Bases, int> offsets;
        private Dictionary<ValueModel.Bases, int> offsetexs;
        private ValueInfo emptyinfo;
        private IViewModel view;
        private IStringMonitorCore strmoni;
        private ObservableCollection<ElementInitializeModel> eleinits;
        #endregion

        public ValueManager(InteractionFacade _parent)
        {
            parent = _parent;
            infos = new List<ValueInfo>();
            infodict = new Dictionary<string, ValueInfo>();
            offsets = new Dictionary<ValueModel.Bases, int>();
            offsetexs = new Dictionary<ValueModel.Bases, int>();
            // This is the sentinel for failed lookups; compare against it by reference. It is not
            // in the table, so comments set on it are never saved.
            emptyinfo = new ValueInfo(this, default(ValueModel.Bases), 0, string.Empty, false);
            eleinits = new ObservableCollection<ElementInitializeModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        /// <summary>
        /// 请求从某个监视值开始向PLC写入字节，由通信或仿真模块处理
        /// </summary>
        public event Action<ValueStore, byte[]> BytesWriting;

        public void Dispose()
        {
            // Setting View to null unlinks the view through ModelViews.Link.
            View = null;
            infos.Clear();
            infodict.Clear();
            eleinits.Clear();
            parent = null;
            strmoni = null;
        }

        #region 属性
        public InteractionFacade Parent { get { return parent; } }
        /// <summary>
        /// Through IModel, this manager reports no parent.
        /// </summary>
        IModel IModel.Parent { get { return null; } }
        /// <summary>当前建表所用的设备</summary>
        public PLCDevice Device { get { return device; } }
        public IViewModel View
        {
            get { return view; }
            set { ModelViews.Link(this, ref view, value); }
        }
        /// <summary>正在运行的字符串监视</summary>
        public IStringMonitorCore StrMoni
        {
            get { return strmoni; }
            set { strmoni = value; PropertyChanged(this, new PropertyChangedEventArgs("StrMoni")); }
        }
        /// <summary>软元件初始化：要初始化的软元件及其初始值和数据类型</summary>
        public IList<ElementInitializeModel> EleInits { get { return eleinits; } }
        /// <summary>不存在的软元件，查找失败时返回</summary>
        public ValueInfo EmptyInfo { get { return emptyinfo; } }
        public int Count { get { return infos.Count; } }
        /// <summary>表中第id个软元件，越界时为空</summary>
        public ValueInfo this[int id] { get { return id >= 0 && id < infos.Count ? infos[id] : null; } }
        /// <summary>按名称（如D100、X17）查找，找不到时返回EmptyInfo</summary>
        public ValueInfo this[string name]
        {
            get
            {
                ValueInfo info;
                // Names are stored upper-case, so the key is trimmed and upper-cased, and null
                // finds nothing. The integer indexer returns null when out of range, not
                // EmptyInfo.
                if (name != null && infodict.TryGetValue(name.Trim().ToUpper(), out info)) return info;
                return emptyinfo;
            }
        }
        #endregion

        #region 建表
        /// <summary>
        /// 按设备的地址范围重建软元件表，同名软元件的注释和别名保留
        /// </summary>
        public void Initialize(PLCDevice _device)
        {
            // Annotated entries are collected before the table is cleared, then reapplied by name
            // to the rebuilt table.
            var olds = infos.Where(i => i.Comment.Length > 0 || i.Alias.Length > 0).ToArray();
            device = _device;
            infos.Clear();
            infodict.Clear();
            offsets.Clear();
            offsetexs.Clear();
            if (device != null)
            {
                foreach (var bas in bases)
                {
                    // The offset is recorded before the range is added, so it is the table index
                    // of the type's first device. With X at [0,128) and Y at [0,128), Y's offset
                    // is 128, and Y10 (address 8) sits at 136. An empty range gets the next type's
                    // offset.
                    offsets[bas] = infos.Count;
                    _AddRange(bas, device.GetRange(bas));
                }
                foreach (var bas in exbases)
                {
                    // Extended ranges are appended after all base ranges, in exbases order.
                    offsetexs[bas] = infos.Count;
                    _AddRange(bas, device.GetRangeEx(bas));
                }
            }
            foreach (var old in olds)
            {
                var info = this[old.Name];
                // Names the new device lacks lose their comment and alias.
                if (info == emptyinfo) continue;
                info.Comment = old.Comment;
                info.Alias = old.Alias;
            }
            // This is raised even when the device is null and the table is empty.
            PropertyChanged(this, new PropertyChangedEventArgs("Count"));
        }

        private void _AddRange(ValueModel.Bases bas, IntRange range)
        {
            bool issystem = bas == ValueModel.Bases.SM || bas == ValueModel.Bases.SD;
            // End is exclusive. Every address is added to the table, even one whose name is
            // already taken.
            for (int i = range.Start; i < range.End; i++)
            {
                var info = new ValueInfo(this, bas, i, GetName(bas, i), issystem);
                infos.Add(info);
                // 扩展范围与基本范围重叠时（AI/AO），名称指向基本范围的软元件
                if (!infodict.ContainsKey(info.Name))
                    infodict.Add(info.Name, info);
            }
        }

        /// <summary>
        /// 软元件名称：输入输出点的地址为八进制，如X10表示第8点
        /// </summary>
        public static string GetName(ValueModel.Bases bas, int offset)
        {
            // The name is upper-cased so it matches the keys the string indexer builds.
            return string.Format("{0}{1}", bas,
                ValueModel.IOBases.Contains(bas) ? ValueConverter.IntToDex(offset) : offset).ToUpper();
        }
        #endregion

        #region 位置
        /// <summary>该类型软元件在表中的起始位置，没有该类型时为-1</summary>
        public int GetOffset(ValueModel.Bases bas)
        {
            int offset;
            return offsets.TryGetValue(bas, out offset) ? offset : -1;
        }
        /// <summary>该类型软元件扩展范围在表中的起始位置，没有时为-1</summary>
        public int GetOffsetEx(ValueModel.Bases bas)
        {
            int offset;
            return offsetexs.TryGetValue(bas, out offset) ? offset : -1;
        }
        /// <summary>
        /// 加上数值的地址即得到它在表中的位置：按设备对该数值选择基本或扩展范围，
        /// 返回 范围起始位置 - 范围起点
        /// </summary>
        public int GetOffset(ValueModel value)
        {
            if (device == null) return -1;
            IntRange range = device.GetRange(value);
            IntRange rangeex = device.GetRangeEx(value.Base);
            // The extended layout applies only to a type in exbases whose non-empty extended range
            // equals the range the device picked for this value. For example, an extended AI range
            // [100,116) placed at index 500 gives 400, so AI105 is at 505.
            bool isex = exbases.Contains(value.Base) && rangeex.Count > 0
                && range.Start == rangeex.Start && range.End == rangeex.End;
            int offset = isex ? GetOffsetEx(value.Base) : GetOffset(value.Base);
            // A missing type yields -1 itself, not -1 minus the range start.
            return offset < 0 ? -1 : offset - range.Start;
        }
        #endregion

        /// <summary>
        /// 有可见使用者（VisualRefNum大于0）的监视值，监视和仿真每轮刷新它们
        /// </summary>
        public ValueStore[] GetVisibleStores()
        {
            // A new array is built on every call.
            return infos.SelectMany(i => i.Stores).Where(s => s.VisualRefNum > 0).ToArray();
        }

        /// <summary>
        /// 由监视值发出的写入请求
        /// </summary>
        public void InvokeWriteBytes(ValueStore store, byte[] bytes)
        {
            // Without subscribers, the request is dropped.
            BytesWriting?.Invoke(store, bytes);
        }

        #region 保存/读取
        /// <summary>
        /// 保存有注释或别名的软元件：个数，然后每个的名称、注释、别名；再保存软元件初始化：个数，然后每一项
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            // This uses the same filter as Initialize: only entries with a comment or alias are
            // written.
            var list = infos.Where(i => i.Comment.Length > 0 || i.Alias.Length > 0).ToArray();
            writer.Write(list.Length);
            foreach (var info in list)
            {
                writer.Write(info.Name);
                writer.Write(info.Comment);
                writer.Write(info.Alias);
            }
            writer.Write(eleinits.Count);
            foreach (var eleinit in eleinits) eleinit.Save(writer);
        }

        /// <summary>
        /// 读取注释、别名和软元件初始化（文件格式2起才有），当前设备没有的软元件被忽略
        /// </summary>
        public void Load(BinaryReader reader, int format)
        {
            // Existing annotations are cleared first, so entries absent from the file do not keep
            // old text.
            foreach (var info in infos)
            {
                info.Comment = string.Empty;
                info.Alias = string.Empty;
            }
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = reader.ReadString();
                string comment = reader.ReadString();
                string alias = reader.ReadString();
                var info = this[name];
                // All three strings are read before the lookup, so skipping an unknown name keeps
                // the stream aligned.
                if (info == emptyinfo) continue;
                info.Comment = comment;
                info.Alias = alias;
            }
            eleinits.Clear();
            // Formats before 2 have no initialization section, and reading a count there would
            // consume unrelated data.
            count = format >= 2 ? reader.ReadInt32() : 0;
            for (int i = 0; i < count; i++)
            {
                var eleinit = ElementInitializeModel.Load(this, reader);
                // Entries for which Load returns null are left out.
                if (eleinit != null) eleinits.Add(eleinit);
            }
        }
        #endregion

        public IEnumerator<ValueInfo> GetEnumerator()
        {
            return infos.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return infos.GetEnumerator();
        }
    }
}
