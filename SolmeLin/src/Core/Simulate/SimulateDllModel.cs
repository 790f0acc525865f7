using System;
using System.Runtime.InteropServices;

namespace SolmeLin.Core.Simulate
{
    /// <summary>
    /// 仿真引擎（原生库simu：Windows下为simu.dll，Mono下为libsimu.so）的调用封装：
    /// 仿真PLC的寄存器（按软元件名访问，如"D100"、"M5"、"TV3"）和两个仿真串口（0为232口，1为485口）的缓冲
    /// </summary>
    public static class SimulateDllModel
    {
        /// <summary>
        /// Given without an extension, so the runtime resolves simu.dll on Windows and libsimu.so
        /// under Mono.
        /// </summary>
        private const string DllName = "simu";
        /// <summary>
        /// 一次从串口读出的最多字节数（引擎的串口缓冲大小）
        /// </summary>
        public const int COMBufferSize = 4096;

        #region Native
        /// <summary>
        /// Every entry point is declared Cdecl, and a mismatched convention corrupts the stack on
        /// 32-bit Windows.
        /// </summary>
        [DllImport(DllName, EntryPoint = "COM_Read", CallingConvention = CallingConvention.Cdecl)]
        private static extern int _COM_Read(int comid, byte[] data, int size);
        [DllImport(DllName, EntryPoint = "COM_SendFinish", CallingConvention = CallingConvention.Cdecl)]
        private static extern void _COM_SendFinish(int comid);
        [DllImport(DllName, EntryPoint = "COM_Write", CallingConvention = CallingConvention.Cdecl)]
        private static extern int _COM_Write(int comid, byte[] data, int len);
        [DllImport(DllName, EntryPoint = "COM_GetCOMEvent", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr _COM_GetCOMEvent(int comid);
        /// <summary>
        /// Register names are passed as ANSI strings.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetBit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int _GetBit(string name, int len, byte[] data);
        [DllImport(DllName, EntryPoint = "SetBit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int _SetBit(string name, int len, byte[] data);
        [DllImport(DllName, EntryPoint = "GetWord_Byte", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int _GetWord_Byte(string name, int len, byte[] data);
        [DllImport(DllName, EntryPoint = "SetWord_Byte", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int _SetWord_Byte(string name, int len, byte[] data);
        [DllImport(DllName, EntryPoint = "GetDoubleWord_Byte", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int _GetDoubleWord_Byte(string name, int len, byte[] data);
        [DllImport(DllName, EntryPoint = "SetDoubleWord_Byte", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int _SetDoubleWord_Byte(string name, int len, byte[] data);
        #endregion

        #region COM
        /// <summary>
        /// 串口待发送的数据（不取走，发送后调用COM_SendFinish），没有时为空数组
        /// </summary>
        public static byte[] COM_Read(int comid)
        {
            // A new buffer on each call; the size argument limits how much the engine may write.
            byte[] buff = new byte[COMBufferSize];
            int len = _COM_Read(comid, buff, buff.Length);
            // A negative return becomes an empty array instead of an error. For example, a return
            // of 5 copies the first 5 bytes.
            byte[] data = new byte[Math.Max(0, len)];
            Array.Copy(buff, data, data.Length);
            return data;
        }

        /// <summary>
        /// COM_Read读出的数据已经发送，清空发送缓冲
        /// </summary>
        public static void COM_SendFinish(int comid)
        {
            _COM_SendFinish(comid);
        }

        /// <summary>
        /// 串口收到数据，返回放入接收缓冲的字节数
        /// </summary>
        public static int COM_Write(int comid, byte[] data)
        {
            // data must not be null, and its full length is passed as the length.
            return _COM_Write(comid, data, data.Length);
        }

        /// <summary>
        /// 串口的事件句柄：收到数据时置位
        /// </summary>
        public static IntPtr COM_GetCOMEvent(int comid)
        {
            return _COM_GetCOMEvent(comid);
        }
        #endregion

        #region Registers
        /// <summary>
        /// 读len个位，每位一个字节（0或1）；返回0为成功，-1为软元件名或范围无效
        /// </summary>
        public static int GetBit(string name, int len, byte[] data)
        {
            // Check runs first, so a null or short buffer returns -1 without calling the engine.
            return Check(data, len) ? _GetBit(name, len, data) : -1;
        }

        public static int SetBit(string name, int len, byte[] data)
        {
            return Check(data, len) ? _SetBit(name, len, data) : -1;
        }

        /// <summary>
        /// 读len个字，每字两个字节（低字节在前）
        /// </summary>
        public static int GetWord_Byte(string name, int len, byte[] data)
        {
            // The byte count is len * 2, so reading 3 words needs at least 6 bytes.
            return Check(data, len * 2) ? _GetWord_Byte(name, len, data) : -1;
        }

        public static int SetWord_Byte(string name, int len, byte[] data)
        {
            return Check(data, len * 2) ? _SetWord_Byte(name, len, data) : -1;
        }

        /// <summary>
        /// 读len个双字，每个双字占两个相邻的字，四个字节（低字节在前）
        /// </summary>
        public static int GetDoubleWord_Byte(string name, int len, byte[] data)
        {
            // The byte count is len * 4, so 2 double words need at least 8 bytes.
            return Check(data, len * 4) ? _GetDoubleWord_Byte(name, len, data) : -1;
        }

        public static int SetDoubleWord_Byte(string name, int len, byte[] data)
        {
            return Check(data, len * 4) ? _SetDoubleWord_Byte(name, len, data) : -1;
        }

        /// <summary>
        /// 引擎按长度读写缓冲，缓冲不足时不调用
        /// </summary>
        private static bool Check(byte[] data, int size)
        {
            // A negative size is also rejected.
            return data != null && size >= 0 && data.Length >= size;
        }
        #endregion
    }
}
