/*
 * Holds the settings of one expansion-unit slot in an expansion-module group. These are whether
 * the slot is in use, which module format it carries, eight analog-input and two analog-output
 * channel objects, and a filter-time index. A static table maps each module-type value to its
 * format, and the current format decides which AI channels can be selected and which flags the UI
 * reads. The selected AI and AO channel is exposed through AI_* and AO_* pass-through properties,
 * and channel and parent-device changes are re-raised as this object's PropertyChanged
 * notifications. The same state is read and written as XML elements, a length-prefixed binary
 * block or file headers, and two slots can be compared field by field.
 */
namespace SolmeLin.Core.Models
{
    using SolmeLin.Core.Files;
    using SolmeLin.Properties;
    using SolmeLin.Utility;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public class ExpansionUnitModuleParams : IParams, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        #region Static Data

        /// <summary>
        /// 滤波时间
        /// </summary>
        private static readonly string[] FilterTimeNames = new string[]
        {
            "0.00", "0.20", "0.40", "0.80", "1.60", "3.20", "6.40", "12.80", "25.60", "51.20"
        };

        #region Formats

        /// <summary>
        /// 所有格式信息
        /// </summary>
        public static readonly ExpansionUnitModuleFormat[] Formats = new ExpansionUnitModuleFormat[0x100];
        /// <summary>
        /// Formats entries in ascending ExpansionModuleType value order, as Enum.GetValues returns
        /// them. It is filled at the end of the static constructor, and enum values whose table
        /// slot is empty are left out.
        /// </summary>
        public static readonly List<ExpansionUnitModuleFormat> FormatList = new List<ExpansionUnitModuleFormat>();

