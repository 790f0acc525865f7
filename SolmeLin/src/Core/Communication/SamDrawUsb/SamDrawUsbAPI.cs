/*
 * Declares the native USB entry points, all cdecl, from a DLL named by a relative path.
 */
using System.Windows;
using System.Runtime.InteropServices;
using SolmeLin.Utility;

namespace SolmeLin.Core.Communication.SamDrawUsb
{
    public class SamDrawUsbAPI
    {
        /// <summary>
        /// SamDrawUsbDevice.Open calls Init, then Connect, with Flush before and after.
        /// </summary>
        [DllImport(@"DOWNT_BAK\downT.dll", EntryPoint = "SamdrawUsb_init", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Init();
        /// <summary>
        /// Returns an int; SamDrawUsbDevice counts only 1 as connected.
        /// </summary>
        [DllImport(@"DOWNT_BAK\downT.dll", EntryPoint = "SamdrawUsb_isconnected", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsConnected();
        [DllImport(@"DOWNT_BAK\downT.dll", EntryPoint = "SamdrawUsb_connect", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Connect();
        [DllImport(@"DOWNT_BAK\downT.dll", EntryPoint = "SamdrawUsb_disconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Disconnect();
        /// <summary>
        /// SamDrawUsbDevice reopens the link on a negative result in one mode and on -10 in the
        /// other.
        /// </summary>
        [DllImport(@"DOWNT_BAK\downT.dll", EntryPoint = "SamdrawUsb_readRaw", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Read(byte[] data, int size);
        [DllImport(@"DOWNT_BAK\downT.dll", EntryPoint = "SamdrawUsb_writeRaw", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Write(byte[] data, int size);
        [DllImport(@"DOWNT_BAK\downT.dll", EntryPoint = "SamdrawUsb_clear_outbuffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Flush();
    }
}
