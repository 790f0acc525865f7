/*
 * Holds the address ranges of a 16-bit controller model and a family of model classes that inherit
 * them, changing little beyond product series. FGs16MTDevice keeps each range in its own
 * per-instance field and returns it through the abstract range properties of PLCDevice, whose
 * GetRange picks among them by address base. The PLCType given to a constructor is stored once and
 * supplies both Type and DeviceName. Subclasses pass that type up and report the FBs series, and
 * SK_GC070_32MAADevice also widens the pulse range through its property.
 */
using System;
using SolmeLin.Utility;
namespace SolmeLin.Device
{
    /// <summary>
    /// Same range values as FGs16MRDevice but a separate class; changing one does not change the
    /// other.
    /// </summary>
    class FGs16MTDevice : PLCDevice
    {
        /// <summary>
        /// Assigned only by the constructor that takes a type; it stays null after the
        /// parameterless constructor.
        /// </summary>
        private PLCType _type;
        #region RangeDefination
        /// <summary>
        /// Fields are protected and writable, and each instance creates its own IntRange objects,
        /// so changing one device object's range does not reach another.
        /// </summary>
        protected IntRange _AIRange = new IntRange(0, 32);
        protected IntRange _AORange = new IntRange(0, 32);
        protected IntRange _CRange = new IntRange(0, 256);
        /// <summary>
        /// CV16Range and CV32Range meet at 200 and together span the same 0 and 256 bounds as
        /// CVRange.
        /// </summary>
        protected IntRange _CV16Range = new IntRange(0, 200);
        protected IntRange _CV32Range = new IntRange(200, 256);
        protected IntRange _CVRange = new IntRange(0, 256);
        protected IntRange _DRange = new IntRange(0, 8304);
        protected IntRange _MRange = new IntRange(0, 8256);
        protected IntRange _SRange = new IntRange(0, 1000);
        protected IntRange _TRange = new IntRange(0, 384);
        protected IntRange _TVRange = new IntRange(0, 384);
        protected IntRange _VRange = new IntRange(0, 8);
        protected IntRange _XRange = new IntRange(0, 64);
        protected IntRange _YRange = new IntRange(0, 64);
        protected IntRange _ZRange = new IntRange(0, 8);
        protected IntRange _PulseRange = new IntRange(0, 2);
        /// <summary>
        /// Expansion ranges start at 512 rather than 0; PLCDevice.GetRange returns EXRange or
        /// EYRange for X and Y offsets of 128 and up, so an offset such as 600 is checked against
        /// these bounds.
        /// </summary>
        protected IntRange _EXRange = new IntRange(512, 1536);
        protected IntRange _EYRange = new IntRange(512, 1536);
        /// <summary>
        /// Their bounds of 100 to 260 do not overlap the 0 to 32 of AIRange and AORange.
        /// </summary>
        protected IntRange _EAIRange = new IntRange(100, 260);
        protected IntRange _EAORange = new IntRange(100, 260);
        #endregion

        /// <summary>
        /// Leaves _type null, so Type returns null and DeviceName falls back to the fixed name
        /// FGs16MT.
        /// </summary>
        public FGs16MTDevice()
        {
        }
        public FGs16MTDevice(PLCType type)
        {
            _type = type;
        }
        /// <summary>
        /// None of the subclasses here overrides it, so each reports 16.
        /// </summary>
        public override int BitNumber { get { return 16; } }
        public override IntRange AIRange { get { return _AIRange; } }
        public override IntRange AORange { get { return _AORange; } }
        public override IntRange CRange { get { return _CRange; } }
        public override IntRange CV16Range { get { return _CV16Range; } }
        public override IntRange CV32Range { get { return _CV32Range; } }
        public override IntRange CVRange { get { return _CVRange; } }
        public override String DeviceName { get { return _type?.Name ?? "FGs16MT"; } }
        public override IntRange DRange { get { return _DRange; } }
        public override IntRange MRange { get { return _MRange; } }
        public override IntRange SRange { get { return _SRange; } }
        public override IntRange TRange { get { return _TRange; } }
        public override IntRange TVRange { get { return _TVRange; } }
        /// <summary>
        /// Overrides the PLCDevice default of PLCType.FGs_16MR_A, so these classes report only the
        /// type given to the constructor.
        /// </summary>
        public override PLCType Type { get { return _type; } }
        public override IntRange VRange { get { return _VRange; } }
        public override IntRange XRange { get { return _XRange; } }
        public override IntRange YRange { get { return _YRange; } }
        public override IntRange ZRange { get { return _ZRange; } }
        public override IntRange PulseRange { get { return _PulseRange; } }
        public override IntRange EXRange { get { return _EXRange; } }
        public override IntRange EYRange { get { return _EYRange; } }
        public override IntRange EAIRange { get { return _EAIRange; } }
        public override IntRange EAORange { get { return _EAORange; } }
    }

