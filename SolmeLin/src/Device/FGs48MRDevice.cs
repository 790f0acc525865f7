/*
 * Adds no members; both constructors forward unchanged to FGs64MRDevice.
 */
using System.Windows;
using SolmeLin.Device;

namespace SolmeLin.Device
{
    class FGs48MRDevice : FGs64MRDevice
    {
    	public FGs48MRDevice():base()
    	{
    	}
    	
    	public FGs48MRDevice(PLCType type) : base(type)
		{
		}
    }
}
