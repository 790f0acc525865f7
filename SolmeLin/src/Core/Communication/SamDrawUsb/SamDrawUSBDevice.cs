/*
 * Turns the native USB calls into a device with open, close, read and write, adding retries and
 * timeouts. Connection state is always asked of the native side, not kept here. Open and Read
 * reopen the link when it is down or a read fails. Close runs each disconnect on a task it waits
 * on for at most 200 ms. The static arrays hold fixed frames.
 */
using SolmeLin.Utility;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace SolmeLin.Core.Communication.SamDrawUsb
{
    public class SamDrawUsbDevice
    {
        private IntPtr hdusb;

        [DllImport("kernel32.dll", EntryPoint = "PeekNamedPipe", CharSet = CharSet.Ansi)]
        public static extern int PeekNamedPipe(IntPtr hFile, byte[] lpBuffer, int nBufferSize, ref int lpBytesRead, ref int lpTotalBytesAvail, ref int lpBytesLeftThisMessage);

        public SamDrawUsbDevice()
        {
            hdusb = IntPtr.Zero;
        }

        /// <summary>
        /// The raw native answer; IsConnected counts only 1 as connected.
        /// </summary>
        public int ConnectedResult
        {
            get
            {
                return SamDrawUsbAPI.IsConnected();
            }
        }

        public bool IsConnected
        {
            get
            {
                return SamDrawUsbAPI.IsConnected() == 1;
            }
        }

        public int Open()
        {
            // Drops any live connection so each Open starts with a fresh init and connect.
            if (this.IsConnected)
                this.Close();
            hdusb = IntPtr.Zero;
            // Up to five rounds of flush, init, connect, flush, each with a 100 ms pause before
            // the check: 0 on success, -1 after five failures (at least 500 ms).
            for (int i = 0; i < 5; i++)
            {
                SamDrawUsbAPI.Flush();
                SamDrawUsbAPI.Init();
                SamDrawUsbAPI.Connect();
                SamDrawUsbAPI.Flush();
                Thread.Sleep(100);
                if (IsConnected)
                {
                    return 0;
                }
            }
            return -1;
        }

        public int Close()
        {
            if (!IsConnected)
                return 0;
            hdusb = IntPtr.Zero;
            for (int i = 0; i < 5; i++)
            {
                SamDrawUsbAPI.Flush();
                // The wait is capped at 200 ms so a disconnect that never returns cannot stall
                // Close; the loop then checks the state again itself.
                Task.Factory.StartNew(() => SamDrawUsbAPI.Disconnect()).Wait(200);
                if (!IsConnected)
                {
                    return 0;
                }
            }
            return -1;
        }

        public int Read(byte[] data, int size, int timeout = 2000)
        {
            if (!IsConnected)
                Open();
            int ret = -10;
            // Here the read runs directly after a 100 ms pause with no timeout, and any negative
            // result reopens the link.
            if (App.IFParent.IsSktool)
            {
                Thread.Sleep(100);
                ret = SamDrawUsbAPI.Read(data, size);
                if (ret < 0)
                    Open();
            }
            else
            {
                // Reads into a scratch buffer so a read that outlasts the timeout cannot write
                // into data after Read returns; data is filled only when the task ends in time.
                byte[] buffer = new byte[data.Length];
                Task<int> readTask = Task.Factory.StartNew(() => SamDrawUsbAPI.Read(buffer, size));
                if (readTask.Wait(timeout))
                {
                    ret = readTask.Result;
                    Array.Copy(buffer, data, Math.Min(size, data.Length));
                }
                // -10 stays when the wait timed out (or the native call returned -10), and the
                // link is reopened.
                if (ret == -10)
                    Open();
            }
            return ret;
        }

        public int Write(byte[] data, int size)
        {
            return SamDrawUsbAPI.Write(data, size);
        }

        public static readonly byte[] CommTest_OUT = new byte[]
        {
            0x48, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x53, 0x61, 0x62, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x5E, 0x16, 0x30, 0x30, 0x30, 0xCC,
            0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC
        };
        public static readonly byte[] CommTest_IN = new byte[]
        {
            0x43, 0x4F, 0x4D, 0x4D, 0x55, 0x4E, 0x49, 0x43, 0x41, 0x54, 0x49, 0x4F, 0x4E
        };
        public static readonly byte[] MoniStart_OUT = new byte[]
        {
            0x48, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x53, 0x61, 0x62, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x5F, 0x16, 0x30, 0x30, 0x30, 0xCC,
            0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC
        };
        public static readonly byte[] MoniStart_IN = new byte[]
        {
            0x43, 0x4F, 0x4D, 0x4D, 0x55, 0x4E, 0x49, 0x43, 0x41, 0x54, 0x49, 0x4F, 0x4E
        };
        public static readonly byte[] MoniHeader_OUT = new byte[]
        {
            0x48, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37,
            0x53
        };
        public static readonly byte[] MoniEnd_OUT = new byte[]
        {
            0x48, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x53, 0x54, 0x4F, 0x50, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC,
            0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC, 0xCC
        };
        
    }
}