    /// <summary>
    /// The GC models reuse the 16MT ranges and differ in product series; each reports the name of
    /// its model (PLCType) as DeviceName.
    /// </summary>
    class EA_GC043_16MDevice : FGs16MTDevice
    {
        public EA_GC043_16MDevice()
        {
        }
        public EA_GC043_16MDevice(PLCType type) : base(type) { }
        /// <summary>
        /// Replaces the FGs series that PLCDevice reports and that FGs16MTDevice keeps.
        /// </summary>
        public override EnumSeries ProductSeries
        {
            get { return EnumSeries.FBs; }
        }
    }
    class EA_GC043_16MAIDevice : FGs16MTDevice
    {
        public EA_GC043_16MAIDevice()
        {
        }
        public EA_GC043_16MAIDevice(PLCType type) : base(type) { }
        public override EnumSeries ProductSeries
        {
            get { return EnumSeries.FBs; }
        }
    }
    class EA_GC043_16M4AIDevice : FGs16MTDevice
    {
        public EA_GC043_16M4AIDevice()
        {
        }
        public EA_GC043_16M4AIDevice(PLCType type) : base(type) { }
        public override EnumSeries ProductSeries
        {
            get { return EnumSeries.FBs; }
        }
    }
    /// <summary>
    /// Named as a 32-point model, yet it keeps the 16MT X/Y range of 0–64.
    /// </summary>
    class EA_GC050_32MAIDevice : FGs16MTDevice
    {
        public EA_GC050_32MAIDevice()
        {
        }
        public EA_GC050_32MAIDevice(PLCType type) : base(type) { }
        public override EnumSeries ProductSeries
        {
            get { return EnumSeries.FBs; }
        }
    }

    class EA_GC070_24MDevice : FGs16MTDevice
    {
        public EA_GC070_24MDevice()
        {
        }
        public EA_GC070_24MDevice(PLCType type) : base(type) { }
        public override EnumSeries ProductSeries
        {
            get { return EnumSeries.FBs; }
        }
    }
    class EA_GC070_24MAADevice : FGs16MTDevice
    {
        public EA_GC070_24MAADevice()
        {
        }
        public EA_GC070_24MAADevice(PLCType type) : base(type) { }
        public override EnumSeries ProductSeries
        {
            get { return EnumSeries.FBs; }
        }
    }
    class EA_GC070_24MAIDevice : FGs16MTDevice
    {
        public EA_GC070_24MAIDevice()
        {
        }
        public EA_GC070_24MAIDevice(PLCType type) : base(type) { }
        public override EnumSeries ProductSeries
        {
            get { return EnumSeries.FBs; }
        }
    }
    class EA_GC070_32MAADevice : FGs16MTDevice
    {
        public EA_GC070_32MAADevice()
        {
        }
        public EA_GC070_32MAADevice(PLCType type) : base(type) { }
        public override EnumSeries ProductSeries
        {
            get { return EnumSeries.FBs; }
        }
    }
    /// <summary>
    /// Only this model widens the pulse range, from 0–2 to 0–4; a new object is made on every read.
    /// </summary>
    class SK_GC070_32MAADevice : EA_GC070_32MAADevice
    {
        public SK_GC070_32MAADevice()
        {
        }
        public SK_GC070_32MAADevice(PLCType type) : base(type) { }
        /// <summary>
        /// Returns the same FBs value EA_GC070_32MAADevice already gives.
        /// </summary>
        public override EnumSeries ProductSeries
        {
            get { return EnumSeries.FBs; }
        }
        public override IntRange PulseRange
        {
            get
            {
                // Only the property changes; the inherited _PulseRange field still holds 0 to 2,
                // so code reading the field directly sees the narrower range.
                return new IntRange(0, 4);
            }
        }
    }
}
