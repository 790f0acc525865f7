/*
 * Holds the per-channel settings of an expansion module's analog inputs and outputs, and describes
 * each kind of module with the register ranges it occupies. ExpansionUnitAIParams and
 * ExpansionUnitAOParams raise PropertyChanged from their setters so bound views refresh. They move
 * settings to and from header objects: subclass checks decide which extra fields are written or
 * read. Clone and Load(that) copy settings between instances without raising events. Compare
 * appends a labelled pair for each differing setting. ExpansionUnitModuleFormat is fixed at
 * construction apart from Name, and UsedRegisterInfo formats the address range a module uses for a
 * given module id.
 */
using SolmeLin.Core.Files;
using SolmeLin.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

namespace SolmeLin.Core.Models {
    public class ExpansionUnitAIParams : INotifyPropertyChanged {
        /// <summary>
        /// ModeIndex holds a position in this list, or in ModeTCNames when parent.IsTC is true. All
        /// AI channels share this one static array.
        /// </summary>
        private static readonly string[] ModeNames = { "0-5V", "4-20mA", "0-10V" };
        /// <summary>
        /// SampleNumberItems chooses between this list and the next one. Both lists have four
        /// entries, so a SampleNumberIndex from 0 to 3 is valid in either.
        /// </summary>
        private static readonly string[] SampleNumberNames = { "30ms/ch,4", "60ms/ch,8", "120ms/ch,16", "250ms/ch,32" };
        private static readonly string[] SampleNumberNames_AIAO = { "4", "8", "16", "32" };
        /// <summary>
        /// A new array is built on every read. It has five entries where ModeNames has three, so
        /// the same ModeIndex can be valid in one list and out of range in the other.
        /// </summary>
        private static string[] ModeTCNames {
            get {
                return new string[] {
                    "K型热电偶",
                    "PT100",
                    "T型热电偶",
                    "NI120",
                    "J型热电偶"
                };
            }
        }
        /// <summary>
        /// Starts as an empty delegate so the setters can invoke it with no null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        private ExpansionUnitModuleParams parent;
        private ExpansionModuleAIType type;
        private bool isenabled;
        private bool isfixed;
        private Int32 modeindex;
        private Int32 samplenumberindex;
        private Int32 samplevalue;
        private Boolean isusedmodeindexregister;
        private Int32 modeindexregister;
        private Int32 digitrangelow;
        private Int32 digitrangehigh;
        /// <summary>
        /// A new channel starts disabled and not fixed, at the first mode and sample entries, with
        /// sample value 1000, digit range 0 to 0x7FFF (32767), and register use off with register
        /// 1002.
        /// </summary>
        public ExpansionUnitAIParams(ExpansionUnitModuleParams _parent, ExpansionModuleAIType _type) {
            parent = _parent;
            type = _type;
            isenabled = false;
            isfixed = false;
            modeindex = 0;
            samplenumberindex = 0;
            samplevalue = 1000;
            digitrangelow = 0;
            digitrangehigh = 0x7FFF;
            isusedmodeindexregister = false;
            modeindexregister = 1002;
        }
        public ExpansionUnitModuleParams Parent {
            get { return parent; }
        }
        public ExpansionModuleAIType Type {
            get { return type; }
        }
        /// <summary>
        /// Every value of the enum, in declaration order, for use as a selection list.
        /// </summary>
        public ExpansionModuleAIType[] AllTypes {
            get { return (ExpansionModuleAIType[])Enum.GetValues(typeof(ExpansionModuleAIType)); }
        }
        public Boolean IsEnabled {
            get { return isenabled; }
            // Any assignment, even one that repeats the current value, also clears IsFixed, so
            // both PropertyChanged events fire.
            set {
                isenabled = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsEnabled"));
                IsFixed = false;
            }
        }
        public Boolean IsFixed {
            get { return isfixed; }
            set {
                isfixed = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsFixed"));
            }
        }
        public Int32 ModeIndex {
            get { return modeindex; }
            set {
                modeindex = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ModeIndex"));
            }
        }
        /// <summary>
        /// The list depends on parent.IsTC at the moment of the read. A stored ModeIndex is not
        /// remapped when that flag changes.
        /// </summary>
        public String[] ModeItems {
            get {
                if(!parent.IsTC)
                    return ModeNames;
                else
                    return ModeTCNames;
            }
        }
        public Int32 SampleNumberIndex {
            get { return samplenumberindex; }
            set {
                samplenumberindex = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SampleNumberIndex"));
            }
        }
        public String[] SampleNumberItems {
            // This reads as: base type AI_AO_COMBINED or TC gives SampleNumberNames, and any other
            // base type gives SampleNumberNames_AIAO. With a null ModuleType, both != tests are
            // true, the negation is false, and the second list is returned.
            get { return (!(parent.ModuleType?.BaseType != ExpansionModuleBaseType.AI_AO_COMBINED && parent.ModuleType?.BaseType != ExpansionModuleBaseType.TC)) ? SampleNumberNames : SampleNumberNames_AIAO; }
        }
        public Int32 SampleValue {
            get { return samplevalue; }
            set {
                samplevalue = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SampleValue"));
            }
        }
        public Boolean IsUseModeIndexRegister {
            get { return isusedmodeindexregister; }
            set {
                isusedmodeindexregister = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsUseModeIndexRegister"));
            }
        }
        public Int32 ModeIndexRegister {
            get { return modeindexregister; }
            set {
                modeindexregister = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ModeIndexRegister"));
            }
        }
        public Int32 DigitRangeLow {
            get { return digitrangelow; }
            set {
                digitrangelow = value;
                PropertyChanged(this, new PropertyChangedEventArgs("DigitRangeLow"));
            }
        }
        public Int32 DigitRangeHigh {
            get { return digitrangehigh; }
            set {
                digitrangehigh = value;
                PropertyChanged(this, new PropertyChangedEventArgs("DigitRangeHigh"));
            }
        }
        /// <summary>
        /// Values are narrowed by casts. Mode and sample indexes keep one byte, and the range keeps
        /// 16 bits, so a low of 70000 is stored as 4464. The two subclass tests are independent, so
        /// a header matching both types gets both sets of extra fields.
        /// </summary>
        public void Save(ExpansionUnitAIHeader header) {
            header.bIsEnabled = (Byte)(isenabled ? 0x01 : 0x00);
            header.bIsEnabled |= (Byte)(isfixed ? 0x02 : 0x00);
            header.bModeIndex = (Byte)modeindex;
            header.bSampleNumberIndex = (Byte)samplenumberindex;
            header.wDigitRangeLow = (UInt16)digitrangelow;
            header.wDigitRangeHigh = (UInt16)digitrangehigh;
            if(header is ExpansionUnitAIHeader_2_2_66) {
                ((ExpansionUnitAIHeader_2_2_66)header).dwSampleValue = samplevalue;
            }
            if(header is ExpansionUnitAIHeader_2_3_16) {
                ExpansionUnitAIHeader_2_3_16 h = (ExpansionUnitAIHeader_2_3_16)header;
                h.dwIsUsedModeReg = (Int32)(isusedmodeindexregister ? 1 : 0);
                h.dwModeReg = modeindexregister;
            }
        }
        public void Load(ExpansionUnitAIHeader header) {
            // Bit 0 is enabled and bit 1 is fixed, as Save packs them.
            isenabled = (header.bIsEnabled & 0x01) > 0;
            isfixed = (header.bIsEnabled & 0x02) > 0;
            // Only these fields come from the base header. Sample value and register settings
            // change only when the header is a matching subclass; otherwise they keep their
            // current values.
            modeindex = header.bModeIndex;
            samplenumberindex = header.bSampleNumberIndex;
            digitrangelow = header.wDigitRangeLow;
            digitrangehigh = header.wDigitRangeHigh;
            if(header is ExpansionUnitAIHeader_2_2_66) {
                ExpansionUnitAIHeader_2_2_66 h = (ExpansionUnitAIHeader_2_2_66)header;
                samplevalue = h.dwSampleValue;
            }
            if(header is ExpansionUnitAIHeader_2_3_16) {
                ExpansionUnitAIHeader_2_3_16 h = (ExpansionUnitAIHeader_2_3_16)header;
                isusedmodeindexregister = (h.dwIsUsedModeReg > 0);
                modeindexregister = h.dwModeReg;
            }
            // An inverted range, for example low 500 and high 100, becomes the full 0 to 65535.
            // That is wider than the constructor's default top of 0x7FFF.
            if(digitrangelow > digitrangehigh) {
                digitrangelow = 0;
                digitrangehigh = 65535;
            }
            // For any header except ExpansionUnitAIHeader_2_3_14, a channel whose parent base type
            // is AI_AO_COMBINED loads as fixed whatever bit 1 says. This reads parent.ModuleType,
            // so the parent needs a module type set before Load.
            if(!(header is ExpansionUnitAIHeader_2_3_14))
                if(parent.ModuleType.BaseType == ExpansionModuleBaseType.AI_AO_COMBINED)
                    isfixed = true;
        }
        /// <summary>
        /// The copy keeps this channel's Type but is attached to the parent passed in.
        /// </summary>
        public ExpansionUnitAIParams Clone(ExpansionUnitModuleParams _parent) {
            ExpansionUnitAIParams param = new ExpansionUnitAIParams(_parent, type);
            param.Load(this);
            return param;
        }
        /// <summary>
        /// Copies every setting field except parent and type. Fields are written directly, so no
        /// PropertyChanged event fires.
        /// </summary>
        public void Load(ExpansionUnitAIParams that) {
            isenabled = that.isenabled;
            isfixed = that.isfixed;
            modeindex = that.modeindex;
            samplenumberindex = that.samplenumberindex;
            samplevalue = that.samplevalue;
            digitrangelow = that.digitrangelow;
            digitrangehigh = that.digitrangehigh;
            isusedmodeindexregister = that.isusedmodeindexregister;
            modeindexregister = that.modeindexregister;
        }
        /// <summary>
        /// Labels join the module resource text, parent.ID and the channel id, giving for example
        /// "&lt;module text&gt; 3 AI2". Mode, sample count and range are compared only when both
        /// sides are enabled. Sample value and register settings are never compared. Names for both
        /// sides come from this instance's lists.
        /// </summary>
        public void Compare(ExpansionUnitAIParams that, List<CompareParamsPair> pairs, Int32 id) {
            String str = String.Format("{0} {1} AI{2}", Resources.PLC_Expansion_Module, parent.ID, id);
            if(isenabled != that.isenabled)
                pairs.Add(new CompareParamsPair(String.Format("{0} {1}", str, Resources.Enabled), isenabled.ToString(), that.isenabled.ToString()));
            if(isenabled && that.isenabled) {
                if(modeindex != that.modeindex)
                    pairs.Add(new CompareParamsPair(String.Format("{0} {1}", str, Resources.Mode), ModeItems[modeindex], ModeItems[that.modeindex]));
                if(samplenumberindex != that.samplenumberindex)
                    pairs.Add(new CompareParamsPair(String.Format("{0} {1}", str, Resources.Average_Number_Of_Samples), SampleNumberItems[samplenumberindex], SampleNumberItems[that.samplenumberindex]));
                if(digitrangelow != that.digitrangelow || digitrangehigh != that.digitrangehigh)
                    pairs.Add(new CompareParamsPair(String.Format("{0} {1}", str, Resources.Digital_Quantity_Range),
                                                String.Format("{0}~{1}", digitrangelow, digitrangehigh),
                                                String.Format("{0}~{1}", that.digitrangelow, that.digitrangehigh)));
            }
        }
    }
    /// <summary>
    /// The output counterpart of the AI channel settings. It has no fixed flag and no sampling
    /// settings.
    /// </summary>
    public class ExpansionUnitAOParams : INotifyPropertyChanged {
        /// <summary>
        /// The order differs from the AI list: index 1 is "0-10V" here but "4-20mA" for inputs. An
        /// AI ModeIndex therefore cannot be reused for an output as it stands.
        /// </summary>
        private static readonly string[] ModeNames = { "0-5V", "0-10V", "4-20mA" };
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        private ExpansionUnitModuleParams parent;
        private ExpansionModuleAOType type;
        private Boolean isenabled;
        private Int32 modeindex;

