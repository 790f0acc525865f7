/*
 * Monitors a run of word registers as one text string. Each ValueStore covers one word holding two
 * bytes, low byte first, and Length counts bytes. Setting Length acquires or releases stores so
 * the word count matches it. Stores are shared with other users through RefNum, and a store leaves
 * its value's list when that count reaches zero. VisualRefNum on each store counts visible rows
 * and is kept in step by View, the row's visibility handler and every acquire or release. Text
 * decodes the words up to the first zero byte, and value changes mark the text for
 * StringMonitorCore.InvokeText.
 */
#define CACHE_STRING_MONITOR

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;

using SolmeLin.Shell.Models;

using SolmeLin.Utility;
using SolmeLin.Core.Files;

namespace SolmeLin.Core.Models
{
    public class StringMonitorElement : IStringMonitorElement,INotifyPropertyChanged
    {
        #region 数据域

        StringMonitorCore parent;

        /// <summary>
        /// One store per word, in address order from start.
        /// </summary>
        List<ValueStore> stores;
        ValueModel start;
        /// <summary>
        /// Both are 0 until MaxLength is first set. While maxlength is 0, every Length assignment
        /// clamps to 0, so no store is acquired.
        /// </summary>
        int maxlength, length;
        /// <summary>
        /// Set by a length change or a word value change, and cleared when InvokeProp raises Text.
        /// </summary>
        bool hastextchanged = false;
        DataGridRow view;

        #endregion

        #region 构造函数

        public StringMonitorElement(StringMonitorCore _parent)
        {
            parent = _parent;

            stores = new List<ValueStore>();

            // start holds the parsed start address. StartAddress reads it back as text, and Length
            // uses its type, intrasegment settings and offset to find words.
            start = new ValueModel(null, startformat);
        }

        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
            // Clearing View first takes this element's visible count off every store and leaves
            // view null, so the check inside the loop does not decrement a second time.
            View = null;

            foreach (var store in stores)
            {
                store.ValueChanged -= OnValueChanged;
                if (view?.IsVisible ?? false) store.VisualRefNum--;
                // A store that no other user references is dropped from its value's store list.
                if (--store.RefNum == 0)
                    store.Parent.Stores.Remove(store);
            }
            stores = null;

            parent = null;
            start = null;
        }

        #endregion

        #region IStringMonitorElement 成员

        IStringMonitorCore IStringMonitorElement.Parent
        {
            get { return parent; }
        }

        #endregion

        #region 数值系统接口
        #region IStringMonitorElement 成员

        public StringMonitorCore Parent { get { return parent; } }

        public IList<ValueStore> Stores { get { return stores; } }

        public ValueManager ValueManager { get { return parent?.ValueManager; } }

        /// <summary>起始地址</summary>
        public string StartAddress
        {
            get { return start.Text; }
            set
            {
                // When Assert returns non-null, the address, stores and length stay as they were.
                if (start.Assert(value) != null) return;
                foreach (var store in stores)
                {
                    store.ValueChanged -= OnValueChanged;
                    if (view?.IsVisible ?? false) store.VisualRefNum--;
                    if (--store.RefNum == 0)
                        store.Parent.Stores.Remove(store);
                }
                stores.Clear();
                // Zeroing length first makes the next assignment a real change, so Length = 1
                // acquires the first word at the new address. With maxlength still 0 it clamps to
                // 0 and acquires nothing.
                length = 0;
                Length = 1;
            }
        }

        /// <summary>[2,128]之间的最大长度</summary>
        public int MaxLength
        {
            get { return maxlength; }
            set
            {
                // Clamped to [2,128], so 200 becomes 128 and 0 becomes 2. A smaller maximum also
                // shortens Length, and setting any maximum turns a length of 0 into 1.
                maxlength = Math.Min(128, Math.Max(value, 2));
                Length = Math.Min(length, maxlength);
            }
        }

