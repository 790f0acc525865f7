/*
 * Models one TECAM parameter entry, which is either a D data register or an M status bit. The
 * constructor derives the entry's offset, register kind, edit style, selection captions and
 * default value from its enum value. The value lives in one int that can be read as an integer, as
 * a selection index (Text) or, with its bits reinterpreted, as a float (Float). The setters clamp
 * per-entry ranges before raising PropertyChanged. D50 and D72 take their selection lists from the
 * parent's D48 type and the current project's PLC type, and changing D48 calls the parent's
 * ResetSelections. Address adds the offset to the parent's D or M base address, and CompareTo
 * orders D items before M items, then by offset.
 */
using SolmeLin.Core.Models;
using SolmeLin.Device;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Draverio.DALVATO
{
    /// <summary>
    /// TECAM参数条目
    /// </summary>
    public class DALVATOAttributeParamsItem
        : INotifyPropertyChanged
        , IComparable<DALVATOAttributeParamsItem>
    {
        /// <summary>
        /// Owning container that supplies the base addresses and the D48 type flags; Address and
        /// ResetD50 treat a null parent as base 0 and not Cv.
        /// </summary>
        private DALVATOAttributeParams parent;
        private Enum_DALVATOParamsAttributeItem e;
        private Enum_DALVATOEditStyle editstyle;
        /// <summary>
        /// True when the enum name starts with 'D'; every other item is handled as an M bit in
        /// Address, CompareTo and the STL builder.
        /// </summary>
        private bool isd;
        private int offset;
        private bool isreserved;
        /// <summary>
        /// Number of consecutive registers or bits a reserved range spans, counting both ends; 0
        /// for ordinary items.
        /// </summary>
        private int reservedcount;
        /// <summary>
        /// Raw 32-bit value shared by Data, Float and Text: it holds an integer, a selection index,
        /// or the bit pattern of a float.
        /// </summary>
        private int data;
        /// <summary>
        /// Selection captions indexed by data; this stays empty for non-selection items, so their
        /// Text is empty.
        /// </summary>
        private IList<string> textlist;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_parent">父容器</param>
        /// <param name="_e">条目枚举值</param>
        public DALVATOAttributeParamsItem(
            DALVATOAttributeParams _parent,
            Enum_DALVATOParamsAttributeItem _e)
        {
            // Offset comes from the first digit run of the enum name, and the first letter picks
            // the register kind. For example "D48_XType" gives offset 48 as a D
            // item, and "M13_M31_Reserved" gives offset 13 as an M item. Later digit runs are
            // ignored.
            string name = _e.ToString();
            // sI stops at the first digit and fI one past the end of that digit run, so the
            // substring between them is the offset.
            int sI = 0, fI = 0;
            while (sI < name.Length && !char.IsDigit(name[sI])) ++sI;
            fI = sI;
            while (fI < name.Length && char.IsDigit(name[fI])) ++fI;
            parent = _parent;
            e = _e;
            editstyle = Enum_DALVATOEditStyle.ReadOnly;
            isd = name[0] == 'D';
            data = 0;
            textlist = new string[0];
            isreserved = false;
            reservedcount = 0;
            // If parsing fails, TryParse leaves offset at 0.
            int.TryParse(name.Substring(sI, fI - sI), out offset);
            // Defaults are ReadOnly with data 0, and each block below overrides them for one entry
            // only, so an entry not named stays read-only.
            if (e == Enum_DALVATOParamsAttributeItem.D48_XType)
            {
                editstyle = Enum_DALVATOEditStyle.Selection;
                textlist = new string[] { "无效", "Y", "Cv", "Vy", };
                // The default index 3 selects "Vy" in the list just above.
                data = 3;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D50_XPosIndex)
            {
                // D50 and D72 use the same routines that can be called again later, so the initial
                // and refreshed selection lists come from one place.
                ResetD50();
            }
            if (e == Enum_DALVATOParamsAttributeItem.D72_FixSignal)
            {
                ResetD72();
            }
            if (e == Enum_DALVATOParamsAttributeItem.D74_CAMStartSignal)
            {
                editstyle = Enum_DALVATOEditStyle.Selection;
                textlist = new string[]
                {
                    "无", "M", "X",
                };
            }
            if (e == Enum_DALVATOParamsAttributeItem.D76_CAMStartSignalAddress)
            {
                editstyle = Enum_DALVATOEditStyle.Int;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D78_FixSignalInvokeNumber)
            {
                editstyle = Enum_DALVATOEditStyle.Int;
                data = 1;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D98_CAMExecutedPeriodNumber)
            {
                editstyle = Enum_DALVATOEditStyle.Int;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D100_CAMFlyCarLimit)
            {
                editstyle = Enum_DALVATOEditStyle.Int;
                data = 1950;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D102_XAdjustPhasePosition)
            {
                editstyle = Enum_DALVATOEditStyle.Int;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D104_XAdjustPhaseVelocity)
            {
                editstyle = Enum_DALVATOEditStyle.Int;
                data = 10;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D106_ZeroSignalFix)
            {
                editstyle = Enum_DALVATOEditStyle.Float;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D108_SampleScaleFactor)
            {
                editstyle = Enum_DALVATOEditStyle.Float;
            }
            if (e == Enum_DALVATOParamsAttributeItem.M4_PhaseAdjust)
            {
                // NotInitialize items, like ReadOnly ones, are skipped when the initialization STL
                // is generated.
                editstyle = Enum_DALVATOEditStyle.NotInitialize;
            }
            if (e == Enum_DALVATOParamsAttributeItem.M5_StopMode)
            {
                editstyle = Enum_DALVATOEditStyle.Selection;
                textlist = new string[]
                {
                    "立即停止", "周期结束停止",
                };
            }
            if (e == Enum_DALVATOParamsAttributeItem.M6_DataHolding)
            {
                editstyle = Enum_DALVATOEditStyle.Selection;
                textlist = new string[]
                {
                    "不保持", "保持",
                };
            }
            if (e == Enum_DALVATOParamsAttributeItem.M7_NextPeriod)
            {
                editstyle = Enum_DALVATOEditStyle.NotInitialize;
            }
            if (e == Enum_DALVATOParamsAttributeItem.M8_CorrectInitSignal)
            {
                editstyle = Enum_DALVATOEditStyle.NotInitialize;
            }
            if (e == Enum_DALVATOParamsAttributeItem.M9_ClearError)
            {
                editstyle = Enum_DALVATOEditStyle.NotInitialize;
            }
            if (e == Enum_DALVATOParamsAttributeItem.M12_SearchListXAxisLocated)
            {
                editstyle = Enum_DALVATOEditStyle.NotInitialize;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D110_VelocityFixFactor)
            {
                editstyle = Enum_DALVATOEditStyle.Float;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D30_VelocityFixVolume)
            {
                editstyle = Enum_DALVATOEditStyle.ReadOnly;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D80_SearchXInput)
            {
                editstyle = Enum_DALVATOEditStyle.NotInitialize;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D82_SearchYOutput)
            {
                editstyle = Enum_DALVATOEditStyle.ReadOnly;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D84_RectifySignalLoc)
            {
                editstyle = Enum_DALVATOEditStyle.NotInitialize;
            }
            if (e == Enum_DALVATOParamsAttributeItem.M11_ProhibitReverse)
            {
                editstyle = Enum_DALVATOEditStyle.Selection;
                textlist = new string[]
                {
                    "不禁止", "禁止",
                };
            }
            // Reserved spans count both endpoints. D32..D46 is 46 − 32 + 1 = 15 = 0xF registers,
            // and with a data base of 100 Address prints D132~D146.
            if (e == Enum_DALVATOParamsAttributeItem.D32_D46_Reserved)
            {
                isreserved = true;
                reservedcount = 0xF;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D52_D70_Reserved)
            {
                isreserved = true;
                reservedcount = 0x13;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D86_D96_Reserved)
            {
                isreserved = true;
                reservedcount = 0xB;
            }
            if (e == Enum_DALVATOParamsAttributeItem.D112_D126_Reserved)
            {
                isreserved = true;
                reservedcount = 0xF;
            }
            // M13..M31 is 31 − 13 + 1 = 19 = 0x13 bits.
            if (e == Enum_DALVATOParamsAttributeItem.M13_M31_Reserved)
            {
                isreserved = true;
                reservedcount = 0x13;
            }
        }

        /// <summary>
        /// 重新初始化D50条目
        /// </summary>
        public void ResetD50()
        {
            // Calling this on any item other than D50 does nothing.
            if (e != Enum_DALVATOParamsAttributeItem.D50_XPosIndex) return;
            // A null parent counts as not Cv, so the entry becomes a plain integer.
            if (parent?.IsD48_Cv ?? false)
            {
                // These three PLC types get the 21 counters CV235..CV255.
                if ((LadExSubCreators.Project?.Device?.Type?.Type == EnumPLCType.S7_224XP_CN)
                    || (LadExSubCreators.Project?.Device?.Type?.Type == EnumPLCType.S7_226_CN)
                    || (LadExSubCreators.Project?.Device?.Type?.Type == EnumPLCType.S7_226M_CN))
                {
                    editstyle = Enum_DALVATOEditStyle.Selection;
                    textlist = new string[]
                    {
                        "CV235", "CV236", "CV237", "CV238", "CV239", "CV240", "CV241", "CV242",
                        "CV243", "CV244", "CV245", "CV246", "CV247", "CV248", "CV249",
                        "CV250", "CV251", "CV252", "CV253", "CV254", "CV255",
                    };
                }
                else
                {
                    // S7_224XP offers only the 12 counters CV235..CV246.
                    if (LadExSubCreators.Project?.Device?.Type?.Type == EnumPLCType.S7_224XP)
                    {
                        editstyle = Enum_DALVATOEditStyle.Selection;
                        textlist = new string[]
                        {
                            "CV235", "CV236", "CV237", "CV238", "CV239", "CV240", "CV241", "CV242",
                            "CV243", "CV244", "CV245", "CV246",
                        };
                    }
                    else
                    {
                        // Any other PLC type, and the case with no project or device, gets the
                        // full 21-counter list.
                        editstyle = Enum_DALVATOEditStyle.Selection;
                        textlist = new string[]
                        {
                            "CV235", "CV236", "CV237", "CV238", "CV239", "CV240", "CV241", "CV242",
                            "CV243", "CV244", "CV245", "CV246", "CV247", "CV248", "CV249",
                            "CV250", "CV251", "CV252", "CV253", "CV254", "CV255",
                        };
                    }
                }
            }
            else
            {
                // For the Y, Vy and invalid types the value is a plain integer, and textlist is
                // left as it was. _SetData clamps the value for Y and Vy.
                editstyle = Enum_DALVATOEditStyle.Int;
            }
            // Both properties are announced so that a bound view can switch its editor template
            // and list.
            IvProp("EditStyle");
            IvProp("TextList");
        }

        /// <summary>
        /// 重新初始化D72条目
        /// </summary>
        public void ResetD72()
        {
            // Calling this on any item other than D72 does nothing.
            if (e != Enum_DALVATOParamsAttributeItem.D72_FixSignal) return;
            editstyle = Enum_DALVATOEditStyle.Selection;
            textlist = new string[] { "0", "X6", "X0", "X1" };
            // S7_224XP replaces the four default choices with eleven. Data is not clamped to the
            // list, so an index past the end makes Text empty.
            if (LadExSubCreators.Project?.Device?.Type?.Type == EnumPLCType.S7_224XP)
            {
                textlist = new string[] { "0", "X20", "X21", "X25", "X26和X30", "X27和X31", "X32", "X33", "X34", "X35", "X36" };
            }
            IvProp("EditStyle");
            IvProp("TextList");
        }

        /// <summary>
        /// 逐参数项比较值大小
        /// </summary>
        /// <param name="other">要比较的参数项</param>
        /// <returns>strcmp结果</returns>
        public int CompareTo(DALVATOAttributeParamsItem other)
        {
            // Null sorts first. D items sort before M items, then by offset, e.g. D32 < D48 < M4.
            if (other == null) return 1;
            if (isd && !other.IsD) return -1;
            else if (!isd && other.IsD) return 1;
            return offset.CompareTo(other.Offset);
        }

        /// <summary>
        /// 名称
        /// </summary>
        public override string ToString()
        {
            // All reserved ranges share one caption. Other items look up a resource string keyed
            // by the exact enum member name, so renaming a member needs a matching resource key.
            if (isreserved) return Properties.Resources.Reserved;
            return Properties.Resources.ResourceManager.GetString(e.ToString());
        }

        /// <summary>
        /// 父容器指针
        /// </summary>
        public DALVATOAttributeParams Parent { get { return parent; } }

        /// <summary>
        /// 条目枚举值
        /// </summary>
        public Enum_DALVATOParamsAttributeItem E { get { return e; } }

        /// <summary>
        /// 编辑方式
        /// </summary>
        public Enum_DALVATOEditStyle EditStyle { get { return editstyle; } }

        /// <summary>
        /// 是否为D条目
        /// </summary>
        public bool IsD { get { return isd; } }

        /// <summary>
        /// 偏移量
        /// </summary>
        public int Offset { get { return offset; } }

        /// <summary>
        /// 是否为保留参数
        /// </summary>
        public bool IsReserved { get { return isreserved; } }

        /// <summary>
        /// 保留参数个数
        /// </summary>
        public int ReservedCount { get { return reservedcount; } }

        /// <summary>
        /// 参数名称
        /// </summary>
        public string Name { get { return ToString(); } }

        /// <summary>
        /// 参数地址
        /// </summary>
        public string Address
        {
            get
            {
                // D items add the parent's DataParamsAddr and M items add StatusBitAddr. For
                // example, with DataParamsAddr 100, D48_XType gives "D148", and with StatusBitAddr
                // 0, M13_M31_Reserved gives "M13~M31".
                if (isd && isreserved)
                {
                    return String.Format("D{0}~D{1}", (parent?.DataParamsAddr ?? 0) + offset, (parent?.DataParamsAddr ?? 0) + offset + reservedcount - 1);
                }
                else if (isreserved)
                {
                    return String.Format("M{0}~M{1}", (parent?.StatusBitAddr ?? 0) + offset, (parent?.StatusBitAddr ?? 0) + offset + reservedcount - 1);
                }
                else if (isd)
                {
                    return String.Format("D{0}", (parent?.DataParamsAddr ?? 0) + offset);
                }
                return String.Format("M{0}", (parent?.StatusBitAddr ?? 0) + offset);
            }
        }

        /// <summary>
        /// 参数描述
        /// </summary>
        public string Description { get { return String.Empty; } }

        /// <summary>
        /// 参数数据
        /// </summary>
        public int Data
        {
            get { return data; }
            set { _SetData(value); }
        }

        /// <summary>
        /// 参数数据(float类型浮点数)
        /// </summary>
        public unsafe float Float
        {
            // Reinterprets the same four bytes as data as an IEEE-754 float. For example, data
            // 1065353216 (0x3F800000) reads as 1.0f.
            get { unsafe { fixed (int* ptr = &data) return *(float*)ptr; } }
            set { _SetFloat(value); }
        }

        /// <summary>
        /// 选择串
        /// </summary>
        public IList<string> TextList { get { return textlist; } }

        /// <summary>
        /// 字符串数据
        /// </summary>
        public string Text
        {
            get
            {
                // Data is used as an index into TextList, and any out-of-range value returns an
                // empty string.
                if (data < 0 || data >= TextList.Count) return String.Empty;
                return TextList[data];
            }
        }

        #region 逻辑
        /// <summary>
        /// 克隆副本
        /// </summary>
        /// <param name="_parent">父容器</param>
        /// <returns>克隆副本</returns>
        public DALVATOAttributeParamsItem Clone(DALVATOAttributeParams _parent)
        {
            // The new item first gets the constructor's edit style and list, computed against the
            // new parent. Load then copies only the stored value over them.
            DALVATOAttributeParamsItem iter = new DALVATOAttributeParamsItem(_parent, e);
            iter.Load(this);
            return iter;
        }

        /// <summary>
        /// 载入副本数据
        /// </summary>
        /// <param name="that">副本</param>
        public void Load(DALVATOAttributeParamsItem that)
        {
            // Copies the raw field with no clamping and no change notification.
            data = that.data;
        }

        /// <summary>
        /// Int设置器
        /// </summary>
        /// <param name="value">int值</param>
        protected void _SetData(int value)
        {
            if (e == Enum_DALVATOParamsAttributeItem.D50_XPosIndex)
            {
                // For D50 the allowed range depends on the parent's D48 type, which this reads
                // without a null check on parent.
                if (parent.IsD48_Y)
                {
                    // A null project takes the else branch, so the range is 0..9 both there and on
                    // S7_224XP; every other PLC type allows 0..3.
                    if (LadExSubCreators.Project != null
                        && LadExSubCreators.Project?.Device?.Type?.Type != EnumPLCType.S7_224XP)
                    {
                        value = Math.Max(value, 0);
                        value = Math.Min(value, 3);
                    }
                    else
                    {
                        value = Math.Max(value, 0);
                        value = Math.Min(value, 9);
                    }
                }
                // Vy allows 0..8000. Cv and invalid types are not clamped here.
                if (parent.IsD48_Vy)
                {
                    value = Math.Max(value, 0);
                    value = Math.Min(value, 8000);
                }
            }
            if (e == Enum_DALVATOParamsAttributeItem.D78_FixSignalInvokeNumber)
            {
                // Values below 1 are raised to 1, and there is no upper bound.
                value = Math.Max(value, 1);
            }
            if (e == Enum_DALVATOParamsAttributeItem.D100_CAMFlyCarLimit)
            {
                value = Math.Max(value, 0);
                value = Math.Min(value, 1950);
            }
            // The value is stored after clamping. All three readings are announced because they
            // share this int.
            data = value;
            IvProp("Data");
            IvProp("Float");
            IvProp("Text");
            // This runs after the new type is stored, so the parent reads the updated D48 value
            // during ResetSelections.
            if (e == Enum_DALVATOParamsAttributeItem.D48_XType)
            {
                parent.ResetSelections();
            }
        }

        /// <summary>
        /// float设置器
        /// </summary>
        /// <param name="value">float值</param>
        protected unsafe void _SetFloat(float value)
        {
            // Only D108 is clamped, to zero or above; other float items accept any value.
            if (e == Enum_DALVATOParamsAttributeItem.D108_SampleScaleFactor)
            {
                value = Math.Max(value, 0f);
            }
            unsafe
            {
                // Writes the float's bits into data, so Data afterwards shows the raw bit pattern;
                // for example, 1.0f becomes 1065353216.
                fixed (int* ptr = &data)
                    *(float*)ptr = value;
            }
            IvProp("Data");
            IvProp("Float");
            IvProp("Text");
        }
        #endregion

        #region 属性更改通知
        /// <summary>
        /// 属性更改通知事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性更改调用方法
        /// </summary>
        /// <param name="name">属性名</param>
        internal void IvProp(string name)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        #endregion
    }
}
