/*
 * Holds the settings of one analog input channel and lets a bound view follow them through
 * PropertyChanged. The owning AIOAnalogParams supplies the device, and the device type and the
 * channel's id decide which AIOAnalogMode list applies. Mode and sample tick are stored as
 * positions in those lists. Save and Load(header) pack the fields into a binary header and back,
 * while Load(that) copies another channel through the setters so every change is announced. Modes
 * reads parent on each call, so parent must be set whenever the mode list, the constructor or the
 * header Load is used.
 */
using SolmeLin.Core.Files;
using SolmeLin.Device;
using SolmeLin.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SolmeLin.Core.Models
{
    public class AIOAnalogInputParams : INotifyPropertyChanged, IDisposable
    {
        private AIOAnalogParams parent;
        public AIOAnalogParams Parent
        {
            set
            {
                parent = value;
                IvProp("Parent");
            }
            get
            {
                return parent;
            }
        }

        private int id;
        public int ID
        {
            get { return id; }
            set
            {
                id = value;
                IvProp("ID");
            }
        }

        private bool isenabled;
        public bool IsEnabled
        {
            get { return isenabled; }
            set
            {
                isenabled = value;
                IvProp("IsEnabled");
                // IsModeEnabled is derived from this flag, so a control bound to it is refreshed
                // too.
                IvProp("IsModeEnabled");
            }
        }

        /// <summary>
        /// True only when the channel is on and no mode register is used; for example IsEnabled
        /// true with IsModeReg true gives false. It has no field, so both setters it depends on
        /// announce it.
        /// </summary>
        public bool IsModeEnabled
        {
            get
            {
                return IsEnabled && !IsModeReg;
            }
        }

        private int digit0;
        public int Digit0
        {
            get { return digit0; }
            set
            {
                digit0 = value;
                IvProp("Digit0");
            }
        }

        private int digit1;
        public int Digit1
        {
            get { return digit1; }
            set
            {
                digit1 = value;
                IvProp("Digit1");
            }
        }

        private AIOAnalogMode mode;
        public AIOAnalogMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                IvProp("Mode");
                // IsDigit and IsTemperature are computed from Mode, so they are announced with it.
                IvProp("IsDigit");
                IvProp("IsTemperature");
            }
        }

        private AIOAnalogSampleTick tick;
        public AIOAnalogSampleTick Tick
        {
            get { return tick; }
            set
            {
                tick = value;
                IvProp("Tick");
            }
        }

        private bool isfixed;
        public bool IsFixed
        {
            get { return isfixed; }
            set
            {
                isfixed = value;
                IvProp("IsFixed");
            }
        }

        private int doffset;
        public int DOffset
        {
            get { return doffset; }
            set
            {
                doffset = value;
                IvProp("DOffset");
            }
        }

        private bool ismodereg;
        public bool IsModeReg
        {
            get { return ismodereg; }
            set
            {
                ismodereg = value;
                IvProp("IsModeReg");
                IvProp("IsModeEnabled");
            }
        }

        private int modereg;
        public int ModeReg
        {
            get { return modereg; }
            set
            {
                modereg = value;
                IvProp("ModeReg");
            }
        }

        /// <summary>
        /// Picks the list whose positions give meaning to bMode and to the XML Mode attribute. Each
        /// listed XC type uses List_AI_G43_G50 for every channel. Other types, or a null Device,
        /// split by id: channels 0 to 3 get the voltage and current list, and 4 upward get PT100,
        /// NI120, K_Hot and T_Hot. Example: id 5 on a type outside the list reads index 1 as NI120.
        /// </summary>
        public IList<AIOAnalogMode> Modes
        {
            get
            {
                switch (parent.Device?.Type?.Type)
                {
                    case EnumPLCType.XC1:
                    case EnumPLCType.XC1E:
                    case EnumPLCType.XC1EC:
                    case EnumPLCType.XC1EP:
                    case EnumPLCType.XC2:
                    case EnumPLCType.XCM:
                    case EnumPLCType.XCE:
                        return AIOAnalogMode.List_AI_G43_G50;
                }
                if (id >= 4)
                {
                    return AIOAnalogMode.List_AI_G70_4_7;
                }
                else
                {
                    return AIOAnalogMode.List_AI_G70_0_3;
                }
            }
        }

        /// <summary>
        /// Makes the same choice as Modes, except that channels 4 and up get List_AI_G70_4_7_ID,
        /// which holds the same four modes in the same order as a separate list.
        /// </summary>
        public IList<AIOAnalogMode> ModeWithIDs
        {
            get
            {
                switch (parent.Device?.Type?.Type)
                {
                    case EnumPLCType.XC1:
                    case EnumPLCType.XC1E:
                    case EnumPLCType.XC1EC:
                    case EnumPLCType.XC1EP:
                    case EnumPLCType.XC2:
                    case EnumPLCType.XCM:
                    case EnumPLCType.XCE:
                        return AIOAnalogMode.List_AI_G43_G50;
                }
                if (id >= 4)
                {
                    return AIOAnalogMode.List_AI_G70_4_7_ID;
                }
                else
                {
                    return AIOAnalogMode.List_AI_G70_0_3;
                }
            }
        }

        public IList<AIOAnalogSampleTick> Ticks
        {
            get
            {
                return AIOAnalogSampleTick.List;
            }
        }

        /// <summary>
        /// True for the three voltage and current modes; a temperature mode or a null Mode gives
        /// false.
        /// </summary>
        public bool IsDigit
        {
            get
            {
                switch (Mode?.E)
                {
                    case Enum_AIOAnalogMode._0_5_V:
                    case Enum_AIOAnalogMode._4_20_mA:
                    case Enum_AIOAnalogMode._0_10_V:
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Always the opposite of IsDigit, so a null Mode counts as temperature.
        /// </summary>
        public bool IsTemperature
        {
            get
            {
                return !IsDigit;
            }
        }

        /// <summary>
        /// Fields are set directly, so nothing is announced during construction. Digit0 0 and
        /// Digit1 65535 span the full ushort range that Save writes. Mode and tick start as the
        /// first entry of their lists: for id 6 on a type outside the XC list that is PT100, and
        /// the tick is Tick4.
        /// </summary>
        public AIOAnalogInputParams(AIOAnalogParams _parent, int _id)
        {
            parent = _parent;
            id = _id;
            isenabled = false;
            digit0 = 0;
            digit1 = 65535;
            isfixed = false;
            doffset = 1000;
            mode = Modes.FirstOrDefault();
            tick = Ticks.FirstOrDefault();
            ismodereg = false;
            modereg = 1002;
        }

        /// <summary>
        /// Only references are dropped, and PropertyChanged subscribers stay attached. Since Modes
        /// and Load read parent, neither can be used afterwards.
        /// </summary>
        public void Dispose()
        {
            parent = null;
            mode = null;
            tick = null;
        }

        /// <summary>
        /// Example: id 3 gives "AI3".
        /// </summary>
        public override string ToString()
        {
            return string.Format("AI{0}", id);
        }

        /// <summary>
        /// bIsEnabled packs two flags, bit 0 for enabled and bit 1 for fixed, so an enabled fixed
        /// channel writes 3.
        /// </summary>
        public void Save(AIOAnalogInputParamsHeader header)
        {
            header.bIsEnabled = (byte)(isenabled ? 1 : 0);
            header.bIsEnabled |= (byte)(isfixed ? 2 : 0);
            // Positions follow the current Modes and Ticks lists. A value not in its list gives
            // IndexOf -1, which the byte cast stores as 255, and Load turns 255 back into null
            // because it is out of range.
            header.bMode = (byte)Modes.IndexOf(Mode);
            header.bTick = (byte)Ticks.IndexOf(Tick);
            // The ushort cast keeps only the low 16 bits, so only values from 0 to 65535 survive a
            // round trip.
            header.wDigit0 = (ushort)digit0;
            header.wDigit1 = (ushort)digit1;
            header.dwDOffset = doffset;
            // Only the extended header type has the mode register fields; a plain header gets
            // neither.
            if (header is AIOAnalogInputParamsHeader_2_3_17)
            {
                AIOAnalogInputParamsHeader_2_3_17 header_2_3_17 = (AIOAnalogInputParamsHeader_2_3_17)header;
                header_2_3_17.dwIsUsedModeReg = ismodereg ? 1 : 0;
                header_2_3_17.dwModeReg = modereg;
            }
        }

        /// <summary>
        /// Enabled, fixed, digits and offset go straight to fields without notifications, while
        /// Mode and Tick go through their setters and are announced. An index outside the current
        /// list gives null.
        /// </summary>
        public void Load(AIOAnalogInputParamsHeader header)
        {
            isenabled = (header.bIsEnabled & 1) != 0;
            isfixed = (header.bIsEnabled & 2) != 0;
            digit0 = header.wDigit0;
            digit1 = header.wDigit1;
            doffset = header.dwDOffset;
            int idmode = header.bMode;
            int idtick = header.bTick;
            TempDebugger.WriteLine(string.Format("idmode={0}", idmode));
            Mode = idmode >= 0 && idmode < Modes.Count() ? Modes[idmode] : null;
            Tick = idtick >= 0 && idtick < Ticks.Count() ? Ticks[idtick] : null;
            TempDebugger.WriteLine(string.Format("Mode={0}", Mode));
            // A plain header has no mode register fields, so ismodereg and modereg keep their
            // current values.
            if (header is AIOAnalogInputParamsHeader_2_3_17)
            {
                var newheader = (AIOAnalogInputParamsHeader_2_3_17)header;
                ismodereg = newheader.dwIsUsedModeReg > 0;
                modereg = newheader.dwModeReg;
            }
            else
            {
                // For a plain header on a type outside the XC list, stored mode indexes of
                // channels 4 and up are moved one place up, except 0. Example: stored 1 becomes 2
                // and reads K_Hot, stored 2 reads T_Hot, 0 stays PT100, and stored 3 becomes 4,
                // which is past the end and gives null. In that case Mode is set and announced
                // twice.
                switch (parent.Device?.Type?.Type)
                {
                    case EnumPLCType.XC1:
                    case EnumPLCType.XC1E:
                    case EnumPLCType.XC1EC:
                    case EnumPLCType.XC1EP:
                    case EnumPLCType.XC2:
                    case EnumPLCType.XCM:
                    case EnumPLCType.XCE:
                        break;
                    default:
                        if (id >= 4 && idmode >= 1)
                        {
                            idmode = idmode + 1;
                            Mode = idmode >= 0 && idmode < Modes.Count() ? Modes[idmode] : null;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Copies through the setters so each property is announced. Parent is not copied, and Mode
        /// and Tick refer to the same shared instances as the source.
        /// </summary>
        public void Load(AIOAnalogInputParams that)
        {
            ID = that.ID;
            IsEnabled = that.IsEnabled;
            IsFixed = that.IsFixed;
            Digit0 = that.Digit0;
            Digit1 = that.Digit1;
            DOffset = that.DOffset;
            Mode = that.Mode;
            Tick = that.Tick;

            IsModeReg = that.IsModeReg;
            ModeReg = that.ModeReg;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// AIOAnalogParams calls this to announce Modes for the channel when the device changes.
        /// </summary>
        public void IvProp(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
