/*
 * Holds the settings of one analog output channel, much like the input class but with fewer
 * fields: no fixed flag, no offset, and one mode list that depends on neither the device nor the
 * id. Changes are announced through PropertyChanged. Save and Load(header) convert to and from the
 * binary header, storing mode and tick as list positions, and Load(that) copies another channel
 * through the setters.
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
    public class AIOAnalogOutputParams : INotifyPropertyChanged, IDisposable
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
                IvProp("IsModeEnabled");
            }
        }

        /// <summary>
        /// True only when the channel is enabled and the mode register is unused; both setters it
        /// depends on announce it.
        /// </summary>
        public bool IsModeEnabled
        {
            get
            {
                return isenabled && !IsModeReg;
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

        private AIOAnalogMode mode;
        /// <summary>
        /// Only Mode is announced, since no property here is derived from it.
        /// </summary>
        public AIOAnalogMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                IvProp("Mode");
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

        /// <summary>
        /// Always List_AO_G70, so for every output index 0 is Volt0To5, 1 is Volt0To10 and 2 is
        /// Current4To20.
        /// </summary>
        public List<AIOAnalogMode> Modes
        {
            get { return AIOAnalogMode.List_AO_G70; }
        }

        public IList<AIOAnalogSampleTick> Ticks
        {
            get
            {
                return AIOAnalogSampleTick.List;
            }
        }

        /// <summary>
        /// isenabled, ismodereg and modereg are not set, so they keep the defaults false, false and
        /// 0, whereas the input class starts modereg at 1002. Mode and tick start as Volt0To5 and
        /// Tick4.
        /// </summary>
        public AIOAnalogOutputParams(AIOAnalogParams _parent, int _id)
        {
            parent = _parent;
            id = _id;
            digit0 = 0;
            digit1 = 65535;
            mode = Modes.FirstOrDefault();
            tick = Ticks.FirstOrDefault();
        }

        /// <summary>
        /// Only references are dropped; subscribers stay attached.
        /// </summary>
        public void Dispose()
        {
            parent = null;
            mode = null;
            tick = null;
        }

        public override string ToString()
        {
            return string.Format("AO{0}", id);
        }

        public void Save(AIOAnalogOutputParamsHeader header)
        {
            // Writes 1 or 0; this header has no bit for a fixed flag.
            header.bIsEnabled = (byte)(isenabled ? 1 : 0);
            // A mode or tick not in its list gives IndexOf -1, which the byte cast stores as 255,
            // and Load reads it back as null.
            header.bMode = (byte)Modes.IndexOf(Mode);
            header.bTick = (byte)Ticks.IndexOf(Tick);
            // The ushort cast keeps the low 16 bits, so only values from 0 to 65535 round-trip.
            header.wDigit0 = (ushort)digit0;
            header.wDigit1 = (ushort)digit1;
            if (header is AIOAnalogOutputParamsHeader_2_3_17)
            {
                AIOAnalogOutputParamsHeader_2_3_17 header_2_3_17 = (AIOAnalogOutputParamsHeader_2_3_17)header;
                header_2_3_17.dwIsUsedModeReg = ismodereg ? 1 : 0;
                header_2_3_17.dwModeReg = modereg;
            }
        }

        public void Load(AIOAnalogOutputParamsHeader header)
        {
            // Any nonzero byte counts as enabled, for example 3 as well as 1.
            isenabled = header.bIsEnabled > 0;
            digit0 = header.wDigit0;
            digit1 = header.wDigit1;
            int idmode = header.bMode;
            int idtick = header.bTick;
            // Out-of-range positions give null, and unlike the input Load there is no index shift
            // here.
            Mode = idmode >= 0 && idmode < Modes.Count() ? Modes[idmode] : null;
            Tick = idtick >= 0 && idtick < Ticks.Count() ? Ticks[idtick] : null;
            // With a plain header the mode register fields keep their current values.
            if (header is AIOAnalogOutputParamsHeader_2_3_17)
            {
                var newheader = (AIOAnalogOutputParamsHeader_2_3_17)header;
                ismodereg = newheader.dwIsUsedModeReg > 0;
                modereg = newheader.dwModeReg;
            }
        }

        /// <summary>
        /// Copies through the setters so each change is announced; Parent stays as it was.
        /// </summary>
        public void Load(AIOAnalogOutputParams that)
        {
            ID = that.ID;
            IsEnabled = that.IsEnabled;
            Digit0 = that.Digit0;
            Digit1 = that.Digit1;
            Mode = that.Mode;
            Tick = that.Tick;
            IsModeReg = that.IsModeReg;
            ModeReg = that.ModeReg;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void IvProp(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