        private Int32 digitrangelow;
        private Int32 digitrangehigh;
        private Boolean isusemodeindexregister;
        private Int32 modeindexregister;
        /// <summary>
        /// Defaults match a new AI channel: disabled, first mode, range 0 to 0x7FFF, register use
        /// off with register 1002.
        /// </summary>
        public ExpansionUnitAOParams(ExpansionUnitModuleParams _parent, ExpansionModuleAOType _type) {
            parent = _parent;
            type = _type;
            isenabled = false;
            modeindex = 0;
            digitrangelow = 0;
            digitrangehigh = 0x7FFF;
            isusemodeindexregister = false;
            modeindexregister = 1002;
        }
        public ExpansionUnitModuleParams Parent {
            get { return parent; }
        }
        public ExpansionModuleAOType Type {
            get { return type; }
        }
        /// <summary>
        /// Unlike the AI setter, this changes nothing else.
        /// </summary>
        public Boolean IsEnabled {
            get { return isenabled; }
            set {
                isenabled = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsEnabled"));
            }
        }
        public Int32 ModeIndex {
            get { return modeindex; }
            set {
                modeindex = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ModeIndex"));
            }
        }
        public String[] ModeItems {
            get { return ModeNames; }
        }
        public Int32 DigitRangeLow {
            get { return digitrangelow; }
            set {
                digitrangelow = value;
                PropertyChanged(this, new PropertyChangedEventArgs("DigitRangeLow"));
            }
        }
        public Int32 DigitRangeHigh {
            get { return digitrangehigh; }
            set {
                digitrangehigh = value;
                PropertyChanged(this, new PropertyChangedEventArgs("DigitRangeHigh"));
            }
        }
        public Boolean IsUseModeIndexRegister {
            get { return isusemodeindexregister; }
            set {
                isusemodeindexregister = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsUseModeIndexRegister"));
            }
        }
        public Int32 ModeIndexRegister {
            get { return modeindexregister; }
            set {
                modeindexregister = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ModeIndexRegister"));
            }
        }
        /// <summary>
        /// Only bit 0 of bIsEnabled is set. The range is narrowed to 16 bits, as on the AI side.
        /// </summary>
        public void Save(ExpansionUnitAOHeader header) {
            header.bIsEnabled = (Byte)(isenabled ? 0x01 : 0x00);
            header.bModeIndex = (Byte)modeindex;
            header.wDigitRangeLow = (UInt16)digitrangelow;
            header.wDigitRangeHigh = (UInt16)digitrangehigh;
            if(header is ExpansionUnitAOHeader_2_3_16) {
                ExpansionUnitAOHeader_2_3_16 h = (ExpansionUnitAOHeader_2_3_16)header;
                h.dwIsUsedModeReg = (Int32)(isusemodeindexregister ? 1 : 0);
                h.dwModeReg = modeindexregister;
            }
        }
        public void Load(ExpansionUnitAOHeader header) {
            // Any nonzero byte counts as enabled, so a value with other bits set also loads as
            // enabled.
            isenabled = header.bIsEnabled > 0;
            modeindex = header.bModeIndex;
            digitrangelow = header.wDigitRangeLow;
            digitrangehigh = header.wDigitRangeHigh;
            if(header is ExpansionUnitAOHeader_2_3_16) {
                ExpansionUnitAOHeader_2_3_16 h = (ExpansionUnitAOHeader_2_3_16)header;
                isusemodeindexregister = (h.dwIsUsedModeReg > 0);
                modeindexregister = h.dwModeReg;
            }
            // An inverted range is reset to the full 0 to 65535, as for inputs.
            if(digitrangelow > digitrangehigh) {
                digitrangelow = 0;
                digitrangehigh = 65535;
            }
        }
        /// <summary>
        /// The copy keeps this output's Type, is attached to the given parent, and gets its values
        /// through Load(that).
        /// </summary>
        public ExpansionUnitAOParams Clone(ExpansionUnitModuleParams _parent) {
            ExpansionUnitAOParams param = new ExpansionUnitAOParams(_parent, type);
            param.Load(this);
            return param;
        }
        /// <summary>
        /// Copies the setting fields directly, without events. Parent and type are not copied.
        /// </summary>
        public void Load(ExpansionUnitAOParams that) {
            isenabled = that.isenabled;
            modeindex = that.modeindex;
            digitrangelow = that.digitrangelow;
            digitrangehigh = that.digitrangehigh;
            isusemodeindexregister = that.isusemodeindexregister;
            modeindexregister = that.modeindexregister;
        }
        /// <summary>
        /// Same rules as the AI Compare, labelled "AO" plus the id. Register settings are not
        /// compared.
        /// </summary>
        public void Compare(ExpansionUnitAOParams that, List<CompareParamsPair> pairs, Int32 id) {
            String str = String.Format("{0} {1} AO{2}", Resources.PLC_Expansion_Module, parent.ID, id);
            if(isenabled != that.isenabled)
                pairs.Add(new CompareParamsPair(String.Format("{0} {1}", str, Resources.Enabled), isenabled.ToString(), that.isenabled.ToString()));
            if(isenabled && that.isenabled) {
                if(modeindex != that.modeindex)
                    pairs.Add(new CompareParamsPair(String.Format("{0} {1}", str, Resources.Mode), ModeItems[modeindex], ModeItems[that.modeindex]));
                if(digitrangelow != that.digitrangelow || digitrangehigh != that.digitrangehigh)
                    pairs.Add(new CompareParamsPair(String.Format("{0} {1}", str, Resources.Digital_Quantity_Range),
                                                String.Format("{0}~{1}", digitrangelow, digitrangehigh),
                                                String.Format("{0}~{1}", that.digitrangelow, that.digitrangehigh)));
            }
        }
    }
    /// <summary>
    /// Describes one kind of module: its base, device and type values, whether it uses input,
    /// output and filter settings, and the register ranges it occupies.
    /// </summary>
    public class ExpansionUnitModuleFormat {
        /// <summary>
        /// One register range, given as base to end, that moves by AddressFactor for each module
        /// id.
        /// </summary>
        public class UsedRegisterInfo {
            private ValueModel.Bases usedtype;
            private Int32 addressbase;
            private Int32 addressend;
            private Int32 addressfactor;
            public UsedRegisterInfo(ValueModel.Bases _usedtype, Int32 _addressbase, Int32 _addressend, Int32 _addressfactor) {
                usedtype = _usedtype;
                addressbase = _addressbase;
                addressend = _addressend;
                addressfactor = _addressfactor;
            }
            public ValueModel.Bases UsedType {
                get { return usedtype; }
            }
            public Int32 AddressBase {
                get { return addressbase; }
            }
            public Int32 AddressEnd {
                get { return addressend; }
            }
            public Int32 AddressFactor {
                get { return addressfactor; }
            }
            /// <summary>
            /// For X and Y, ids 1 to 8 use base + id × factor. Ids 9 to 16 add 1000 and use (id −
            /// 8). Ids above 16 add 2000 and use (id − 16). Example: base 0, end 7, factor 8 gives
            /// 64 ~ 71 for id 8 and 1008 ~ 1015 for id 9, padded to four digits. Other bases use no
            /// offset and pad to three digits.
            /// </summary>
            public String ToString(Int32 id) {
                if(usedtype == ValueModel.Bases.X || usedtype == ValueModel.Bases.Y) {
                    if(id > 16)
                        return String.Format("{0}{1:d4} ~ {0}{2:d4}", ValueModel.NameOfBases[(Int32)usedtype], 2000 + addressbase + (id - 16) * addressfactor, 2000 + addressend + (id - 16) * addressfactor);
                    else if(id > 8)
                        return String.Format("{0}{1:d4} ~ {0}{2:d4}", ValueModel.NameOfBases[(Int32)usedtype], 1000 + addressbase + (id - 8) * addressfactor, 1000 + addressend + (id - 8) * addressfactor);
                    else
                        return String.Format("{0}{1:d4} ~ {0}{2:d4}", ValueModel.NameOfBases[(Int32)usedtype], addressbase + id * addressfactor, addressend + id * addressfactor);
                } else
                    return String.Format("{0}{1:d3} ~ {0}{2:d3}", ValueModel.NameOfBases[(Int32)usedtype], addressbase + id * addressfactor, addressend + id * addressfactor);
            }
        }
        private ExpansionModuleBaseType basetype;
        private ExpansionModuleDeviceType devicetype;
        private ExpansionModuleType type;
        private Boolean isinputused;
        private Boolean isoutputused;
        private Boolean isfilterused;
        private UsedRegisterInfo[] usedinfos;
        private String name;
        /// <summary>
        /// The params array is stored by reference, so later changes to the caller's array show
        /// through UsedInfos.
        /// </summary>
        public ExpansionUnitModuleFormat(ExpansionModuleBaseType _basetype, ExpansionModuleDeviceType _devicetype, ExpansionModuleType _type, Boolean _isinputused, Boolean _isoutputused, Boolean _isfilterused, params UsedRegisterInfo[] _usedinfos) {
            basetype = _basetype;
            devicetype = _devicetype;
            type = _type;
            isinputused = _isinputused;
            isoutputused = _isoutputused;
            isfilterused = _isfilterused;
            usedinfos = _usedinfos;
            name = null;
        }
        public override String ToString() {
            return Name;
        }
        public ExpansionModuleBaseType BaseType {
            get { return basetype; }
        }
        public ExpansionModuleDeviceType DeviceType {
            get { return devicetype; }
        }
        public ExpansionModuleType Type {
            get { return type; }
        }
        public Boolean IsInputUsed {
            get { return isinputused; }
        }
        public Boolean IsOutputUsed {
            get { return isoutputused; }
        }
        public Boolean IsFilterUsed {
            get { return isfilterused; }
        }
        public UsedRegisterInfo[] UsedInfos {
            get { return usedinfos; }
        }
        public String Name {
            // Until a name is set, or after null is assigned, the enum name of Type is used.
            // ToString returns this, so lists display it.
            get { return name ?? type.ToString(); }
            set { name = value; }
        }
    }
}
