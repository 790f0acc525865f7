/*
 * Describes a PLC model that takes everything from FGs32MTDevice except its name and its pulse and
 * interrupt ranges.
 */
using System.Windows;
using SolmeLin.Device;
using SolmeLin.Utility;

namespace SolmeLin.Device
{
    class FGRB_C8X6RDevice : FGs32MTDevice
    {

        public FGRB_C8X6RDevice(PLCType _type)
            : base(_type)
        {
        }

        public override string DeviceName
        {
            get { return "FGRB_C8X6R"; }
        }

        /// <summary>
        /// Each read returns a new IntRange object.
        /// </summary>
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