        /// <summary>[1,maxlength]之间的长度</summary>
        public int Length
        {
            get { return length; }
            set
            {
                // Clamped to [1, maxlength]; an unchanged result returns early.
                var newlength = Math.Min(Math.Max(value, 1), maxlength);
                if (length == newlength) return;
                length = newlength;
                hastextchanged = true;

                ValueInfo _info;
                ValueStore _store;

                // Grows until stores * 2 >= length, so a length of 5 needs 3 words.
                while (stores.Count() << 1 < length)
                {
                    // Word i is taken at the start address's offset plus start.Offset plus i. An
                    // existing store with the same type and intrasegment settings is reused;
                    // otherwise a new one is created and added to that value's list.
                    _info = ValueManager[ValueManager.GetOffset(start) + start.Offset + stores.Count()];
                    _store = _info.Stores.FirstOrDefault(_vs => _vs.Type == start.Type && _vs.Intra == start.Intra && _vs.IntraOffset == start.IntraOffset);
                    if (_store == null)
                    {
                        _store = new ValueStore(_info, start.Type, start.Intra, start.IntraOffset, 1);
                        _info.Stores.Add(_store);
                    }
                    _store.RefNum++;
                    if (view?.IsVisible ?? false) _store.VisualRefNum++;
                    _store.ValueChanged += OnValueChanged;
                    stores.Add(_store);
                }
                // Shrinks while a whole spare word remains, that is while stores * 2 >= length +
                // 2. Going from 6 to 3 bytes drops one of three words and leaves 2.
                while (stores.Count() << 1 >= length + 2)
                {
                    _store = stores.LastOrDefault();
                    _store.ValueChanged -= OnValueChanged;
                    if (view?.IsVisible ?? false) _store.VisualRefNum--;
                    if (--_store.RefNum == 0)
                        _store.Parent.Stores.Remove(_store);
                    stores.RemoveAt(stores.Count() - 1);
                }
            }
        }

        /// <summary>字符串内容</summary>
        public unsafe string Text
        {
            get
            {
                // Words are unpacked into the shared static buffer, low byte then high byte, with
                // a zero terminator after them, so decoding stops at the first zero byte or at the
                // end of the words.
                for (int i = 0; i < stores.Count(); i++)
                {
                    Int32 temp = GetValue(i);
                    buffer[(i << 1) + 0] = (byte)(temp & 0xFF);
                    buffer[(i << 1) + 1] = (byte)((temp >> 8) & 0xFF);
                }
                buffer[stores.Count() << 1] = 0;
                int len = 0;
                while (buffer[len] != 0) len++;
                // Decoded with Encoding.Default, the same encoding the setter uses.
                fixed (byte* p = &buffer[0]) return new String((sbyte*)p, 0, len, System.Text.Encoding.Default);
            }
            set
            {
                // With no words there is nowhere to write, so the text is ignored.
                if (stores.Count() == 0) return;
                var vs = System.Text.Encoding.Default.GetBytes(value);
                // Length follows the encoded byte count within [1, maxlength], so longer text is
                // cut to maxlength bytes before being passed to the first store's WriteBytes.
                Length = vs.Length;
                stores[0].WriteBytes(vs, 0, Math.Min(vs.Length, length));
            }
        }

        public bool HasTextChanged { get { return hastextchanged; } }

        /// <summary>软元件表重建后从新表重取各字，起始地址、最大长度、长度和显示状态不变</summary>
        public void Reload()
        {
            // Setting StartAddress to its own text releases every store and binds the first word
            // in the current table, and the saved length is then restored; MaxLength and View are
            // untouched.
            int _length = length;
            StartAddress = StartAddress;
            Length = _length;
        }

        #endregion
        #region 界面关联

        /// <summary>映射DataGridRow</summary>
        public DataGridRow View
        {
            get { return view; }
            set
            {
                // The old row's visible count is taken off every store and the new row's count is
                // added, so VisualRefNum reflects only the row currently assigned.
                if (view != null)
                {
                    view.IsVisibleChanged -= OnViewIsVisibleChanged;
                    if (view.IsVisible)
                        foreach (var store in stores)
                            store.VisualRefNum--;
                }
                view = value;
                if (view != null)
                {
                    view.IsVisibleChanged += OnViewIsVisibleChanged;
                    if (view.IsVisible)
                        foreach (var store in stores)
                            store.VisualRefNum++;
                }
            }
        }

