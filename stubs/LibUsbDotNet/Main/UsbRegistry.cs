// Stand-in for the LibUsbDotNet library: only the members SolmeLin calls (DevicePath, SymbolicName)
// and the ids a caller needs to pick a device.
namespace LibUsbDotNet.Main
{
    /// <summary>
    /// One USB device present on the machine, as listed by UsbDevice.AllDevices.
    /// </summary>
    public class UsbRegistry
    {
        public int Vid { get; private set; }
        public int Pid { get; private set; }
        /// <summary>System path of the device (Windows: instance path; Linux: its sysfs folder).</summary>
        public string DevicePath { get; private set; }
        /// <summary>Name that identifies the device node (Windows: USB\VID_xxxx&amp;PID_yyyy\serial; Linux: /dev/bus/usb/BBB/DDD).</summary>
        public string SymbolicName { get; private set; }

        public UsbRegistry(int vid, int pid, string devicePath, string symbolicName)
        {
            Vid = vid;
            Pid = pid;
            DevicePath = devicePath;
            SymbolicName = symbolicName;
        }
    }
}
