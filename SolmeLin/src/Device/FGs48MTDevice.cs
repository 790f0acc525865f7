/*
 * Takes everything from FGs64MTDevice except the pulse and interrupt ranges, built anew on each
 * read with bounds 0 to 10 and 0 to 42.
 */
using System.Windows;
using SolmeLin.Device;
using SolmeLin.Utility;

namespace SolmeLin.Device
{
    class FGs48MTDevice : FGs64MTDevice
    {
    	public FGs48MTDevice(PLCType _type):base(_type)
    	{
    	}
    	
        public override IntRange PulseRange
        {
            get { return new IntRange(0, 10); }
        }

        public override IntRange ItrpRange
        {
            get { return new IntRange(0, 42); }
        }
    }
}