        /// <summary>
        /// Places each format at the slot equal to its own module-type value, the third constructor
        /// argument. This lets Formats[(int)format.Type] find a format again and lets a saved type
        /// number serve directly as the index. Slots not assigned here stay null. The trailing
        /// UsedRegisterInfo arguments give one or two register ranges per format, which
        /// UsedRegistersMessage1 and UsedRegistersMessage2 turn into text.
        /// </summary>
        static ExpansionUnitModuleParams()
        {
            //温度模块（E3AR08T）
            Formats[0x00] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x00, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x00, true, false, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AI, 90, 93, 10));
            // The three booleans after the type value are passed on to the format; IsInputUsed,
            // IsOutputUsed and IsFilterUsed below read the format's flags of those names.
            Formats[0x01] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x01, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x01, false, false, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 900, 907, 100));
            Formats[0x02] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x02, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x02, false, false, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 900, 907, 100));
            Formats[0x03] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x03, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x03, false, false, true,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.X, 900, 907, 100));
            Formats[0x04] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x04, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x04, false, false, true,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.X, 900, 907, 100),
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 900, 907, 100));
            Formats[0x05] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x05, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x05, false, false, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 900, 917, 100));
            Formats[0x06] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x06, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x06, false, false, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 900, 917, 100));

            // 温度模块(E3AR02T)
            Formats[0x07] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x07, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x07, false, true, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AO, 90,  91, 10));

            // 温度模块(AT08X16-AD8X16)
            Formats[0x08] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x08, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x08, true, true, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AI, 90, 93, 10),
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AO, 90, 91, 10));

            // 脉宽调制模块
            Formats[0x0e] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x0f, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x0e, true, false, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AI, 90, 97, 10));

            // 称重模块
            Formats[0x09] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x09, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x09, true, false, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AI, 90, 93, 10));

            // 单通道热电阻温度模块 RTD
            Formats[0x0A] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x0A, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x0A, false, false, true, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.X, 900, 907, 100),
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 900, 907, 100));
            // 双通道热电阻温度模块 RTD
            Formats[0x0B] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x0B, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x0B, false, false, true,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.X, 900, 917, 100));
            // 双通道热电偶温度模块 TC
            Formats[0x0C] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x0C, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x0C, false, false, true,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.X, 900, 917, 100),
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 900, 917, 100));
            // 单通道热电偶温度模块 TC
            Formats[0x0d] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x0D, (ExpansionModuleDeviceType)0x00, (ExpansionModuleType)0x0D, false, false, true,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.X, 900, 917, 100),
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 900, 917, 100));

            #region 拓展

            // 拓展模块
            Formats[0x14] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)10, (ExpansionModuleDeviceType)1, (ExpansionModuleType)20, false, false, true, new ExpansionUnitModuleFormat.UsedRegisterInfo( ValueModel.Bases.X, 900, 907, 100), new ExpansionUnitModuleFormat.UsedRegisterInfo( ValueModel.Bases.Y, 900, 907, 100));
            // These slots use decimal type values, and each one equals its hexadecimal slot number
            // (0x15 is 21), so the slot-equals-type rule holds.
            Formats[0x15] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)4, (ExpansionModuleDeviceType)1, (ExpansionModuleType)21, false, false, true, new ExpansionUnitModuleFormat.UsedRegisterInfo( ValueModel.Bases.X, 900, 907, 100), new ExpansionUnitModuleFormat.UsedRegisterInfo( ValueModel.Bases.Y, 900, 907, 100));
            Formats[0x16] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)11, (ExpansionModuleDeviceType)1, (ExpansionModuleType)22, false, false, true, new ExpansionUnitModuleFormat.UsedRegisterInfo( ValueModel.Bases.X, 900, 917, 100));
            Formats[0x17] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)6, (ExpansionModuleDeviceType)1, (ExpansionModuleType)23, false, false, false, new ExpansionUnitModuleFormat.UsedRegisterInfo( ValueModel.Bases.Y, 900, 917, 100));
            // This format lists two Y ranges, so UsedRegistersMessage1 and UsedRegistersMessage2
            // both describe a Y range.
            Formats[0x18] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)14, (ExpansionModuleDeviceType)1, (ExpansionModuleType)24, false, false, false, new ExpansionUnitModuleFormat.UsedRegisterInfo( ValueModel.Bases.Y, 900,  905, 100), new ExpansionUnitModuleFormat.UsedRegisterInfo( ValueModel.Bases.Y, 910, 915, 100));

            #endregion

            #region 扩展

            // 扩展模块
            Formats[0x25] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x00, (ExpansionModuleDeviceType)0x01, (ExpansionModuleType)0x25, true, false, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AI, 90, 93, 10));
            Formats[0x26] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x07, (ExpansionModuleDeviceType)0x01, (ExpansionModuleType)0x26, false, true, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AO, 90, 91, 10));
            Formats[0x24] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x08, (ExpansionModuleDeviceType)0x01, (ExpansionModuleType)0x24, true, true, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AI, 90, 93, 10),
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AO, 90, 91, 10));
            Formats[0x27] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x09, (ExpansionModuleDeviceType)0x01, (ExpansionModuleType)0x27, true, false, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AI, 90, 93, 10));

            Formats[0x29] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x10, (ExpansionModuleDeviceType)0x01, (ExpansionModuleType)0x29, true, false, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AI, 90, 91, 10));
            Formats[0x1B] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x03, (ExpansionModuleDeviceType)0x01, (ExpansionModuleType)0x1B, false, false, true,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.X, 900, 907, 100));
            Formats[0x19] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x01, (ExpansionModuleDeviceType)0x01, (ExpansionModuleType)0x19, false, false, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 900, 907, 100));
            Formats[0x1A] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x02, (ExpansionModuleDeviceType)0x01, (ExpansionModuleType)0x1A, false, false, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 900, 907, 100));
            Formats[0x28] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x0f, (ExpansionModuleDeviceType)0x01, (ExpansionModuleType)0x28, true, false, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.AI, 90, 97, 10));

            #endregion

            #region 扩展链接

            // 扩展链接模块
            Formats[0x3C] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x0A, (ExpansionModuleDeviceType)0x02, (ExpansionModuleType)0x3C, false, false, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.X, 10, 17, 0),
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 10, 17, 0));
            Formats[0x3D] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x04, (ExpansionModuleDeviceType)0x02, (ExpansionModuleType)0x3D, false, false, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.X, 10, 17, 0),
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 10, 17, 0));
            Formats[0x3E] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x0B, (ExpansionModuleDeviceType)0x02, (ExpansionModuleType)0x3E, false, false, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.X, 10, 27, 0));
            Formats[0x3F] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x06, (ExpansionModuleDeviceType)0x02, (ExpansionModuleType)0x3F, false, false, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 10, 27, 0));
            Formats[0x40] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x0E, (ExpansionModuleDeviceType)0x02, (ExpansionModuleType)0x40, false, false, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 10, 23, 0));
            Formats[0x43] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x03, (ExpansionModuleDeviceType)0x02, (ExpansionModuleType)0x43, false, false, false, 
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.X, 10, 17, 0));
            Formats[0x41] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x01, (ExpansionModuleDeviceType)0x02, (ExpansionModuleType)0x41, false, false, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 10, 17, 0));
            Formats[0x42] = new ExpansionUnitModuleFormat((ExpansionModuleBaseType)0x02, (ExpansionModuleDeviceType)0x02, (ExpansionModuleType)0x42, false, false, false,
                new ExpansionUnitModuleFormat.UsedRegisterInfo(ValueModel.Bases.Y, 10, 17, 0));

            #endregion

            // Every value of the enum is used as an index into the 0x100-slot table, so each value
            // must lie in 0 to 255 or this loop throws while the type is first initialised.
            foreach (ExpansionModuleType type in Enum.GetValues(typeof(ExpansionModuleType)))
            {
                var fmt = Formats[(int)type];
                // Enum values that have no table entry are skipped, so FormatList holds only
                // defined formats.
                if (fmt != null)
                {
                    FormatList.Add(fmt);
                }
            }
        }

        #endregion

        #endregion

        #region Members

        // parent - 所属于的模块组
        private ExpansionModuleParams parent;

        // id - 模块编号
        private int id;
        // isenabled - 是否使用
        private bool isenabled;
        // barcode - 条形码
        private char[] barcode;
        // version - 版本号
        private Utility.Version version;

        #region 模块类型
        // moduletype - 模块类型
        private ExpansionUnitModuleFormat moduletype;
        // 是否在修改扩展模块类型
        private bool moduletype_changed;
        #endregion

        #region AI OP
        // paraAIs - 模拟量输入参数（长度为字段Inputs_Channel_Count的值）
        private ExpansionUnitAIParams[] paraAIs;
        // 是否在修改AI参数序号
        private bool aiindex_changing;
        // aiindex - 模拟量输入参数序号
        private int aiindex;

        // paraAOs - 模拟量输出参数
        private ExpansionUnitAOParams[] paraAOs;
        // 是否在修改AO参数序号
        private bool aoindex_changing;
        // aoindex - 模拟量输出参数序号
        private int aoindex;
        #endregion

        // 滤波时间序号
        private int filtertimeindex;

        #endregion

        #region Constructors

        /// <summary>
        /// The new slot starts disabled, with the format in slot 0, no barcode and a default
        /// version. It builds eight AI and two AO channel objects, each given this module as its
        /// owner. The device-change subscription is made only when both the group and the group's
        /// own parent exist. Clone passes a null group, so clones do not follow a device.
        /// </summary>
        public ExpansionUnitModuleParams(ExpansionModuleParams _parent, int _id)
        {
            // parent - 所属于的模块组
            // id - 模块编号
            this.parent = _parent;
            // The id is stored without notification; the event's no-op default handler exists
            // already, but nothing outside has subscribed yet.
            this.id = _id;
            this.isenabled = false;

            #region 模块类型
            // 模块类型
            this.moduletype = Formats[0];
            this.barcode = null;
            this.version = new Utility.Version();

            #endregion

            #region AI对象
            // paraAIs - 模拟量输入参数
            this.paraAIs = new ExpansionUnitAIParams[]
            {
                new ExpansionUnitAIParams( this, ExpansionModuleAIType.AI1),
                new ExpansionUnitAIParams( this, ExpansionModuleAIType.AI2),
                new ExpansionUnitAIParams( this, ExpansionModuleAIType.AI3),
                new ExpansionUnitAIParams( this, ExpansionModuleAIType.AI4),
                new ExpansionUnitAIParams( this, ExpansionModuleAIType.AI5),
                new ExpansionUnitAIParams( this, ExpansionModuleAIType.AI6),
                new ExpansionUnitAIParams( this, ExpansionModuleAIType.AI7),
                new ExpansionUnitAIParams( this, ExpansionModuleAIType.AI8),
            };
            #endregion

            #region AO对象
            // paraAOs - 模拟量输出参数
            this.paraAOs = new ExpansionUnitAOParams[]
            {
                new ExpansionUnitAOParams( this, ExpansionModuleAOType.AO1),
                new ExpansionUnitAOParams( this, ExpansionModuleAOType.AO2),
            };
            #endregion

            // A module without a group (a clone) has no device to follow. Dispose removes this
            // subscription.
            if (this.Parent?.Parent != null)
                this.Parent.Parent.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnParentPropertyChanged);
            // The channel subscriptions re-raise a channel's changes as AI_* or AO_* names. This
            // happens only while that channel is the selected one (see OnAIParamsPropertyChanged).
            foreach (var ai in this.paraAIs)
            {
                ai.PropertyChanged += OnAIParamsPropertyChanged;
            }
            foreach (var ao in this.paraAOs)
            {
                ao.PropertyChanged += OnAOParamsPropertyChanged;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Undoes the constructor's subscriptions and then drops the parent and barcode references.
        /// PropertyChanged is replaced by a do-nothing handler. This removes every outside
        /// subscriber at once, and the direct this.PropertyChanged(...) calls in the setters still
        /// find a non-null delegate afterwards.
        /// </summary>
        public void Dispose()
        {
            // The device reached here is whatever Parent.Parent is now, so the removal matches the
            // constructor's subscription only while the group still has the same parent.
            if (this.Parent?.Parent != null)
                this.Parent.Parent.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnParentPropertyChanged);
            foreach (var ai in this.paraAIs)
            {
                ai.PropertyChanged -= OnAIParamsPropertyChanged;
            }
            foreach (var ao in this.paraAOs)
            {
                ao.PropertyChanged -= OnAOParamsPropertyChanged;
            }
            this.parent = null;
            this.barcode = null;
            // After this point, setters still run, but their notifications reach nobody.
            this.PropertyChanged = new System.ComponentModel.PropertyChangedEventHandler((a, b) => { });
        }

        #region Properties

        /// <summary>
        /// 获取所属组实例
        /// </summary>
        public ExpansionModuleParams Parent
        {
            get { return this.parent; }
        }

        /// <summary>
        /// 获取或设置扩展模块ID
        /// </summary>
        public int ID
        {
            // ShowName is built from the id, so it is re-raised together with ID.
            get { return this.id; }
            set
            {
                this.id = value;
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ID"));
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ShowName"));
            }
        }

        /// <summary>
        /// 获取或设置是否使用
        /// </summary>
        public bool IsEnabled
        {
            get { return this.isenabled; }
            set
            {
                // ShowName shows the format name only while enabled, so both names are raised.
                this.isenabled = value;
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsEnabled"));
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ShowName"));
            }
        }

        /// <summary>
        /// The array reference is stored as given, without a copy, so later edits to the caller's
        /// array show through this property.
        /// </summary>
        public char[] BarCode
        {
            get { return this.barcode; }
            set
            {
                this.barcode = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("BarCode"));
            }
        }
        /// <summary>
        /// Version is copied by reference by Load(IParams). Only "Version" is raised, because no
        /// other property here reads it.
        /// </summary>
        public Utility.Version Version
        {
            get { return this.version; }
            set
            {
                this.version = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Version"));
            }
        }

        /// <summary>
        /// 获取扩展模块名
        /// </summary>
        public string ShowName
        {
            // When the group has a mini IO unit, id 1 is shown as "IO <type>" and the later ids
            // are shifted down by one. For example, id 3 shows "#2 <type>"; without a mini IO unit
            // it shows "#3 <type>". A disabled slot shows the Not_Enabled text instead of the
            // type.
            get
            {
                if (this.parent.HasMiniIO)
                {
                    if (this.id == 1)
                        return string.Format("IO {0}", this.isenabled ? this.ModuleType.ToString() : Resources.Not_Enabled);
                    return string.Format("#{0} {1}", this.ID - 1, this.isenabled ? this.ModuleType.ToString() : Resources.Not_Enabled);
                }
                return string.Format("#{0} {1}", this.ID, this.isenabled ? this.ModuleType.ToString() : Resources.Not_Enabled);
            }
        }

        #region ModuleType
        /// <summary>
        /// 获取所有可用模块类型
        /// </summary>
        public IEnumerable<ExpansionUnitModuleFormat> AllowdModuleTypes
        {
            // Lazily yields table entries in slot order, skipping empty slots. On a mini device it
            // yields MINI formats, plus EXT_MINI formats only for the slot with ID 1. On any other
            // device, or when the group or device is missing, it yields only EXPANSION formats.
            get
            {
                for (int i = 0; i < Formats.Length; i++)
                {
                    var f = Formats[i];
                    if (f == null)
                    {
                        continue;
                    }
                    if (this.parent?.Parent?.NewDevice?.IsMini == true)
                    {
                        if (f.DeviceType == ExpansionModuleDeviceType.MINI)
                        {
                            yield return f;
                        }
                        else if (f.DeviceType == ExpansionModuleDeviceType.EXT_MINI && ID == 1)
                        {
                            yield return f;
                        }
                    }
                    else if (f.DeviceType == ExpansionModuleDeviceType.EXPANSION)
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置扩展模块当前类型
        /// </summary>
        public ExpansionUnitModuleFormat ModuleType
        {
            get { return this.moduletype; }
            // A null value only disables the slot and keeps the old format. Otherwise the three
            // locks are taken before the format changes, so that listeners writing back into the
            // AI_* or AO_* setters during the notifications are ignored. After unlocking, the
            // indexes are re-clamped and the channel option indexes are made to fit the new
            // format's lists.
            set
            {
                if (value == null)
                {
                    this.IsEnabled = false;
                    return;
                }
                // moduletype_changed stays set until ModuleType_Unlock, so a ModuleType write made
                // by a listener of the "ModuleType" notification is dropped.
                if (this.moduletype_changed == true)
                {
                    return;
                }
                this.ModuleType_Lock();
                this.AI_Lock();
                this.AO_Lock();

                this.moduletype = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ModuleType"));

                // The unlock order matters. Each unlock raises its group of names and then clears
                // its own flag. The AI and AO flags are cleared before the self-assignments below,
                // which would otherwise return early.
                this.ModuleType_Unlock();
                this.AI_Unlock();
                this.AO_Unlock();
                // Assigning each index to itself re-runs the clamping in its setter against the
                // new format's channel list. For example, an AI index of 5 becomes 1 when the new
                // format is HC1_16AT_FCM, which offers two AI types.
                this.AI_Index = this.AI_Index;
                this.AO_Index = this.AO_Index;
                // Runs after the format change so that each channel's option lists are read for
                // the new format.
                this.MaintainIndexs();
            }
        }

        /// <summary>
        /// 模块类型正在更改时加锁
        /// </summary>
        private void ModuleType_Lock()
        {
            // Only ModuleType's setter checks this flag; it does not block the AI_* or AO_*
            // setters, which have their own locks.
            this.moduletype_changed = true;
        }

        /// <summary>
        /// 模块类型更改完成后解锁
        /// </summary>
        private void ModuleType_Unlock()
        {
            // The flag is cleared before the notifications. Every name raised here is derived from
            // the current format, so views re-read them once the new format is in place.
            this.moduletype_changed = false;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ShowName"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsTC"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsInputUsed"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsInputDigitRangeUsed"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsInputSampleUsed"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsModeIndexRegisterCanUsed"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsOutputUsed"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsFilterUsed"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("CanUnactived"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Name_NumberOfSample"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("UsedRegistersMessage1"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("UsedRegistersMessage2"));
        }

        /// <summary>
        /// 是否是温度模块
        /// </summary>
        public bool IsTC
        {
            get
            {
                // True for formats whose base type is either of the two TC base types; a null
                // format gives false.
                return this.moduletype?.BaseType == ExpansionModuleBaseType.TC0_16 || this.moduletype?.BaseType == ExpansionModuleBaseType.TC2_16;
            }
        }
        /// <summary>
        /// 是否使用了输入
        /// </summary>
        public bool IsInputUsed
        {
            get
            {
                // A null format counts as using no input; the same holds for output and filter
                // below.
                return this.moduletype?.IsInputUsed ?? false;
            }
        }
        /// <summary>
        /// 是否使用了输入的数字范围
        /// </summary>
        public bool IsInputDigitRangeUsed
        {
            get
            {
                // Digit ranges apply to every non-null format except the two TC base types, which
                // is the inverse of IsTC when a format is set.
                return this.moduletype != null
                    && this.moduletype.BaseType != ExpansionModuleBaseType.TC0_16
                    && this.moduletype.BaseType != ExpansionModuleBaseType.TC2_16;
            }
        }
        /// <summary>
        /// 是否使用了输入的采样值
        /// </summary>
        public bool IsInputSampleUsed
        {
            get
            {
                // Depends only on a format being set; any format enables the sample fields.
                return this.moduletype != null;
            }
        }
        /// <summary>
        /// 是否可以启用模式寄存器
        /// </summary>
        public bool IsModeIndexRegisterCanUsed
        {
            get
            {
                // Reads moduletype without a null check, unlike the flags around it; it matches
                // IsTC for a non-null format.
                return this.moduletype.BaseType == ExpansionModuleBaseType.TC0_16
                    || this.moduletype.BaseType == ExpansionModuleBaseType.TC2_16;
            }
        }
        /// <summary>
        /// 是否使用了输出
        /// </summary>
        public bool IsOutputUsed
        {
            get
            {
                return this.moduletype?.IsOutputUsed ?? false;
            }
        }
        /// <summary>
        /// 是否使用了滤波
        /// </summary>
        public bool IsFilterUsed
        {
            get
            {
                return this.moduletype?.IsFilterUsed ?? false;
            }
        }
        /// <summary>
        /// 未被启用的模块类型
        /// </summary>
        public bool CanUnactived
        {
            get
            {
                // False only for EXT_MINI formats. A null format compares unequal to EXT_MINI and
                // so gives true.
                return this.moduletype?.DeviceType != ExpansionModuleDeviceType.EXT_MINI;
            }
        }
        /// <summary>
        /// 采样次数的名称
        /// </summary>
        public string Name_NumberOfSample
        {
            get
            {
                // TC base types get the TC label; every other format, and a null format, gets the
                // AI/AO label.
                return this.moduletype?.BaseType == ExpansionModuleBaseType.TC0_16
                    || this.moduletype?.BaseType == ExpansionModuleBaseType.TC2_16
                    ? Resources.Average_Number_Of_Samples
                    : Resources.Average_Number_Of_Samples_AIAO;
            }
        }
        public string Name_SampleOffset
        {
            get
            {
                // The same TC test as Name_NumberOfSample, choosing between two sample-value
                // labels.
                return this.moduletype?.BaseType == ExpansionModuleBaseType.TC0_16
                || this.moduletype?.BaseType == ExpansionModuleBaseType.TC2_16
                ? Resources.Current_Value_Of_Samples_4TC
                : Resources.Current_Value_Of_Samples;
            }
        }

        public string Name_ModeReg
        {
            get
            {
                // A fixed label that does not depend on the format.
                return Resources.ModeIndexRegister;
            }
        }
        public string UsedRegistersMessage1
        {
            get
            {
                // The register text is empty when there is no format, no register list or no first
                // entry.
                if (this.moduletype == null)
                {
                    return string.Empty;
                }
                if (this.moduletype.UsedInfos == null)
                {
                    return string.Empty;
                }
                if (this.moduletype.UsedInfos.Count() < 1)
                {
                    return string.Empty;
                }
                // The slot number passed is the id minus one when the group has a mini IO unit,
                // which matches ShowName's numbering. For example, id 3 gives 2.
                return this.moduletype.UsedInfos[0].ToString(this.id - (parent.HasMiniIO ? 1 : 0));
            }
        }
        public string UsedRegistersMessage2
        {
            get
            {
                if (this.moduletype == null)
                {
                    return string.Empty;
                }
                if(this.moduletype?.UsedInfos == null)
                {
                    return string.Empty;
                }
                // A second message exists only for formats built with two UsedRegisterInfo ranges.
                if (this.moduletype.UsedInfos.Count() < 2)
                {
                    return string.Empty;
                }
                // Uses the second range with the same shifted slot number as
                // UsedRegistersMessage1.
                return this.moduletype.UsedInfos[1].ToString(this.id - (parent.HasMiniIO ? 1 : 0));
            }
        }
        #endregion

        #region AI Part

        /// <summary>
        /// 获取模拟量输入参数集
        /// </summary>
        public ExpansionUnitAIParams[] ParaAIs
        {
            // The array itself is returned. Callers index it and subscribe to its items, and Load
            // and Save rely on its fixed length of eight.
            get { return this.paraAIs; }
        }

        /// <summary>
        /// 获取所有模拟量输入参数类型
        /// </summary>
        public ExpansionModuleAIType[] AI_AllTypes
        {
            get
            {
                // The two named mini formats allow every ExpansionModuleAIType value, HC1_16AT_FCM
                // allows AI1 and AI2, and every other format allows AI1 to AI4. AI_Index clamps
                // against the length of this list.
                if (this.moduletype.Type == ExpansionModuleType.E3AR08T_Mini
                    || this.moduletype.Type == ExpansionModuleType.E3AT04T_Mini)
                {
                    return (ExpansionModuleAIType[])Enum.GetValues(typeof(ExpansionModuleAIType));
                }
                if(this.moduletype.Type == ExpansionModuleType.HC1_16AT_FCM)
                {
                    return new[]
                    {
                        ExpansionModuleAIType.AI1, ExpansionModuleAIType.AI2
                    };
                }
                return new[]
                {
                    ExpansionModuleAIType.AI1, ExpansionModuleAIType.AI2, ExpansionModuleAIType.AI3, ExpansionModuleAIType.AI4
                };
            }
        }

        /// <summary>
        /// 获取所选AI参数
        /// </summary>
        public ExpansionUnitAIParams AI_SelectedItem
        {
            get
            {
                // An index outside the eight-channel array gives null. Every AI_* property below
                // treats null as "no channel", using false, 0, -1 or an empty array.
                if (this.aiindex < 0 || this.aiindex >= this.paraAIs.Length)
                {
                    return null;
                }
                return this.paraAIs[this.aiindex];
            }
        }

        /// <summary>
        /// AI参数正在更改时加锁
        /// </summary>
        public void AI_Lock()
        {
            // While set, every AI_* setter ignores writes, and the AI_Index setter returns at
            // once.
            this.aiindex_changing = true;
        }

        /// <summary>
        /// AI参数更改完成后解锁
        /// </summary>
        public void AI_Unlock()
        {
            // Raises every AI-related name while the flag is still set and clears it only at the
            // end. A listener that writes back into an AI_* setter during these notifications
            // therefore changes nothing. Name_NumberOfSample and the input flags are raised too,
            // because they change with the format.
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_Index"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_AllTypes"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_SelectedItem"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_IsEnabled"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_IsFixed"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_AllModes"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_ModeIndex"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_SampleNumberIndex"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_SampleValue"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_DigitRangeLow"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_DigitRangeHigh"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_IsModeEnabled"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_IsModeReg"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_ModeReg"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Name_NumberOfSample"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_AllSampleNumbers"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsInputDigitRangeUsed"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsInputSampleUsed"));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsModeIndexRegisterCanUsed"));
            this.aiindex_changing = false;
        }

        /// <summary>
        /// 获取或设置模拟量输入参数序号
        /// </summary>
        public int AI_Index
        {
            get { return this.aiindex; }
            set
            {
                // Returns when an index change is already in progress, so a listener that sets
                // AI_Index during the notifications cannot recurse.
                if (this.aiindex_changing)
                {
                    return;
                }
                // The finally clears the lock even when AI_AllTypes or a listener throws, so a
                // failed change does not leave the AI setters blocked.
                try
                {
                    this.AI_Lock();
                    // Clamps into 0 to count − 1 of the current type list. For example, with four
                    // types a value of −3 becomes 0 and a value of 9 becomes 3.
                    this.aiindex = Math.Min(this.AI_AllTypes.Count() - 1, Math.Max(0, value));
                    this.AI_Unlock();
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    this.aiindex_changing = false;
                }
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输入的启用值
        /// </summary>
        public bool AI_IsEnabled
        {
            get
            {
                return this.AI_SelectedItem?.IsEnabled ?? false;
            }
            set
            {
                // Writes are dropped while there is no selected channel or an AI index change is
                // in progress; the other AI_* setters follow the same rule.
                if (this.AI_SelectedItem != null && !this.aiindex_changing)
                {
                    this.AI_SelectedItem.IsEnabled = value;
                }
            }
        }

        public bool AI_IsModeEnabled
        {
            get
            {
                // The mode picker is usable only for an enabled, selected channel that is not
                // taking its mode from a mode register.
                return this.AI_SelectedItem != null && this.AI_IsEnabled && this.AI_IsModeReg == false;
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输入的固定值
        /// </summary>
        public bool AI_IsFixed
        {
            get
            {
                return this.AI_SelectedItem?.IsFixed ?? false;
            }
            set
            {
                if (this.AI_SelectedItem != null && !this.aiindex_changing)
                {
                    this.AI_SelectedItem.IsFixed = value;
                }
            }
        }

        /// <summary>
        /// 获取所有模拟量输入模式选项
        /// </summary>
        public string[] AI_AllModes
        {
            get
            {
                if (this.AI_SelectedItem == null)
                {
                    // An empty list when no channel is selected lets bound pickers show nothing
                    // instead of failing.
                    return new string[0];
                }
                return this.AI_SelectedItem.ModeItems;
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输入的模式选项序号
        /// </summary>
        public int AI_ModeIndex
        {
            get
            {
                if (this.AI_SelectedItem == null)
                {
                    // −1 stands for "no selection" in an index-based picker; AI_SampleNumberIndex
                    // and AO_ModeIndex use it the same way.
                    return -1;
                }
                return this.AI_SelectedItem.ModeIndex;
            }
            set
            {
                if (this.AI_SelectedItem != null && !this.aiindex_changing)
                {
                    this.AI_SelectedItem.ModeIndex = value;
                }
            }
        }

        /// <summary>
        /// 获取所有模拟量输入的采样次数
        /// </summary>
        public string[] AI_AllSampleNumbers
        {
            get
            {
                if (this.AI_SelectedItem == null)
                {
                    return new string[0];
                }
                return this.AI_SelectedItem.SampleNumberItems;
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输入的采样次数选项序号
        /// </summary>
        public int AI_SampleNumberIndex
        {
            get
            {
                if (this.AI_SelectedItem == null)
                {
                    return -1;
                }
                return this.AI_SelectedItem.SampleNumberIndex;
            }
            set
            {
                if (this.AI_SelectedItem != null && !this.aiindex_changing)
                {
                    this.AI_SelectedItem.SampleNumberIndex = value;
                }
            }
        }

        /// <summary>
        /// Passes the selected channel's sample value through; 0 when no channel is selected.
        /// </summary>
        public int AI_SampleValue
        {
            get
            {
                if (this.AI_SelectedItem == null)
                {
                    return 0;
                }
                return this.AI_SelectedItem.SampleValue;
            }
            set
            {
                if (this.AI_SelectedItem != null && !this.aiindex_changing)
                {
                    this.AI_SelectedItem.SampleValue = value;
                }
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输入的模式寄存器是否启用
        /// </summary>
        public bool AI_IsModeReg
        {
            get
            {
                if (this.AI_SelectedItem == null)
                {
                    return false;
                }
                return this.AI_SelectedItem.IsUseModeIndexRegister;
            }
            set
            {
                if (this.AI_SelectedItem != null && !this.aiindex_changing)
                {
                    this.AI_SelectedItem.IsUseModeIndexRegister = value;
                }
                // Both names are raised even when the write was skipped, so listeners re-read the
                // stored value. AI_IsModeEnabled depends on this flag.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("AI_IsModeReg"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("AI_IsModeEnabled"));
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输入的模式寄存器编号
        /// </summary>
        public int AI_ModeReg
        {
            get
            {
                if (this.AI_SelectedItem == null)
                {
                    return 0;
                }
                return this.AI_SelectedItem.ModeIndexRegister;
            }
            set
            {
                if (this.AI_SelectedItem != null && !this.aiindex_changing)
                {
                    // Stores the mode register number on the selected channel; it is not checked
                    // against any range here.
                    this.AI_SelectedItem.ModeIndexRegister = value;
                }
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输入的数字范围（低位）
        /// </summary>
        public int AI_DigitRangeLow
        {
            get
            {
                if (this.AI_SelectedItem == null)
                {
                    return 0;
                }
                return this.AI_SelectedItem.DigitRangeLow;
            }
            set
            {
                if (this.AI_SelectedItem != null && !this.aiindex_changing)
                {
                    // Low and high are stored independently. Only CheckParams compares them, and
                    // only for enabled slots.
                    this.AI_SelectedItem.DigitRangeLow = value;
                }
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输入的数字范围（高位）
        /// </summary>
        public int AI_DigitRangeHigh
        {
            get
            {
                if (this.AI_SelectedItem == null)
                {
                    return 0;
                }
                return this.AI_SelectedItem.DigitRangeHigh;
            }
            set
            {
                if (this.AI_SelectedItem != null && !this.aiindex_changing)
                {
                    this.AI_SelectedItem.DigitRangeHigh = value;
                }
            }
        }

        #endregion

        #region AO Part

        /// <summary>
        /// 获取模拟量输出参数集
        /// </summary>
        public ExpansionUnitAOParams[] ParaAOs
        {
            // The two-element array is returned as is; Load, Save and Compare all assume exactly
            // two AO channels.
            get { return this.paraAOs; }
        }

        /// <summary>
        /// AO参数正在更改时加锁
        /// </summary>
        public void AO_Lock()
        {
            // Works like AI_Lock, but for the AO_* setters and the AO_Index setter.
            this.aoindex_changing = true;
        }

        /// <summary>
        /// AO参数更改完成后解锁
        /// </summary>
        public void AO_Unlock()
        {
            // Raises the AO-related names and then clears the flag, as AI_Unlock does. There is no
            // AO_AllTypes notification because that list does not change with the format.
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_Index"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_SelectedItem"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_IsEnabled"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_IsModeEnabled"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_AllModes"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_ModeIndex"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_DigitRangeLow"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_DigitRangeHigh"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_IsModeReg"));
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_ModeReg"));
            this.aoindex_changing = false;
        }

        /// <summary>
        /// 获取或设置模拟量输出参数序号
        /// </summary>
        public int AO_Index
        {
            get { return this.aoindex; }
            set
            {
                // Returns when an AO index change is already in progress, so a listener setting
                // AO_Index during the notifications cannot recurse.
                if (this.aoindex_changing)
                {
                    return;
                }
                try
                {
                    this.AO_Lock();
                    // Clamps into the range of every ExpansionModuleAOType value, so with two AO
                    // types any value above 1 becomes 1 and any negative value becomes 0.
                    this.aoindex = Math.Min(this.AO_AllTypes.Count() - 1, Math.Max(0, value));
                    this.AO_Unlock();
                }
                catch (Exception e)
                {
                    // The finally below still clears the flag when an exception leaves the setter.
                    throw e;
                }
                finally
                {
                    this.aoindex_changing = false;
                }
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输出的启用值
        /// </summary>
        public bool AO_IsEnabled
        {
            get
            {
                return this.AO_SelectedItem?.IsEnabled ?? false;
            }
            set
            {
                // Skipped while no channel is selected or an AO index change is in progress, like
                // every AO_* setter.
                if (this.AO_SelectedItem != null && !this.aoindex_changing)
                {
                    this.AO_SelectedItem.IsEnabled = value;
                }
            }
        }

        public bool AO_IsModeEnabled
        {
            get
            {
                // Same rule as AI_IsModeEnabled: the channel must be selected and enabled and must
                // not use a mode register.
                return this.AO_SelectedItem != null && this.AO_IsEnabled && this.AO_IsModeReg == false;
            }
        }

        /// <summary>
        /// 获取所有模拟量输出模式选项
        /// </summary>
        public string[] AO_AllModes
        {
            get
            {
                if (this.AO_SelectedItem == null)
                {
                    return new string[0];
                }
                // The selected channel supplies its own mode list; MaintainIndexs keeps
                // AO_ModeIndex within its bounds.
                return this.AO_SelectedItem.ModeItems;
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输出的模式选项序号
        /// </summary>
        public int AO_ModeIndex
        {
            get
            {
                if (this.AO_SelectedItem == null)
                {
                    return -1;
                }
                return this.AO_SelectedItem.ModeIndex;
            }
            set
            {
                if (this.AO_SelectedItem != null && !this.aoindex_changing)
                {
                    this.AO_SelectedItem.ModeIndex = value;
                }
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输出的数字范围（低位）
        /// </summary>
        public int AO_DigitRangeLow
        {
            get
            {
                if (this.AO_SelectedItem == null)
                {
                    return 0;
                }
                return this.AO_SelectedItem.DigitRangeLow;
            }
            set
            {
                if (this.AO_SelectedItem != null && !this.aoindex_changing)
                {
                    this.AO_SelectedItem.DigitRangeLow = value;
                }
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输出的数字范围（高位）
        /// </summary>
        public int AO_DigitRangeHigh
        {
            get
            {
                if (this.AO_SelectedItem == null)
                {
                    return 0;
                }
                return this.AO_SelectedItem.DigitRangeHigh;
            }
            set
            {
                if (this.AO_SelectedItem != null && !this.aoindex_changing)
                {
                    this.AO_SelectedItem.DigitRangeHigh = value;
                }
            }
        }


        /// <summary>
        /// 获取或设置某路模拟量输出的模式寄存器是否启用
        /// </summary>
        public bool AO_IsModeReg
        {
            get
            {
                if (this.AO_SelectedItem == null)
                {
                    return false;
                }
                return this.AO_SelectedItem.IsUseModeIndexRegister;
            }
            set
            {
                if (this.AO_SelectedItem != null && !this.aoindex_changing)
                {
                    this.AO_SelectedItem.IsUseModeIndexRegister = value;
                }
                // Raised even when the write was skipped, so listeners re-read the stored flag and
                // the dependent AO_IsModeEnabled.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("AO_IsModeReg"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("AO_IsModeEnabled"));
            }
        }

        /// <summary>
        /// 获取或设置某路模拟量输出的模式寄存器编号
        /// </summary>
        public int AO_ModeReg
        {
            get
            {
                if (this.AO_SelectedItem == null)
                {
                    return 0;
                }
                return this.AO_SelectedItem.ModeIndexRegister;
            }
            set
            {
                if (this.AO_SelectedItem != null && !this.aoindex_changing)
                {
                    this.AO_SelectedItem.ModeIndexRegister = value;
                }
            }
        }

        /// <summary>
        /// 获取所有模拟量输出参数类型
        /// </summary>
        public ExpansionModuleAOType[] AO_AllTypes
        {
            get
            {
                // The same full list is returned for every format, unlike AI_AllTypes.
                return (ExpansionModuleAOType[])Enum.GetValues(typeof(ExpansionModuleAOType));
            }
        }

        /// <summary>
        /// 获取所选AO参数
        /// </summary>
        public ExpansionUnitAOParams AO_SelectedItem
        {
            get
            {
                // Returns null outside the two-channel array, which the AO_* properties treat as
                // "no channel".
                if (this.aoindex < 0 || this.aoindex >= this.paraAOs.Length)
                {
                    return null;
                }
                return this.paraAOs[this.aoindex];
            }
        }
        #endregion

        #region Filter Part

        /// <summary>
        /// 获取所有滤波时间选项
        /// </summary>
        public string[] AllFilterTimes => FilterTimeNames;

        /// <summary>
        /// 获取或设置滤波时间选项序号
        /// </summary>
        public int FilterTimeIndex
        {
            get { return this.filtertimeindex; }
            set
            {
                // The value is stored without clamping. Compare uses it as an index into the ten
                // FilterTimeNames entries, so only 0 to 9 name a filter time.
                this.filtertimeindex = value;
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FilterTimeIndex"));
            }
        }

        #endregion

        #endregion

        #region Define

        /// <summary>
        /// 参数更改时调用的函数
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = new System.ComponentModel.PropertyChangedEventHandler((a, b) => { });

        #endregion

        #region Interface Implementation

        /// <summary>
        /// 克隆一份本参数
        /// </summary>
        /// <returns></returns>
        public IParams Clone()
        {
            // The clone has no group, so it makes no device subscription and reads no device in
            // AllowdModuleTypes.
            return this.Clone(null);
        }

        /// <summary>
        /// 克隆一份本参数
        /// </summary>
        /// <param name="parent">克隆体的父级</param>
        /// <returns></returns>
        public ExpansionUnitModuleParams Clone(ExpansionModuleParams parent)
        {
            // The constructor receives the ID; Load then copies every other field and the channel
            // contents.
            ExpansionUnitModuleParams module = new ExpansionUnitModuleParams(parent, this.ID);
            module.Load(this);
            return module;
        }

        /// <summary>
        /// 克隆另一份扩展模块单元参数
        /// </summary>
        /// <param name="iparams"></param>
        public void Load(IParams iparams)
        {
            // Copies fields directly, so this object raises no PropertyChanged of its own; the
            // channels' Load may raise theirs. Any other IParams type is ignored.
            if (iparams is ExpansionUnitModuleParams)
            {
                ExpansionUnitModuleParams eparams = (ExpansionUnitModuleParams)iparams;
                this.isenabled = eparams.isenabled;
                // The format object is shared, not copied; the table entries are meant to be
                // shared.
                this.moduletype = eparams.moduletype;
                this.aiindex = eparams.aiindex;
                this.aoindex = eparams.aoindex;
                // Both objects have eight AI and two AO channels, built by the constructor, so the
                // indexes line up.
                for (int i = 0; i < this.paraAIs.Count(); i++)
                {
                    this.paraAIs[i].Load(eparams.ParaAIs[i]);
                }
                for (int i = 0; i < this.paraAOs.Count(); i++)
                {
                    this.paraAOs[i].Load(eparams.paraAOs[i]);
                }
                this.filtertimeindex = eparams.filtertimeindex;
                this.version = eparams.version;
                // The barcode array is shared between the two objects, not copied.
                this.barcode = eparams.barcode;
            }
        }

        /// <summary>
        /// 从XML文件元素中读取出扩展模块参数
        /// </summary>
        /// <param name="xele"></param>
        public void Load(XElement xele)
        {
            // Any missing element or unparsable value ends the load silently. Values set before
            // the failure stay in place, and the rest keep their previous values.
            try
            {
                #region 基本参数
                this.isenabled = bool.Parse(xele.Element("UseModule").Value);
                // ModuleTypeIndex holds the type value that Save writes, which equals its slot, so
                // it indexes the table directly.
                this.moduletype = ExpansionUnitModuleParams.Formats[int.Parse(xele.Element("ModuleTypeIndex").Value)];
                if (this.moduletype == null)
                {
                    // An empty slot falls back to the first defined format, which is the one in
                    // slot 0.
                    this.moduletype = ExpansionUnitModuleParams.Formats.FirstOrDefault(fmt => fmt != null);
                }
                #endregion

                #region 输入参数
                XElement xele1 = xele.Element("Input");
                XElement xele2 = xele.Element("Output");
                XElement xele3 = xele.Element("FilterTime");
                // If the Input or Output element or either index element is missing, both indexes
                // reset to 0 and loading continues.
                try
                {
                    this.aiindex = int.Parse(xele1.Element("IP_Channel_Index").Value);
                    this.aoindex = int.Parse(xele2.Element("OP_Channel_Index").Value);
                }
                catch (Exception)
                {
                    this.aiindex = 0;
                    this.aoindex = 0;
                }
                // Channels are numbered from 1 in the element names. An AI channel without
                // elements, as in files that held only the first four, keeps its values. Values go
                // through the channel setters, with no clamping.
                for (int i = 0; i < this.paraAIs.Length; i++)
                {
                    string n = (i + 1).ToString();
                    var ai = this.paraAIs[i];
                    // An absent enable element skips the whole channel. Present channels must also
                    // carry mode, sample-count and range elements, or the load stops here.
                    if (xele1.Element("IP_Channel_CB_Enabled" + n) == null) continue;
                    ai.IsEnabled = bool.Parse(xele1.Element("IP_Channel_CB_Enabled" + n).Value);
                    // IP_Fixed and SampleValue are optional; without them the channel keeps its
                    // current values.
                    if (xele1.Element("IP_Fixed" + n) != null) ai.IsFixed = bool.Parse(xele1.Element("IP_Fixed" + n).Value);
                    ai.ModeIndex = int.Parse(xele1.Element("IP_Mode_Index" + n).Value);
                    ai.SampleNumberIndex = int.Parse(xele1.Element("IP_SampleTime_Index" + n).Value);
                    if (xele1.Element("SampleValue" + n) != null) ai.SampleValue = int.Parse(xele1.Element("SampleValue" + n).Value);
                    ai.DigitRangeLow = int.Parse(xele1.Element("IP_StartRange" + n).Value);
                    ai.DigitRangeHigh = int.Parse(xele1.Element("IP_EndRange" + n).Value);
                }
                // The AO part has fixed element names for exactly two channels, and all eight must
                // be present.
                this.paraAOs[0].IsEnabled = bool.Parse(xele2.Element("OP_Channel_CB_Enabled1").Value);
                this.paraAOs[1].IsEnabled = bool.Parse(xele2.Element("OP_Channel_CB_Enabled2").Value);
                this.paraAOs[0].ModeIndex = int.Parse(xele2.Element("OP_Mode_Index1").Value);
                this.paraAOs[1].ModeIndex = int.Parse(xele2.Element("OP_Mode_Index2").Value);
                this.paraAOs[0].DigitRangeLow = int.Parse(xele2.Element("OP_StartRange1").Value);
                this.paraAOs[0].DigitRangeHigh = int.Parse(xele2.Element("OP_EndRange1").Value);
                this.paraAOs[1].DigitRangeLow = int.Parse(xele2.Element("OP_StartRange2").Value);
                this.paraAOs[1].DigitRangeHigh = int.Parse(xele2.Element("OP_EndRange2").Value);
                #endregion

                #region 滤波时间参数
                // The filter index is read last and stored without clamping.
                this.filtertimeindex = int.Parse(xele3.Element("FilterTime_Index").Value);
                #endregion
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 从二进制文件中读取出扩展模块参数
        /// </summary>
        /// <param name="reader"></param>
        public void Load(BinaryReader reader)
        {
            // 读取头标记
            int keyLength = reader.ReadInt32();

            // 模拟量输入参数个数
            int ipparams_count = this.paraAIs.Length;

            // 读取模块种类
            this.moduletype = ExpansionUnitModuleParams.Formats[reader.ReadInt32()];
            // 读取扩展模块是否已启用
            this.isenabled = reader.ReadBoolean();
            // 读取设置模拟量输入模块块级序号
            this.aiindex = reader.ReadInt32();
            // 9 bytes = the 4-byte type, the 1-byte enabled flag and the 4-byte AI index just
            // read. The length prefix itself is not part of the count.
            keyLength -= 9;
            // The binary block carries every AI channel, as Save writes them.
            for (int i = 0; i < ipparams_count; i++)
            {
                // 读取某通道模拟量输入模块块级启用值
                this.ParaAIs[i].IsEnabled = reader.ReadBoolean();
            }
            // One 1-byte enable flag per channel.
            keyLength -= ipparams_count;
            // The layout must match Save(BinaryWriter) exactly: all enable flags, then all mode
            // indexes, then all sample-count indexes, each group in channel order.
            for (int i = 0; i < ipparams_count; i++)
            {
                // 读取某通道模拟量输入模块块级数字模式选项序号
                this.ParaAIs[i].ModeIndex = reader.ReadInt32();
            }
            for (int i = 0; i < ipparams_count; i++)
            {
                // 读取某通道模拟量输入模块块级采样次数序号
                this.ParaAIs[i].SampleNumberIndex = reader.ReadInt32();
            }
            // One Int32 mode index plus one Int32 sample-count index per channel.
            keyLength -= 8 * ipparams_count;
            int len;
            for (int i = 0; i < ipparams_count; i++)
            {
                // 读取某通道模拟量输入模块块级采样值
                var ipparams = this.ParaAIs[i];
                // Each sample value is a length-prefixed byte string. Its 4-byte length and its
                // bytes both come off the remaining count.
                len = reader.ReadInt32();
                keyLength -= 4 + len;
                // The bytes are decoded with the same false flag Save uses for GetBytes, then
                // parsed as an integer. A non-numeric value throws out of this method, since
                // nothing here catches it.
                ipparams.SampleValue = int.Parse(Utility.ValueConverter.ParseToString(reader.ReadBytes(len), false));
            }
            for (int i = 0; i < ipparams_count; i++)
            {
                // 读取某通道模拟量输入模块块级数字范围（低位）
                this.ParaAIs[i].DigitRangeLow = reader.ReadInt32();
            }
            for (int i = 0; i < ipparams_count; i++)
            {
                // 读取某通道模拟量输入模块块级数字范围（高位）
                this.ParaAIs[i].DigitRangeHigh = reader.ReadInt32();
            }

            // One Int32 low range plus one Int32 high range per channel.
            keyLength -= 8 * ipparams_count;
            // 读取模拟量输出模块块级序号
            this.aoindex = reader.ReadInt32();
            // The AO part is a fixed 34-byte tail because there are exactly two AO channels.
            foreach (var ao in this.paraAOs)
            {
                // 读取某通道模拟量输出模块块级启用值
                ao.IsEnabled = reader.ReadBoolean();
            }
            foreach (var ao in this.paraAOs)
            {
                // 读取某通道模拟量输出模块块级模式选项序号
                ao.ModeIndex = reader.ReadInt32();
            }
            foreach (var ao in this.paraAOs)
            {
                // 读取某通道模拟量输出模块块级数字范围（低位）
                ao.DigitRangeLow = reader.ReadInt32();
            }
            foreach (var ao in this.paraAOs)
            {
                // 读取某通道模拟量输出模块块级数字范围（高位）
                ao.DigitRangeHigh = reader.ReadInt32();
            }

            // 读取滤波时间选项序号
            this.filtertimeindex = reader.ReadInt32();
            // 34 = 4 (AO index) + 2×1 (enable flags) + 2×4 (mode indexes) + 2×4 (low ranges) + 2×4
            // (high ranges) + 4 (filter index).
            keyLength -= 34;

            // Whatever the block declares beyond what was read is skipped, so the reader ends at
            // the block's end. A zero or negative remainder skips nothing.
            if (keyLength > 0)
            {
                reader.ReadBytes(keyLength);
            }
        }

        /// <summary>
        /// 从文件头中读取出扩展模块参数
        /// </summary>
        /// <param name="header"></param>
        public void Load(ExpansionUnitHeader header)
        {
            // bType is a byte, so it always indexes within the 0x100-slot table, though the slot
            // may be empty.
            this.moduletype = ExpansionUnitModuleParams.Formats[header.bType];
            // For files whose sub-version is 2 or lower, types 40 to 47 are moved up by 20. For
            // example, bType 41 loads Formats[61], the format with type 0x3D.
            if (FileFormat.FileVersion.dwVersionSub <= 2 && header.bType >= 40 && header.bType <= 47)
            {
                this.moduletype = ExpansionUnitModuleParams.Formats[header.bType + 20];
            }
            else if (this.moduletype == null)
            {
                // For other files, an empty slot is retried 20 slots up when that index still fits
                // the table. The format stays null if neither slot is filled.
                if (header.bType + 20 < ExpansionUnitModuleParams.Formats.Count())
                {
                    this.moduletype = ExpansionUnitModuleParams.Formats[header.bType + 20];
                }
            }
            // Any non-zero byte counts as enabled, matching Save's 1 or 0.
            this.isenabled = header.bIsEnabled > 0;
            this.filtertimeindex = header.dwFilterTimeIndex;

            // The selected indexes are not stored in headers, so they restart at the first
            // channel.
            this.aiindex = 0;
            // Reads no more channels than both the header declares and the object holds, so a
            // header with fewer channels leaves the remaining ones unchanged.
            int param_count = Math.Min(this.paraAIs.Count(), header.dwAICount);
            int lpheader = header.lpAIs;
            for (int i = 0; i < param_count; i++)
            {
                // AI headers are read one after another, starting at lpAIs and stepping by each
                // header's HeaderSize.
                var fheader = (ExpansionUnitAIHeader)FileFormat.GetHeader(lpheader, FileHeaderTypes.ExpMod_AI_Data);
                this.paraAIs[i].Load(fheader);
                lpheader += fheader.HeaderSize;
            }
            this.aoindex = 0;
            param_count = Math.Min(this.paraAOs.Count(), header.dwAOCount);
            lpheader = header.lpAOs;
            for (int i = 0; i < param_count; i++)
            {
                var fheader = (ExpansionUnitAOHeader)FileFormat.GetHeader(lpheader, FileHeaderTypes.ExpMod_AO_Data);
                this.paraAOs[i].Load(fheader);
                lpheader += fheader.HeaderSize;
            }
        }

        /// <summary>
        /// 将扩展模块参数保存到XML文件元素中
        /// </summary>
        /// <param name="xele"></param>
        public void Save(XElement xele)
        {
            // The type value is written, which equals the format's table slot and is what
            // Load(XElement) uses as an index.
            xele.Add(new XElement("ModuleTypeIndex", (int)this.moduletype.Type));
            xele.Add(new XElement("UseModule", this.isenabled));

            XElement xele1 = new XElement("Input");
            // Element names number the channels from 1, and the AI index is written once for the
            // whole block.
            xele1.Add(new XElement("IP_Channel_Index", this.aiindex));
            // Element names number the channels from 1. Every AI channel is written.
            for (int i = 0; i < this.paraAIs.Length; i++)
            {
                var ai = this.paraAIs[i];
                xele1.Add(new XElement("IP_Channel_CB_Enabled" + (i + 1), ai.IsEnabled));
                xele1.Add(new XElement("IP_Fixed" + (i + 1), ai.IsFixed));
                xele1.Add(new XElement("IP_Mode_Index" + (i + 1), ai.ModeIndex));
                xele1.Add(new XElement("IP_SampleTime_Index" + (i + 1), ai.SampleNumberIndex));
                xele1.Add(new XElement("SampleValue" + (i + 1), ai.SampleValue));
                xele1.Add(new XElement("IP_StartRange" + (i + 1), ai.DigitRangeLow));
                xele1.Add(new XElement("IP_EndRange" + (i + 1), ai.DigitRangeHigh));
            }

            XElement xele2 = new XElement("Output");
            xele2.Add(new XElement("OP_Channel_Index", this.aoindex));
            // Only two AO channels are written. Element order does not matter to Load(XElement),
            // which looks each element up by name.
            xele2.Add(new XElement("OP_Channel_CB_Enabled1", this.paraAOs[0].IsEnabled));
            xele2.Add(new XElement("OP_Channel_CB_Enabled2", this.paraAOs[1].IsEnabled));
            xele2.Add(new XElement("OP_Mode_Index1", this.paraAOs[0].ModeIndex));
            xele2.Add(new XElement("OP_Mode_Index2", this.paraAOs[1].ModeIndex));
            xele2.Add(new XElement("OP_StartRange1", this.paraAOs[0].DigitRangeLow));
            xele2.Add(new XElement("OP_StartRange2", this.paraAOs[1].DigitRangeLow));
            xele2.Add(new XElement("OP_EndRange1", this.paraAOs[0].DigitRangeHigh));
            xele2.Add(new XElement("OP_EndRange2", this.paraAOs[1].DigitRangeHigh));

            XElement xele3 = new XElement("FilterTime");
            // The filter index goes in its own FilterTime element, which Load(XElement) reads
            // last.
            xele3.Add(new XElement("FilterTime_Index", this.filtertimeindex));

            xele.Add(xele1);
            xele.Add(xele2);
            xele.Add(xele3);
        }

        /// <summary>
        /// 将扩展模块参数保存到二进制文件中
        /// </summary>
        /// <param name="writer"></param>
        public void Save(BinaryWriter writer)
        {
            // 扩展模块参数设置块级数据大小计算
            int keyLen = 0;
            // keyLen counts the bytes written after it. Load(BinaryReader) subtracts what it reads
            // from this count and skips the rest: 9 bytes before the channels, 34 after them, 21
            // per AI channel, plus each sample value's bytes.
            keyLen += 43 + 21 * this.paraAIs.Length;
            // Adds the encoded byte count of each sample value's text. Together with the fixed 43
            // + 21 per channel, this gives for eight channels 211 plus those byte counts.
            foreach (var ipparams in paraAIs)
            {
                keyLen += Utility.ValueConverter.GetLength(ipparams.SampleValue.ToString());
            }
            // 写入头标记
            writer.Write(keyLen);
            // 写入扩展模块种类
            writer.Write((int)this.moduletype.Type);
            // 写入扩展模块是否已启用
            writer.Write(this.isenabled);
            // 写入设置模拟量输入模块块级序号
            writer.Write(this.aiindex);

            // Each group is written for all channels before the next group starts;
            // Load(BinaryReader) reads them in the same order.
            foreach (var ipparams in paraAIs)
            {
                // 写入模拟量输入模块块级启用值
                writer.Write(ipparams.IsEnabled);
            }
            foreach (var ipparams in paraAIs)
            {
                // 写入模拟量输入模块块级数字模式选项序号
                writer.Write(ipparams.ModeIndex);
            }
            foreach (var ipparams in paraAIs)
            {
                // 写入模拟量输入模块块级采样次数序号
                writer.Write(ipparams.SampleNumberIndex);
            }
            foreach (var ipparams in paraAIs)
            {
                // 写入模拟量输入模块块级采样值
                string str = ipparams.SampleValue.ToString();
                // The length prefix and the bytes come from the same string with the same encoding
                // flag, so the reader's 4 + len subtraction matches.
                writer.Write(Utility.ValueConverter.GetLength(str));
                writer.Write(Utility.ValueConverter.GetBytes(str, false));
            }
            foreach (var ipparams in paraAIs)
            {
                // 写入模拟量输入模块块级数字范围（低位）
                writer.Write(ipparams.DigitRangeLow);
            }
            foreach (var ipparams in paraAIs)
            {
                // 写入模拟量输入模块块级数字范围（高位）
                writer.Write(ipparams.DigitRangeHigh);
            }

            // 写入模拟量输出模块块级序号
            writer.Write(this.aoindex);
            foreach (var opparams in this.paraAOs)
            {
                // 写入模拟量输出模块块级启用值
                writer.Write(opparams.IsEnabled);
            }
            foreach (var opparams in this.paraAOs)
            {
                // 写入模拟量输出模块块级模式选项序号
                writer.Write(opparams.ModeIndex);
            }
            foreach (var opparams in this.paraAOs)
            {
                // 写入模拟量输出模块块级数字范围（低位）
                writer.Write(opparams.DigitRangeLow);
            }
            foreach (var opparams in this.paraAOs)
            {
                // 写入模拟量输出模块块级数字范围（高位）
                writer.Write(opparams.DigitRangeHigh);
            }

            // 写入滤波时间选项序号
            writer.Write(this.filtertimeindex);
        }

        /// <summary>
        ///  将扩展模块参数保存到数据块中
        /// </summary>
        /// <param name="header"></param>
        public void Save(ExpansionUnitHeader header)
        {
            // Type values in the table are all below 256, so the byte cast keeps the full value.
            header.bType = (byte)this.moduletype.Type;
            header.bIsEnabled = (byte)(isenabled ? 1 : 0);
            header.dwFilterTimeIndex = this.filtertimeindex;

            // One AI header is allocated per channel, and lpAIs points at the first.
            // Load(ExpansionUnitHeader) finds the rest by stepping from lpAIs by each HeaderSize.
            var headers_AI = this.paraAIs.Select(p => FileFormat.AllocHeader(FileHeaderTypes.ExpMod_AI_Data)).ToArray();
            header.dwAICount = this.paraAIs.Count();
            // −1 would mark "no channels", but the constructor always creates eight, so the first
            // header's position is used.
            header.lpAIs = headers_AI.Count() > 0 ? headers_AI.First().LPHeader : -1;
            for (int i = 0; i < this.paraAIs.Count(); i++)
            {
                ExpansionUnitAIHeader fheader = (ExpansionUnitAIHeader)headers_AI[i].Header;
                this.paraAIs[i].Save(fheader);
            }

            var headers_AO = this.paraAOs.Select(p => FileFormat.AllocHeader(FileHeaderTypes.ExpMod_AO_Data)).ToArray();
            header.dwAOCount = this.paraAOs.Count();
            // The same scheme as the AI headers, with two AO headers.
            header.lpAOs = headers_AO.Count() > 0 ? headers_AO.First().LPHeader : -1;
            for (int i = 0; i < this.paraAOs.Count(); i++)
            {
                ExpansionUnitAOHeader fheader = (ExpansionUnitAOHeader)headers_AO[i].Header;
                this.paraAOs[i].Save(fheader);
            }
        }

        /// <summary>
        /// 确认参数有效性
        /// </summary>
        public bool CheckParams()
        {
            // A disabled slot always passes. An enabled slot passes only if every channel, used or
            // not, has low ≤ high. For example, one AI channel with a low of 100 and a high of 50
            // makes the check fail.
            if (this.IsEnabled)
            {
                if (this.paraAIs.All(p => p.DigitRangeLow <= p.DigitRangeHigh))
                {
                    return this.ParaAOs.All(p => p.DigitRangeLow <= p.DigitRangeHigh);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// 维护AI和AO各个序号
        /// </summary>
        public void MaintainIndexs()
        {
            // Clamps each channel's mode index, and each AI channel's sample-count index, into its
            // current option list. For example, a mode index of 7 with four mode items becomes 3.
            // With an empty list the result is −1.
            foreach (var p in this.paraAIs)
            {
                int t1 = p.ModeIndex;
                // Writing −1 before the clamped value means the final write always differs from
                // the one just before it.
                p.ModeIndex = -1;
                t1 = Math.Max(t1, 0);
                t1 = Math.Min(t1, p.ModeItems.Count() - 1);
                p.ModeIndex = t1;
                int t2 = p.SampleNumberIndex;
                p.SampleNumberIndex = -1;
                t2 = Math.Max(t2, 0);
                t2 = Math.Min(t2, p.SampleNumberItems.Count() - 1);
                p.SampleNumberIndex = t2;
            }
            // AO channels have no sample-count list, so only their mode index is clamped.
            foreach (var p in this.paraAOs)
            {
                int t1 = p.ModeIndex;
                p.ModeIndex = -1;
                t1 = Math.Max(t1, 0);
                t1 = Math.Min(t1, p.ModeItems.Count() - 1);
                p.ModeIndex = t1;
            }
        }

        /// <summary>
        /// 比较扩展模块配置的差异
        /// </summary>
        /// <param name="that"></param>
        /// <param name="pairs"></param>
        public void Compare(ExpansionUnitModuleParams that, List<CompareParamsPair> pairs)
        {
            // A difference in the enabled flag is always recorded. The other fields are compared
            // only when both slots are enabled, and each section only when both formats use it.
            if (this.isenabled != that.isenabled)
            {
                pairs.Add(new CompareParamsPair(string.Format("{0}{1}{2}", Resources.PLC_Expansion_Module, this.id, Resources.Enabled),
                            this.isenabled.ToString(),
                            that.isenabled.ToString()));
            }
            if (this.isenabled && that.isenabled)
            {
                // Formats are compared by reference. This works because both sides hold objects
                // from the shared Formats table.
                if (this.moduletype != that.moduletype)
                {
                    pairs.Add(new CompareParamsPair(string.Format("{0}{1}{2}", Resources.PLC_Expansion_Module, this.id, Resources.Module_Type),
                        this.moduletype.ToString(),
                        that.moduletype.ToString()));
                }
                if (this.IsInputUsed && that.IsInputUsed)
                { // AI
                    // All eight AI channels are compared, and each channel receives its index for
                    // labelling.
                    for (int i = 0; i < this.paraAIs.Length; i++)
                    {
                        var ai = this.paraAIs[i];
                        var thatai = that.paraAIs[i];
                        ai.Compare(thatai, pairs, i);
                    }
                }
                if (this.IsOutputUsed && that.IsOutputUsed)
                {// AO
                    // Exactly two AO channels are compared, matching the fixed AO array length.
                    for (int i = 0; i < 2; i++)
                    {
                        var ao = this.paraAOs[i];
                        var thatao = that.paraAOs[i];
                        ao.Compare(thatao, pairs, i);
                    }
                }
                if (this.IsFilterUsed && that.IsFilterUsed)
                {// Filter
                    if (this.filtertimeindex != that.filtertimeindex)
                    {
                        // Both filter indexes are used as positions in FilterTimeNames, so they
                        // must lie in 0 to 9.
                        pairs.Add(new CompareParamsPair(string.Format("{0}{1}{2}", Resources.PLC_Expansion_Module, this.id, Resources.Filter_Time),
                            FilterTimeNames[this.filtertimeindex],
                            FilterTimeNames[that.filtertimeindex]));
                    }
                }
            }
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// 监听父级PLC设备更改事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnParentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts only to a device change, and only while a format is set.
            if (e.PropertyName == "NewDevice")
            {
                if (this.ModuleType == null)
                { // 当前类型为null
                    return;
                }
                var device = this.parent?.Parent?.NewDevice;
                // Because each format sits at its own type value, this lookup returns the current
                // format object itself.
                var format = Formats[(int)this.ModuleType.Type];
                ExpansionUnitModuleFormat targetFormat = null;
                if (device != null && format != null)
                { // 不为空，并且可以正常转换类型
                    // This branch covers a non-MINI format, whether EXPANSION or EXT_MINI, on a
                    // mini device. AllowdModuleTypes is raised first so that the list of choices
                    // is refreshed.
                    if (format.DeviceType != ExpansionModuleDeviceType.MINI
                        && device.IsMini)
                    { // 当前扩展模块不属于MINI扩展模块，但所选机型是MINI系列
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AllowdModuleTypes"));
                        // An EXT_MINI format is also enabled and moved to an EXT_MINI format. The
                        // first choice is one with the same base type; if there is none, the first
                        // EXT_MINI format in slot order is used.
                        if(format.DeviceType == ExpansionModuleDeviceType.EXT_MINI)
                        {
                            this.IsEnabled = true;
                            targetFormat = Formats.FirstOrDefault(f => f != null && f.DeviceType == ExpansionModuleDeviceType.EXT_MINI && f?.BaseType == format.BaseType);
                            if (targetFormat == null)
                            {
                                targetFormat = Formats.FirstOrDefault(f => f != null && f.DeviceType == ExpansionModuleDeviceType.EXT_MINI);
                            }
                        }
                        else
                        {
                            // Otherwise it looks for a MINI format with the same base type, and
                            // failing that the first MINI format in the table.
                            targetFormat = Formats.FirstOrDefault(f => f != null && f.DeviceType == ExpansionModuleDeviceType.MINI && f?.BaseType == format.BaseType);
                            if (targetFormat == null)
                            {
                                targetFormat = Formats.FirstOrDefault(f => f != null && f.DeviceType == ExpansionModuleDeviceType.MINI);
                            }
                        }
                        if (targetFormat != null)
                        { // 找到可兼容的类型会转换到可用的类型
                            // Goes through the ModuleType setter, so the locks, notifications,
                            // index clamping and MaintainIndexs all run.
                            this.ModuleType = targetFormat;
                        }
                    }
                    else if (format.DeviceType != ExpansionModuleDeviceType.EXPANSION
                             && device.IsMini == false)
                    { // 当前扩展模块不属于大型扩展模块，但所选机型是大型系列
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AllowdModuleTypes"));
                        targetFormat = Formats.FirstOrDefault(f => f != null && f.DeviceType == ExpansionModuleDeviceType.EXPANSION && f?.BaseType == format.BaseType);
                        if (targetFormat == null)
                        {
                            targetFormat = Formats.FirstOrDefault(f => f != null && f.DeviceType == ExpansionModuleDeviceType.EXPANSION);
                        }
                        if (targetFormat != null)
                        { // 找到可兼容的类型会转换到可用的类型
                            // As above, the setter refreshes every dependent property; a format
                            // already in the right family is left unchanged.
                            this.ModuleType = targetFormat;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 监听模拟量输入参数的属性更改事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAIParamsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the selected channel's changes are re-raised, because the AI_* properties show
            // that channel only. Changes on other channels, and property names not listed here,
            // raise nothing.
            if (sender == this.AI_SelectedItem)
            {
                switch (e.PropertyName)
                {
                    case "IsEnabled":
                        // AI_IsModeEnabled depends on the channel's enabled flag, so it is raised
                        // together with AI_IsEnabled.
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_IsEnabled"));
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_IsModeEnabled"));
                        break;
                    case "IsFixed":
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_IsFixed"));
                        break;
                    case "ModeIndex":
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_ModeIndex"));
                        break;
                    case "SampleNumberIndex":
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_SampleNumberIndex"));
                        break;
                    case "DigitRangeLow":
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_DigitRangeLow"));
                        break;
                    case "DigitRangeHigh":
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AI_DigitRangeHigh"));
                        break;
                }
            }
        }
        /// <summary>
        /// 监听模拟量输出参数的属性更改事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAOParamsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Like the AI handler, this re-raises changes only for the selected AO channel and
            // only for the four names listed.
            if (sender == this.AO_SelectedItem)
            {
                switch (e.PropertyName)
                {
                    case "IsEnabled":
                        // Only AO_IsEnabled is raised here; AO_IsModeEnabled is refreshed by
                        // AO_Unlock or by the AO_IsModeReg setter.
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_IsEnabled"));
                        break;
                    case "ModeIndex":
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_ModeIndex"));
                        break;
                    case "DigitRangeLow":
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_DigitRangeLow"));
                        break;
                    case "DigitRangeHigh":
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AO_DigitRangeHigh"));
                        break;
                }
            }
        }

        #endregion

        #endregion
    }
}