        #endregion
        #endregion

        #region 对象I/O操作

        /// <summary>
        /// 保存到头结点。
        /// </summary>
        /// <param name="header">头结点。</param>
        public void Save(StringMonitorElementHeader header)
        {
            // Only the start address and the maximum length are saved; Length is not.
            FileFormat.AllocHeaderString(header, 0, StartAddress);
            header.bMaxSize = (Byte)MaxLength;
        }

        /// <summary>
        /// 从头结点读取。
        /// </summary>
        /// <param name="header">头结点。</param>
        public void Load(StringMonitorElementHeader header)
        {
            // Order matters here. StartAddress acquires nothing while maxlength is 0, and setting
            // MaxLength afterwards raises Length from 0 to 1, which binds the first word.
            StartAddress = FileFormat.GetString(header.spAddress);
            MaxLength = (Int32)header.bMaxSize;
        }

        #endregion

        #region 实时模拟操作

        /// <summary>
        /// Shared by all elements. 0x1000 bytes covers the longest text: 128 bytes plus the
        /// terminator.
        /// </summary>
        private static byte[] buffer = new byte[0x1000];

        /// <summary>直接读取第id格值</summary>
        /// <param name="id">从此元素的第0格开始</param>
        public Int32 GetValue(Int32 id)
        {
            // Out-of-range ids, a released store list and a missing store all read as 0.
            if (stores == null) return 0;
            if (id < 0 || id >= stores.Count()) return 0;
            var store = stores[id];
            if (store == null) return 0;
            if (store.Value is Int16) return (Int16)store.Value;
            if (store.Value is UInt16) return (UInt16)store.Value;
            if (store.Value is Int32) return (Int32)store.Value;
            // A UInt32 keeps its bits as an Int32, so values above Int32.MaxValue become negative.
            // Any other non-null value is parsed from its text and gives 0 if parsing fails.
            if (store.Value is UInt32) return (Int32)(UInt32)store.Value;
            if (store.Value != null)
            {
                Int32 i = 0;
                Int32.TryParse(store.Value.ToString(), out i);
                return (Int32)i;
            }
            return 0;
        }

        /// <summary>反映输入及用户输入更变的长度</summary>
        public void UpdateLength()
        {
            // Finds the first zero byte. A zero low byte in word i gives length 2i+1 and a zero
            // high byte gives 2i+2, so words holding A and B, then C and 0, give 4. With no zero
            // found the length doubles, capped at maxlength, so the next call can look further.
            if (stores.Count() == 0) { Length = 1; return; }
            for (int i = 0; i < stores.Count(); i++)
            {
                Int32 value = GetValue(i);
                if ((value & 0xFF) == 0) { Length = i * 2 + 1; return; }
                if ((value & 0xFF00) == 0) { Length = i * 2 + 2; return; }
            }
            Length *= 2;
        }

        #endregion

        #region 与DataGrid绑定

        /// <summary>实现有Text属性的PropertyChanged事件</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void InvokeProp(string propname)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propname));
            // Raising Text clears the flag that StringMonitorCore.InvokeText checks.
            if (propname.Equals("Text")) hastextchanged = false;
        }
        private void OnValueChanged(object sender, RoutedEventArgs e)
        {
            // A word change only flags the text; the view updates when InvokeText runs.
            hastextchanged = true;
        }

        #endregion

        #region View相关

        private void OnViewIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each visibility change adds or removes one visible count on every store.
            foreach (var store in stores)
                store.VisualRefNum += view.IsVisible ? 1 : -1;
        }

        #endregion

        #region static StartFormat

        /// <summary>
        /// 起始地址的格式。
        /// </summary>
        private static ValueFormat startformat = new ValueFormat("ADDR", ValueModel.Types.Bit, true, true, 0,
            new Regex[] { ValueModel.VerifyWordRegex1 });

        #endregion

    }
}
