/*
 * Supplies a device whose every range spans 0 to int.MaxValue. Every range property returns the
 * same _BroadRange object, the reported width is 32 bits, and the type is FGs_16MR_A.
 */
using System;
using SolmeLin.Utility;

namespace SolmeLin.Device
{
    public class BroadDevice : PLCDevice
    {
        /// <summary>
        /// A single instance shared by all range properties, so every register kind gets the
        /// identical 0 to int.MaxValue limit.
        /// </summary>
        protected IntRange _BroadRange = new IntRange(0, 2147483647);
        public override int BitNumber { get { return 32; } }
        public override IntRange AIRange { get { return _BroadRange; } }
        public override IntRange AORange { get { return _BroadRange; } }
        public override IntRange CRange { get { return _BroadRange; } }
        public override IntRange CVRange { get { return _BroadRange; } }
        public override String DeviceName { get { return "BroadDevice"; } }
        public override IntRange DRange { get { return _BroadRange; } }
        public override IntRange MRange { get { return _BroadRange; } }
        public override IntRange SRange { get { return _BroadRange; } }
        public override IntRange TRange { get { return _BroadRange; } }
        public override IntRange TVRange { get { return _BroadRange; } }
        public override IntRange VRange { get { return _BroadRange; } }
        public override IntRange XRange { get { return _BroadRange; } }
        public override IntRange YRange { get { return _BroadRange; } }
        public override IntRange ZRange { get { return _BroadRange; } }
        public override IntRange CV16Range { get { return _BroadRange; } }
        public override IntRange CV32Range { get { return _BroadRange; } }
        public override IntRange PulseRange { get { return _BroadRange; } }
        public override IntRange EXRange { get { return _BroadRange; } }
        public override IntRange EYRange { get { return _BroadRange; } }
        /// <summary>
        /// Only the address limits are widened. Type, and the IsMini result derived from it, report
        /// the FGs_16MR_A model, and ItrpRange keeps the base 0 to 14 range.
        /// </summary>
        public override PLCType Type { get { return PLCType.FGs_16MR_A; } }
        public override IntRange EAIRange { get { return _BroadRange; } }
        public override IntRange EAORange { get { return _BroadRange; } }
        
    }
}
