/*
 * Describes one fixed PLC model. Each register kind's address limits are IntRange fields created
 * once per instance. The PLCDevice overrides expose them, so the base class's GetRange lookups
 * check addresses against this model's limits. The word width reported is 16 bits, and the PLC
 * type comes from whichever constructor ran.
 */
using System;
using SolmeLin.Utility;
namespace SolmeLin.Device
{
    public class FGs16MRDevice : PLCDevice
    {
        /// <summary>
        /// Set only by the PLCType constructor. The parameterless constructor leaves it at the
        /// type's default value, which Type then returns.
        /// </summary>
        private PLCType _type;
        #region RangeDefination
        protected IntRange _AIRange = new IntRange(0, 32);
        protected IntRange _AORange = new IntRange(0, 32);
        protected IntRange _CRange = new IntRange(0, 256);
        /// <summary>
        /// CV16Range and CV32Range meet at 200 and together span the same 0 to 256 bounds as
        /// CVRange, so counter values split into a lower block and an upper block.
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
        /// Expansion I/O starts at 512, above the 64 of XRange and YRange. GetRange in PLCDevice
        /// sends X and Y offsets of 128 or more to these ranges.
        /// </summary>
        protected IntRange _EXRange = new IntRange(512, 1536);
        protected IntRange _EYRange = new IntRange(512, 1536);
        /// <summary>
        /// Used for AI and AO values whose IsExtend flag is set, in place of AIRange and AORange.
        /// </summary>
        protected IntRange _EAIRange = new IntRange(100,260);
        protected IntRange _EAORange = new IntRange(100,260);
        #endregion

        public FGs16MRDevice()
        {
        }
        public FGs16MRDevice(PLCType type)
        {
            _type = type;
        }
        public override int BitNumber { get { return 16; } }
        public override IntRange AIRange { get { return _AIRange; } }
        public override IntRange AORange { get { return _AORange; } }
        public override IntRange CRange { get { return _CRange; } }
        public override IntRange CV16Range { get { return _CV16Range; } }
        public override IntRange CV32Range { get { return _CV32Range; } }
        public override IntRange CVRange { get { return _CVRange; } }
        public override String DeviceName { get { return "FGs16MR"; } }
        public override IntRange DRange { get { return _DRange; } }
        public override IntRange MRange { get { return _MRange; } }
        public override IntRange SRange { get { return _SRange; } }
        public override IntRange TRange { get { return _TRange; } }
        public override IntRange TVRange { get { return _TVRange; } }
        public override IntRange VRange { get { return _VRange; } }
        public override IntRange XRange { get { return _XRange; } }
        public override IntRange YRange { get { return _YRange; } }
        public override IntRange ZRange { get { return _ZRange; } }
        public override IntRange PulseRange { get { return _PulseRange; } }
        public override IntRange EXRange { get { return _EXRange; } }
        public override IntRange EYRange { get { return _EYRange; } }
        public override IntRange EAIRange { get { return _EAIRange; } }
        public override IntRange EAORange { get { return _EAORange; } }
        public override PLCType Type { get { return _type; } }
    }
}
