using System;
using System.Linq;
using System.Windows;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 软元件在一种读取方式（数据类型、变址、附加标志）下的监视值。
    /// 同一方式的使用者共享一个实例，RefNum计数使用者，VisualRefNum计数可见的使用者。
    /// </summary>
    public class ValueStore : IValueStore
    {
        #region 成员变量
        private ValueInfo parent;
        private ValueModel.Types type;
        private ValueModel.Bases intra;
        private int intraoffset;
        private int flag;
        private object value;
        private int refnum;
        private int visualrefnum;
        /// <summary>ValueChanged的处理函数。存为Delegate，使本类不依赖WPF程序集也能加载</summary>
        private Delegate valuechanged;
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_parent">所属的软元件</param>
        /// <param name="_type">数据类型</param>
        /// <param name="_intra">变址寄存器（V/Z），无变址时为其它值</param>
        /// <param name="_intraoffset">变址寄存器的偏移</param>
        /// <param name="_flag">附加信息：定时器/计数器表示读当前值还是设定值，字符串监视表示字数</param>
        public ValueStore(ValueInfo _parent, ValueModel.Types _type, ValueModel.Bases _intra, int _intraoffset, int _flag)
        {
            parent = _parent;
            type = _type;
            intra = _intra;
            intraoffset = _intraoffset;
            flag = _flag;
        }

        /// <summary>值改变事件</summary>
        public event RoutedEventHandler ValueChanged
        {
            add { valuechanged = Delegate.Combine(valuechanged, value); }
            remove { valuechanged = Delegate.Remove(valuechanged, value); }
        }

        #region 属性
        public ValueInfo Parent { get { return parent; } }
        public ValueModel.Types Type { get { return type; } }
        public ValueModel.Bases Intra { get { return intra; } }
        public int IntraOffset { get { return intraoffset; } }
        public int Flag { get { return flag; } }
        public ValueModel.Bases Base { get { return parent.Base; } }
        public int Offset { get { return parent.Offset; } }
        /// <summary>是否经V/Z变址</summary>
        public bool IsIntra { get { return intra == ValueModel.Bases.V || intra == ValueModel.Bases.Z; } }
        /// <summary>名称：软元件名，变址时加上变址寄存器，如D100V2</summary>
        public string Name
        {
            get { return IsIntra ? string.Format("{0}{1}{2}", parent.Name, intra, intraoffset) : parent.Name; }
        }
        /// <summary>
        /// 当前值（由监视或仿真写入），改变时引发ValueChanged
        /// </summary>
        public object Value
        {
            get { return value; }
            set
            {
                // Equals compares the boxed values by content, so writing the same reading again
                // raises no event. A short 5 and an int 5 still count as different.
                if (Equals(this.value, value)) return;
                this.value = value;
                // With no handler attached the event is skipped, since InvokeValueChanged casts
                // and calls the delegate directly.
                if (valuechanged != null) InvokeValueChanged();
            }
        }
        /// <summary>是否按位读写：X、Y、M、S、SM，以及数据类型为位的T、C（触点）</summary>
        public bool IsBit
        {
            // T and C are read by word unless the type is Bit, because a word type there means the
            // current or set value. Every other base in BitBases is read by bit whatever its type.
            get { return ValueModel.BitBases.Contains(Base) && (type == ValueModel.Types.Bit || (Base != ValueModel.Bases.T && Base != ValueModel.Bases.C)); }
        }
        /// <summary>按字读写时的字数：32位类型和浮点为2，其余为1</summary>
        public int WordCount
        {
            get { return ValueModel.DoubleWordTypes.Contains(type) || type == ValueModel.Types.Float ? 2 : 1; }
        }
        /// <summary>按位读写时的位数：位软元件上的字类型（位组合，如K4M0）为Flag位，其余为1</summary>
        public int BitCount { get { return type == ValueModel.Types.Bit ? 1 : flag; } }
        /// <summary>使用者数目，为0时从软元件上移除</summary>
        public int RefNum { get { return refnum; } set { refnum = value; } }
        /// <summary>可见的使用者数目，为0时不必刷新</summary>
        public int VisualRefNum { get { return visualrefnum; } set { visualrefnum = value; } }
        #endregion

        /// <summary>
        /// 由从PLC或仿真读到的内容设置Value：位为每位一个字节（0或1），位组合从起始位起按位拼成字；
        /// 字为低字节在前的WordCount个字，字的位（D10.5）取其中Flag位，其它按数据类型成为short（Word、SHORT）、
        /// int（DWord）、uint（其它32位）、float或ushort（其它16位）
        /// </summary>
        public void SetBytes(byte[] data)
        {
            // For a bit combination, byte i sets bit i, so bytes 1,0,1,1 give 13. The result is
            // then decoded as a word by the switch below.
            if (IsBit && type != ValueModel.Types.Bit) data = BitConverter.GetBytes(data.Select((b, i) => b != 0 ? 1L << i : 0).Sum());
            else if (IsBit) { Value = data[0] != 0 ? 1 : 0; return; }
            else if (type == ValueModel.Types.Bit) { Value = BitConverter.ToUInt16(data, 0) >> flag & 1; return; }
            switch (type)
            {
                case ValueModel.Types.Word: case ValueModel.Types.SHORT: Value = BitConverter.ToInt16(data, 0); break;
                case ValueModel.Types.DWord: Value = BitConverter.ToInt32(data, 0); break;
                case ValueModel.Types.Float: Value = BitConverter.ToSingle(data, 0); break;
                // The cast to object keeps each branch's own type, uint or ushort. Without it the
                // conditional would widen the ushort to uint.
                default: Value = WordCount == 2 ? (object)BitConverter.ToUInt32(data, 0) : BitConverter.ToUInt16(data, 0); break;
            }
        }

        private void InvokeValueChanged()
        {
            ((RoutedEventHandler)valuechanged)(this, new RoutedEventArgs());
        }

        /// <summary>
        /// 从本软元件开始写入一段字节（低字节在前），交给软元件管理器发往PLC
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="start">数据起始位置</param>
        /// <param name="count">字节数</param>
        public void WriteBytes(byte[] data, int start, int count)
        {
            // The range must lie inside data before anything is copied.
            if (start < 0 || count < 0 || start + count > data.Length)
                throw new ArgumentOutOfRangeException("count");
            byte[] bytes = new byte[count];
            Array.Copy(data, start, bytes, 0, count);
            // Nothing is sent when the store has no device or the device has no parent.
            parent?.Parent?.InvokeWriteBytes(this, bytes);
        }
    }
}
