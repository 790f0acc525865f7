// Stand-in for the LibUsbDotNet library: lists the USB devices present (UsbDevice.AllDevices).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using LibUsbDotNet.Main;
using Microsoft.Win32;

namespace LibUsbDotNet
{
    public static class UsbDevice
    {
        /// <summary>
        /// USB devices present now. Windows: HKLM\SYSTEM\CurrentControlSet\Enum\USB\VID_xxxx&amp;PID_yyyy\instance;
        /// Linux: /sys/bus/usb/devices/* that have idVendor.
        /// </summary>
        public static List<UsbRegistry> AllDevices
        {
            // Returns a plain List<UsbRegistry> in this stub, unlike LibUsbDotNet, whose
            // AllDevices is a UsbRegistryDeviceList.
            get
            {
                var list = new List<UsbRegistry>();
                try
                {
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT) ScanRegistry(list);
                    else ScanSysfs(list);
                }
                catch (Exception) { }
                return list;
            }
        }

        private static void ScanRegistry(List<UsbRegistry> list)
        {
            var idrx = new Regex(@"^VID_([0-9A-F]{4})&PID_([0-9A-F]{4})$", RegexOptions.IgnoreCase);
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
                            string path = @"USB\" + idname + @"\" + inst;
                            list.Add(new UsbRegistry(Hex(m.Groups[1].Value), Hex(m.Groups[2].Value), path, path));
                        }
                    }
                }
            }
        }

        private static void ScanSysfs(List<UsbRegistry> list)
        {
            const string root = "/sys/bus/usb/devices";
            if (!Directory.Exists(root)) return;
            foreach (var dev in Directory.GetDirectories(root))
            {
                string vidf = Path.Combine(dev, "idVendor");
                if (!File.Exists(vidf)) continue;
                int vid = Hex(File.ReadAllText(vidf).Trim());
                int pid = Hex(File.ReadAllText(Path.Combine(dev, "idProduct")).Trim());
                int bus = int.Parse(File.ReadAllText(Path.Combine(dev, "busnum")).Trim());
                int num = int.Parse(File.ReadAllText(Path.Combine(dev, "devnum")).Trim());
                list.Add(new UsbRegistry(vid, pid, dev, string.Format("/dev/bus/usb/{0:D3}/{1:D3}", bus, num)));
            }
        }

        private static int Hex(string s)
        {
            return int.Parse(s, NumberStyles.HexNumber);
        }
    }
}
