/*
 * Describes a PLC model built on FGs32MTDevice that replaces its name and its M, D, pulse and
 * interrupt ranges, creating each range anew on every read.
 */
using System.Windows;
using SolmeLin.Device;
using SolmeLin.Utility;

namespace SolmeLin.Device
{
    class FGRB_C8X8TDevice : FGs32MTDevice
    {

        public FGRB_C8X8TDevice(PLCType _type)
            : base(_type)
        {
        }

        public override string DeviceName
        {
            get { return "FGRB_C8X8T"; }
        }

        /// <summary>
        /// M bounds 0 to 8256 and D bounds 0 to 8304, the same values as the matching fields in
        /// FGs32MRDevice.
        /// </summary>
        public override IntRange MRange
        {
            get { return new IntRange(0, 8256); }
        }

        public override IntRange DRange
        {
            get { return new IntRange(0, 8304); }
        }

        public override IntRange PulseRange
        {
            get { return new IntRange(0, 4); }
        }

        public override IntRange ItrpRange
        {
            get { return new IntRange(0, 48); }
        }
    }
}
