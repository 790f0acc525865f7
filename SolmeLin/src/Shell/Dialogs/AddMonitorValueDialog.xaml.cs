/*
 * Lets the user pick a PLC area, value type, start offset, optional V/Z intra address, bit or
 * length flag and element count for values to monitor, then checks the chosen address span against
 * the device's ranges. The dialog binds to itself, so its computed properties supply option lists
 * and limits to the XAML, and each selection or address change re-raises them via
 * InvokeAllPropertyChanged. On Ensure, a caller can snapshot the choices into
 * AddMonitorValueDialog_Result. GetMultiResults then splits that snapshot into one single-element
 * result per monitored item, using the same span rules as the dialog.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// AddMonitorValueDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AddMonitorValueDialog : CustomDialog, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Returned unchanged by Bases as the areas the user can choose from.
        /// </summary>
        public static readonly ValueModel.Bases[] AllowedBases = new ValueModel.Bases[]
        {
            ValueModel.Bases.X,
            ValueModel.Bases.Y,
            ValueModel.Bases.M,
            ValueModel.Bases.S,
            ValueModel.Bases.T,
            ValueModel.Bases.C,
            ValueModel.Bases.TV,
            ValueModel.Bases.CV,
            ValueModel.Bases.D,
            ValueModel.Bases.AI,
            ValueModel.Bases.AO,
            ValueModel.Bases.V,
            ValueModel.Bases.Z,
        };
        /// <summary>
        /// Returned unchanged by Intras, so only V and Z can serve as the intra area.
        /// </summary>
        public static readonly ValueModel.Bases[] AllowedIntras = new ValueModel.Bases[]
        {
            ValueModel.Bases.V,
            ValueModel.Bases.Z,
        };
        /// <summary>
        /// Full type list; the choices exposed through Types come from ValueModel.GetTypes for the
        /// current Base instead.
        /// </summary>
        public static readonly ValueModel.Types[] AllowedTypes = new ValueModel.Types[]
        {
            ValueModel.Types.Bit,
            ValueModel.Types.Word,
            ValueModel.Types.DWord,
            ValueModel.Types.UWord,
            ValueModel.Types.UDWord,
            ValueModel.Types.Hex,
            ValueModel.Types.DHex,
            ValueModel.Types.BCD,
            ValueModel.Types.Float,
            ValueModel.Types.Double,
        };

        #region Private fields

        /// <summary>
        /// Dispose标识
        /// </summary>
        private bool isdisposed = false;
        /// <summary>
        /// 父交互类型
        /// </summary>
        private InteractionFacade ifparent = null;
        /// <summary>
        /// 父交互类型
        /// </summary>
        public InteractionFacade IFParent { get { return ifparent; } }
        /// <summary>
        /// 所属设备类型
        /// </summary>
        public Device.IPLCDevice Device { get { return ifparent?.MDProj?.Device; } }

        #endregion

        #region Public properties

        /// <summary>
        /// 是否启用片内地址
        /// </summary>
        public bool IsIntraUsed { get { return CK_Intra.IsChecked == true; } }
        /// <summary>
        /// 是否启用多个监视
        /// </summary>
        public bool IsMultiUsed { get { return CK_Multi.IsChecked == true; } }
        /// <summary>
        /// 可用的区域
        /// </summary>
        public IEnumerable<ValueModel.Bases> Bases { get { return AllowedBases; } }
        /// <summary>
        /// 监视的区域
        /// </summary>
        public ValueModel.Bases Base { get { return CB_Base.SelectedItem is ValueModel.Bases ? (ValueModel.Bases)CB_Base.SelectedItem : ValueModel.Bases.INVALID; } }
        /// <summary>
        /// 监视数据的类型
        /// </summary>
        public IEnumerable<ValueModel.Types> Types { get { return ValueModel.GetTypes(Base); } }
        /// <summary>
        /// 监视数据类型
        /// </summary>
        public ValueModel.Types Type { get { return CB_Type.SelectedItem is ValueModel.Types ? (ValueModel.Types)CB_Type.SelectedItem : ValueModel.Types.Invalid; } }
        /// <summary>
        /// 可用的片内地址类型
        /// </summary>
        public IEnumerable<ValueModel.Bases> Intras { get { return AllowedIntras; } }
        /// <summary>
        /// 片内地址的区域
        /// </summary>
        public ValueModel.Bases Intra { get { return IsIntraUsed && CB_Intra.SelectedItem is ValueModel.Bases ? (ValueModel.Bases)CB_Intra.SelectedItem : ValueModel.Bases.INVALID; } }
        /// <summary>
        /// 地址最小偏移量
        /// </summary>
        public int MinOffset { get { return (int)Device.GetRange(Base).Start; } }
        /// <summary>
        /// 地址偏移量
        /// </summary>
        public int Offset { get { return TB_Addr.NowValue; } }
        /// <summary>
        /// 地址偏移量数制
        /// </summary>
        public int OffsetNumberBase { get { return ValueModel.IOBases.Contains(Base) ? 8 : 10; } }
        /// <summary>
        /// 片内偏移量最小值
        /// </summary>
        public int MinIntraOffset { get { return (int)Device.GetRange(Intra).Start; } }
        /// <summary>
        /// 片内偏移量最大值
        /// </summary>
        public int MaxIntraOffset { get { return (int)Device.GetRange(Intra).End - 1; } }
        /// <summary>
        /// 监视的片内地址
        /// </summary>
        public int IntraOffset { get { return TB_Intra.NowValue; } }
        /// <summary>
        /// 监视的最小个数
        /// </summary>
        public int MinMultiNumber { get { return 1; } }
        /// <summary>
        /// 监视的最大个数
        /// </summary>
        public int MaxMultiNumber { get { return Math.Max(1, Math.Min(64, (MaxOffset - Offset) / MultiSpan + 1)); } }
        /// <summary>
        /// 监视的个数
        /// </summary>
        public int MultiNumber { get { return IsMultiUsed ? TB_Multi.NowValue : 1; } }
        /// <summary>
        /// 地址偏移量最大值
        /// </summary>
        public int MaxOffset
        {
            // Highest start offset at which one more element still fits: range End minus
            // MultiSpan, so an End of 8000 with span 2 gives 7998. Like every getter that reads
            // Device, it needs ifparent, MDProj and Device to be set.
            get
            {
                switch (Base)
                {
                    // For X, Y, AI and AO the limit comes from the E-prefixed range rather than
                    // from GetRange(Base).
                    case ValueModel.Bases.X:
                        return (int)Device.EXRange.End - MultiSpan;
                    case ValueModel.Bases.Y:
                        return (int)Device.EYRange.End - MultiSpan;
                    case ValueModel.Bases.AI:
                        return (int)Device.EAIRange.End - MultiSpan;
                    case ValueModel.Bases.AO:
                        return (int)Device.EAORange.End - MultiSpan;
                    default:
                        return (int)Device.GetRange(Base).End - MultiSpan;
                }
            }
        }
        /// <summary>
        /// 监视的跨度
        /// </summary>
        public int MultiSpan
        {
            get
            {
                // Units one element occupies. For a bit area read as a word, it is the bit length
                // in Flag. Float and double-word types take two registers, except CV at offset 200
                // or above, which counts one. Everything else takes one. MaxMultiNumber divides
                // the free room by this and caps the result to 1..64: MaxOffset 98, Offset 90 and
                // span 2 give (98-90)/2+1 = 5.
                if (IsBitWord || IsBitWord32)
                    return Flag;
                else if ((ValueModel.FloatTypes.Contains(Type) || ValueModel.DoubleWordTypes.Contains(Type)) && (Base != ValueModel.Bases.CV || Offset < 200))
                    return 2;
                else
                    return 1;
            }
        }
        /// <summary>
        /// 索引区域是否为位区域
        /// </summary>
        public bool IsBitWord { get { return ValueModel.BitWordBases.Contains(Base) && Type != ValueModel.Types.Bit; } }
        /// <summary>
        /// 索引区域是否位32位位区域
        /// </summary>
        public bool IsBitWord32 { get { return IsBitWord && ValueModel.DoubleWordTypes.Contains(Type); } }
        /// <summary>
        /// 是否为WordBit索引
        /// </summary>
        public bool IsWordBit { get { return ValueModel.WordBitBases.Contains(Base) && Type == ValueModel.Types.Bit; } }
        /// <summary>
        /// 是否使用短标志数据
        /// </summary>
        public bool IsFlagUsed { get { return IsBitWord || IsWordBit; } }
        /// <summary>
        /// 是否可用片内地址
        /// </summary>
        public bool CanUseIntra { get { return !IsFlagUsed; } }
        /// <summary>
        /// 长度或标志位标签
        /// </summary>
        public string FlagLabel { get { return IsBitWord ? Properties.Resources.Length : Properties.Resources.Data_Bit; } }
        /// <summary>
        /// 最小标志
        /// </summary>
        public int MinFlag { get { return IsWordBit ? 0 : 1; } }
        /// <summary>
        /// 最大标志
        /// </summary>
        public int MaxFlag { get { return IsWordBit ? 15 : (IsBitWord32 ? 32 : 16); } }
        /// <summary>
        /// 标志数制
        /// </summary>
        public int FlagNumberBase { get { return IsWordBit ? 16 : 10; } }
        /// <summary>
        /// 短标志数据
        /// </summary>
        public int Flag { get { return TB_Flag.NowValue; } }

        #endregion

        #region Methods

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_ifparent">父交互类型</param>
        public AddMonitorValueDialog(InteractionFacade _ifparent)
        {
            // ifparent is stored before InitializeComponent, so Device is reachable by any getter
            // or handler that runs while the XAML loads.
            this.ifparent = _ifparent;
            InitializeComponent();
            // Binding against the dialog itself lets the XAML read the computed lists and limits
            // below directly.
            DataContext = this;
        }

        /// <summary>
        /// 清除操作
        /// </summary>
        public void Dispose()
        {
            // Repeat calls do nothing once the flag is set.
            if (isdisposed)
                return;
            isdisposed = true;
            // Clearing DataContext detaches bindings from this instance; dropping the event
            // handlers releases subscribers. Getters that dereference Device throw afterwards,
            // because Device becomes null.
            DataContext = null;
            ifparent = null;
            Ensure = null;
            Cancel = null;
        }

        public event RoutedEventHandler Ensure;
        public event RoutedEventHandler Cancel;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one listener is attached.
        /// </summary>
        protected void InvokePropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }

        /// <summary>
        /// Re-announces every derived list and limit, because each depends on Base, Type, Offset or
        /// the Flag state. Base, Type, Offset and the other direct control values are not raised
        /// here.
        /// </summary>
        protected void InvokeAllPropertyChanged()
        {
            InvokePropertyChanged(nameof(Bases));
            InvokePropertyChanged(nameof(Types));
            InvokePropertyChanged(nameof(Intras));
            InvokePropertyChanged(nameof(MinOffset));
            InvokePropertyChanged(nameof(MaxOffset));
            InvokePropertyChanged(nameof(OffsetNumberBase));
            InvokePropertyChanged(nameof(MinIntraOffset));
            InvokePropertyChanged(nameof(MaxIntraOffset));
            InvokePropertyChanged(nameof(MinMultiNumber));
            InvokePropertyChanged(nameof(MaxMultiNumber));
            InvokePropertyChanged(nameof(CanUseIntra));
            InvokePropertyChanged(nameof(IsFlagUsed));
            InvokePropertyChanged(nameof(FlagLabel));
            InvokePropertyChanged(nameof(MinFlag));
            InvokePropertyChanged(nameof(MaxFlag));
            InvokePropertyChanged(nameof(FlagNumberBase));
            // When a flag is in use, intra addressing is turned off and unchecked, so Intra
            // reports INVALID and no intra address reaches the result.
            if (!CanUseIntra)
            {
                CK_Intra.IsChecked = false;
                CK_Intra.IsEnabled = false;
            } else
            {
                CK_Intra.IsEnabled = true;
            }
        }

        private void BT_Ensure_Click(object sender, RoutedEventArgs e)
        {
            // Only X, Y, AI and AO get a second range. For other areas erange keeps its default
            // value and is never checked.
            IntRange range = new IntRange(), erange = new IntRange();
            switch (Base)
            {
                case ValueModel.Bases.X:
                    range = Device.XRange;
                    erange = Device.EXRange;
                    break;
                case ValueModel.Bases.Y:
                    range = Device.YRange;
                    erange = Device.EYRange;
                    break;
                case ValueModel.Bases.AI:
                    range = Device.AIRange;
                    erange = Device.EAIRange;
                    break;
                case ValueModel.Bases.AO:
                    range = Device.AORange;
                    erange = Device.EAORange;
                    break;
                default:
                    range = Device.GetRange(Base);
                    break;
            }
            // Last address the selection touches. BitWord: Offset + count*Flag - 1, e.g. 8 + 2*16
            // - 1 = 39. WordBit: bits are counted as Offset*16 + Flag, then shifted back to a
            // word, e.g. Offset 10, Flag 14, 5 bits gives (160+14+4)>>4 = 11. Otherwise: Offset +
            // count*MultiSpan - 1, e.g. 100 + 3*2 - 1 = 105.
            uint start = (uint)Offset, end = (uint)(IsBitWord ? Offset + MultiNumber * Flag - 1 : (IsWordBit ? ((Offset << 4) + Flag + MultiNumber - 1) >> 4 : (Offset + MultiNumber * MultiSpan - 1)));
            switch (Base)
            {
                case ValueModel.Bases.X:
                case ValueModel.Bases.Y:
                case ValueModel.Bases.AI:
                case ValueModel.Bases.AO:
                    // The span passes if both ends lie within range, or both lie within erange. A
                    // span that starts in one range and ends in the other is rejected.
                    if ((!range.AssertValue(start) || !range.AssertValue(end))
                        && (!erange.AssertValue(start) || !erange.AssertValue(end)))
                    {
                        LocalizedMessageBox.Show(Properties.Resources.Exceed_Adddress, LocalizedMessageIcon.Error, ifparent.WNDMain);
                        return;
                    }
                    break;
                default:
                    if (!range.AssertValue(start) || !range.AssertValue(end))
                    {
                        LocalizedMessageBox.Show(Properties.Resources.Exceed_Adddress, LocalizedMessageIcon.Error, ifparent.WNDMain);
                        return;
                    }
                    break;
            }
            // Ensure is raised only after the address check passes; on failure the dialog stays
            // open after the message.
            Ensure?.Invoke(this, e);
        }

        private void BT_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel is forwarded without any checks.
            Cancel?.Invoke(this, e);
        }

        private void CB_Base_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Notifying first lets anything bound to Types see the list for the new Base before
            // the type is changed below.
            InvokeAllPropertyChanged();
            // Moving from a bit area to a word area selects Word, and the reverse selects Bit.
            // Other moves keep the current type. The casts expect the combo items to be Bases
            // values.
            if (e.RemovedItems != null && e.AddedItems != null && e.RemovedItems.Count > 0 && e.AddedItems.Count > 0)
            {
                ValueModel.Bases r = (ValueModel.Bases)e.RemovedItems[0];
                ValueModel.Bases a = (ValueModel.Bases)e.AddedItems[0];
                bool r_bit = ValueModel.BitBases.Contains(r);
                bool r_word = ValueModel.WordBases.Contains(r);
                bool a_bit = ValueModel.BitBases.Contains(a);
                bool a_word = ValueModel.WordBases.Contains(a);
                if (r_bit && a_word)
                    CB_Type.SelectedItem = ValueModel.Types.Word;
                if (r_word && a_bit)
                    CB_Type.SelectedItem = ValueModel.Types.Bit;
            }
        }

        private void CB_Type_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A type change can alter MultiSpan, the flag rules and the limits, so everything is
            // re-raised.
            InvokeAllPropertyChanged();
        }

        private void TB_Addr_ValueChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // MaxMultiNumber and, for CV, MultiSpan depend on Offset, so the limits are re-raised.
            InvokeAllPropertyChanged();
        }

        #region Properties
        public bool IsDisposed { get { return isdisposed; } }
        #endregion

        #endregion
    }

    /// <summary>
    /// 监视结果保存类
    /// </summary>
    public class AddMonitorValueDialog_Result
    {
        /// <summary>
        /// 监视区域
        /// </summary>
        public ValueModel.Bases Base { get; private set; }
        /// <summary>
        /// 监视元件偏移量
        /// </summary>
        public int Offset { get; private set; }
        /// <summary>
        /// 监视片内地址类型
        /// </summary>
        public ValueModel.Bases Intra { get; private set; }
        /// <summary>
        /// 监视片内地址偏移量
        /// </summary>
        public int IntraOffset { get; private set; }
        /// <summary>
        /// 监视数据类型
        /// </summary>
        public ValueModel.Types Type { get; private set; }
        /// <summary>
        /// 标志/长度
        /// </summary>
        public int Flag { get; private set; }
        /// <summary>
        /// 监视个数
        /// </summary>
        public int MultiNumber { get; private set; }

        /// <summary>
        /// 用AddMonitorValueDialog构造
        /// </summary>
        /// <param name="_dialog">监视值对话框</param>
        public AddMonitorValueDialog_Result(AddMonitorValueDialog _dialog)
        {
            // Copies the dialog's current values, so the result stays valid after the dialog is
            // disposed.
            Base = _dialog.Base;
            Offset = _dialog.Offset;
            Intra = _dialog.Intra;
            IntraOffset = _dialog.IntraOffset;
            Type = _dialog.Type;
            Flag = _dialog.Flag;
            MultiNumber = _dialog.MultiNumber;
        }

        /// <summary>
        /// 用AddMonitorValueDialog_Result构建
        /// </summary>
        /// <param name="_multi">上一个实例</param>
        /// <param name="_spanid">第几个监视对象</param>
        public AddMonitorValueDialog_Result(AddMonitorValueDialog_Result _multi, int _spanid)
        {
            Base = _multi.Base;
            // For WordBit, the offset advances in bits: with Offset 10, Flag 14 and MultiSpan 1,
            // element 3 is (160+14+3)>>4 = 11. Other cases step by whole spans.
            Offset = _multi.IsWordBit ? ((_multi.Offset << 4) + _multi.Flag + _spanid * _multi.MultiSpan) >> 4 : (_multi.Offset + _spanid * _multi.MultiSpan);
            Intra = _multi.Intra;
            IntraOffset = _multi.IntraOffset;
            Type = _multi.Type;
            // Keeps only the low four bits as the bit index inside the new word, e.g. (14+3) &
            // 0x0f = 1.
            Flag = _multi.IsWordBit ? ((_multi.Flag + _spanid * _multi.MultiSpan) & 0x0f) : _multi.Flag;
            // Each split result describes exactly one element.
            MultiNumber = 1;
        }

        /// <summary>
        /// 用AddMonitorValueDialog_Result构建
        /// </summary>
        /// <param name="_base">监视区域</param>
        /// <param name="_offset">监视元件偏移量</param>
        /// <param name="_intra">监视片内地址类型</param>
        /// <param name="_ioffset">监视片内地址偏移量</param>
        /// <param name="_type">监视数据类型</param>
        /// <param name="_flag">标志/长度</param>
        /// <param name="_multinumber">监视个数</param>
        public AddMonitorValueDialog_Result(ValueModel.Bases _base, int _offset, ValueModel.Bases _intra, int _ioffset, ValueModel.Types _type, int _flag, int _multinumber)
        {
            Base = _base;
            Offset = _offset;
            Intra = _intra;
            IntraOffset = _ioffset;
            Type = _type;
            Flag = _flag;
            MultiNumber = _multinumber;
        }

        /// <summary>
        /// 监视区域是否为位区域
        /// </summary>
        public bool IsBitWord { get { return ValueModel.BitWordBases.Contains(Base) && Type != ValueModel.Types.Bit; } }
        /// <summary>
        /// 索引区域是否位32位位区域
        /// </summary>
        public bool IsBitWord32 { get { return IsBitWord && ValueModel.DoubleWordTypes.Contains(Type); } }
        /// <summary>
        /// 是否为WordBit索引
        /// </summary>
        public bool IsWordBit { get { return ValueModel.WordBitBases.Contains(Base) && Type == ValueModel.Types.Bit; } }
        /// <summary>
        /// 监视的跨度
        /// </summary>
        public int MultiSpan
        {
            get
            {
                // Same span rules as the dialog's MultiSpan, so splitting lines up with the span
                // that was validated.
                if (IsBitWord || IsBitWord32)
                    return Flag;
                else if ((ValueModel.FloatTypes.Contains(Type) || ValueModel.DoubleWordTypes.Contains(Type)) && (Base != ValueModel.Bases.CV || Offset < 200))
                    return 2;
                else
                    return 1;
            }
        }

        /// <summary>
        /// 将Multi遍历成单一的实例
        /// </summary>
        /// <returns>单一的实例</returns>
        public IEnumerable<AddMonitorValueDialog_Result> GetMultiResults()
        {
            for (int i = 0; i < MultiNumber; i++)
            {
                // Yields lazily, one result per element; a MultiNumber of zero or less yields
                // nothing.
                yield return new AddMonitorValueDialog_Result(this, i);
            }
        }
    }
}
