using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SolmeLin.Utility.Win32
{
    /// <summary>
    /// 通讯调试控制台：在Windows下打开一个控制台窗口，逐行显示收发的帧（十六进制）和提示
    /// </summary>
    public class Win32Console : IDisposable
    {
        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();
        [DllImport("kernel32.dll")]
        private static extern bool FreeConsole();

        private TextWriter writer;
        private bool isalloc;
        private readonly object sync = new object();

        /// <summary>
        /// 不指定输出时写到控制台（Windows下新开控制台窗口）
        /// </summary>
        public Win32Console(TextWriter _writer = null)
        {
            // Only a console opened here is freed in Dispose. A writer passed in, or any other
            // platform, is used as it is.
            if (_writer == null && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                isalloc = AllocConsole();
                // Standard output is reopened so that it reaches the new window, and AutoFlush
                // makes each frame appear at once.
                if (isalloc) Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            }
            // If AllocConsole fails, output still goes to the current Console.Out.
            writer = _writer ?? Console.Out;
        }

        /// <summary>带时间的一行提示</summary>
        public void WriteDate(string message)
        {
            WriteLine(string.Format("[{0:HH:mm:ss.fff}] {1}", DateTime.Now, message));
        }

        /// <summary>发出的帧</summary>
        public void WriteCommOut(byte[] data)
        {
            WriteDate("OUT " + ToHex(data));
        }

        /// <summary>收到的帧</summary>
        public void WriteCommIn(byte[] data)
        {
            WriteDate("IN  " + ToHex(data));
        }

        public static string ToHex(byte[] data)
        {
            // Null gives an empty string. For example, bytes 0x01 and 0xAB give "01 AB".
            return data == null ? string.Empty : string.Join(" ", data.Select(b => b.ToString("X2")));
        }

        private void WriteLine(string line)
        {
            lock (sync)
            {
                // After Dispose the writer is null, so later lines are dropped without error.
                writer?.WriteLine(line);
            }
        }

        public void Dispose()
        {
            // The lock stops a write from running while the writer is cleared. A second Dispose
            // does not free the console again.
            lock (sync)
            {
                writer = null;
                if (isalloc) FreeConsole();
                isalloc = false;
            }
        }
    }
}
