// Stand-in for the device protocol library (Norrotor.Protocol): written from SolmeLin's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Norrotor.Protocol
{
    /// <summary>
    /// USB vendor and product id of a serial port (a USB serial adapter). Name is the port name as
    /// SerialTransportManager.PORTNAMES gives it ("COM3" on Windows, "/dev/ttyUSB0" on Linux).
    /// </summary>
    public class SerialHardwareDescriptor
    {
        public string Name { get; private set; }
        public int VID { get; private set; }
        public int PID { get; private set; }

        public SerialHardwareDescriptor(string name, int vid, int pid)
        {
            Name = name;
            VID = vid;
            PID = pid;
        }

        /// <summary>
        /// Windows: the PortName entries under HKLM\SYSTEM\CurrentControlSet\Enum\USB\VID_xxxx&amp;PID_yyyy.
        /// Linux: the ttyUSB*/ttyACM* nodes under the interfaces of each device in /sys/bus/usb/devices.
        /// </summary>
        public static List<SerialHardwareDescriptor> Scan()
        {
            var list = new List<SerialHardwareDescriptor>();
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    ScanRegistry(list);
                else
                    ScanSysfs(list);
            }
            catch (Exception) { }
            return list;
        }

        private static void ScanRegistry(List<SerialHardwareDescriptor> list)
        {
            var idrx = new Regex(@"VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
            using (var usb = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB"))
            {
                if (usb == null) return;
                foreach (var idname in usb.GetSubKeyNames())
                {
                    var m = idrx.Match(idname);
                    if (!m.Success) continue;
                    using (var idkey = usb.OpenSubKey(idname))
                    {
                        foreach (var inst in idkey.GetSubKeyNames())
                        {
                            using (var pars = idkey.OpenSubKey(inst + @"\Device Parameters"))
                            {
                                if (pars?.GetValue("PortName") is string pn)
                                    list.Add(new SerialHardwareDescriptor(pn, Hex(m.Groups[1].Value), Hex(m.Groups[2].Value)));
                            }
                        }
                    }
                }
            }
        }

        private static void ScanSysfs(List<SerialHardwareDescriptor> list)
        {
            const string root = "/sys/bus/usb/devices";
            if (!Directory.Exists(root)) return;
            foreach (var dev in Directory.GetDirectories(root))
            {
                string vidf = Path.Combine(dev, "idVendor"), pidf = Path.Combine(dev, "idProduct");
                if (!File.Exists(vidf) || !File.Exists(pidf)) continue;
                int vid = Hex(File.ReadAllText(vidf).Trim()), pid = Hex(File.ReadAllText(pidf).Trim());
                // Interfaces are "bus-port:config.interface"; ftdi-like drivers put ttyUSBn there,
                // cdc-acm puts tty/ttyACMn.
                foreach (var itf in Directory.GetDirectories(dev, "*:*"))
                {
                    foreach (var sub in Directory.GetDirectories(itf, "tty*"))
                    {
                        string name = Path.GetFileName(sub);
                        if (name == "tty")
                        {
                            foreach (var node in Directory.GetDirectories(sub))
                                list.Add(new SerialHardwareDescriptor("/dev/" + Path.GetFileName(node), vid, pid));
                        }
                        else
                            list.Add(new SerialHardwareDescriptor("/dev/" + name, vid, pid));
                    }
                }
            }
        }

        private static int Hex(string s)
        {
            return int.Parse(s, NumberStyles.HexNumber);
        }
    }
}
