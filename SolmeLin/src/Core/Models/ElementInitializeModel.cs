using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 软元件初始化的一项：软元件、初始值和数据类型。位软元件的类型只有BOOL，初始值为ON或OFF；
    /// 字软元件可选WORD、DWORD、FLOAT，初始值为该类型的数
    /// </summary>
    public class ElementInitializeModel : IElementInitializeModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Bit elements offer one type only, so their SelectIndex can only be 0.
        /// </summary>
        private static readonly string[] bittypes = { "BOOL" };
        private static readonly string[] wordtypes = { "WORD", "DWORD", "FLOAT" };

        #region 成员变量
        private string name;
        private ValueModel.Bases bas;
        private string value;
        private int selectindex;
        #endregion

        /// <summary>
        /// 构造，初始值为OFF或0，类型为BOOL或WORD
        /// </summary>
        /// <param name="_info">软元件</param>
        public ElementInitializeModel(ValueInfo _info)
        {
            name = _info.Name;
            bas = _info.Base;
            // IsBit reads bas, so bas must be assigned before this line.
            value = IsBit ? "OFF" : "0";
        }

        /// <summary>
        /// The empty delegate lets InvokePropertyChanged call the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        #region 属性
        /// <summary>是否位软元件</summary>
        public bool IsBit { get { return ValueModel.BitBases.Contains(bas); } }
        /// <summary>软元件名称，如D100</summary>
        public string ShowName { get { return name; } }
        /// <summary>可选的数据类型</summary>
        public IList<string> ShowTypes { get { return IsBit ? bittypes : wordtypes; } }
        /// <summary>初始值，设置为不合数据类型的文字时抛出FormatException</summary>
        public string ShowValue
        {
            get { return value; }
            set
            {
                // The text is trimmed and upper-cased before the check, so "on" is stored as "ON".
                // A null value becomes empty, which fails every type.
                string text = (value ?? string.Empty).Trim().ToUpperInvariant();
                // If the check fails, the stored value is left unchanged.
                if (!Assert(text, selectindex)) throw new FormatException(string.Format("{0} is not a {1} value.", value, ShowTypes[selectindex]));
                this.value = text;
                InvokePropertyChanged("ShowValue");
            }
        }
        /// <summary>数据类型在ShowTypes中的序号，改变后初始值不合新类型时改为0</summary>
        public int SelectIndex
        {
            get { return selectindex; }
            set
            {
                if (value < 0 || value >= ShowTypes.Count) throw new ArgumentOutOfRangeException("SelectIndex");
                selectindex = value;
                // The old value is checked against the new type. Example: "70000" fits DWORD but
                // not WORD, so switching to WORD resets it to "0". For bit elements the type is
                // ignored, so ON and OFF are kept.
                if (!Assert(this.value, value)) this.value = "0";
                InvokePropertyChanged("SelectIndex");
                InvokePropertyChanged("ShowValue");
            }
        }
        #endregion

        /// <summary>文字是否为第type种数据类型的值</summary>
        private bool Assert(string text, int type)
        {
            if (IsBit) return text == "ON" || text == "OFF";
            switch (type)
            {
                // WORD is a signed 16-bit value, -32768 to 32767. The invariant culture means '.'
                // is always the decimal point, whatever the system locale.
                case 0: return short.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
                case 1: return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
                default: return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
            }
        }

        #region 保存/读取
        public void Save(BinaryWriter writer)
        {
            // Load reads the fields in this order: name, type index, value.
            writer.Write(name);
            writer.Write(selectindex);
            writer.Write(value);
        }

        /// <summary>
        /// 读取一项，当前设备没有该软元件时为空
        /// </summary>
        public static ElementInitializeModel Load(ValueManager manager, BinaryReader reader)
        {
            string name = reader.ReadString();
            int selectindex = reader.ReadInt32();
            string value = reader.ReadString();
            ValueInfo info = manager[name];
            // The caller gets null and must skip it.
            if (info == manager.EmptyInfo) return null;
            // SelectIndex is set before ShowValue so the value is checked against the saved type.
            // The other order would check against WORD and reject a valid DWORD or FLOAT value.
            return new ElementInitializeModel(info) { SelectIndex = selectindex, ShowValue = value };
        }
        #endregion
    }
}
