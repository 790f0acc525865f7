using System.Windows;
using SolmeLin.Device;
using SolmeLin.Utility;

namespace SolmeLin.Device
{
    /// <summary>
    /// Differs from FGs64MTDevice in its name and its pulse and interrupt ranges, which are built
    /// anew on every read.
    /// </summary>
    class FGm64MTDevice : FGs64MTDevice
    {
    	public FGm64MTDevice(PLCType _type):base(_type)
    	{
    	}

        public override string DeviceName { get { return "FGm64MT"; } }
    	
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
