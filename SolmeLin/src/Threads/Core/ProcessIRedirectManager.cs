/*
 * Copies data arriving on an input handle into a child process's standard input on a worker
 * thread. The handle and the process both come from the ProcessIORedirectManager given to the
 * constructor, and Handle keeps doing blocking reads until ReadFile reports failure.
 */
using SolmeLin.Threads;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SolmeLin.Threads.Core
{
    public class ProcessIRedirectManager : BaseThreadManager
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern int ReadFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, IntPtr lpOverlapped);
        private ProcessIORedirectManager parent;
        public ProcessIORedirectManager Parent
        {
            get
            {
                return parent;
            }
        }
        public Process Proc
        {
            get
            {
                return parent?.Proc;
            }
        }
        public IntPtr HI
        {
            get
            {
                return parent?.HI ?? IntPtr.Zero;
            }
        }
        private byte[] buff;
        /// <summary>
        /// Keeps the shared parent and allocates the 1024-byte buffer that every read reuses.
        /// </summary>
        public ProcessIRedirectManager(ProcessIORedirectManager _parent):base("输入重映射",false,false,ThreadPriority.Normal)
        {
            parent = _parent;
            buff = new byte[1024];
        }
        protected override void Handle()
        {
            // Without a parent there is neither a handle nor a process, so the thread ends its
            // work at once.
            if(parent == null)
            {
                return;
            }
            int size = 0;
            // Each read fills at most 1024 bytes. Only the size bytes actually read are decoded
            // with Encoding.Default and written to Proc's standard input. The loop ends when
            // ReadFile returns zero, for example once the writing end closes.
            while (ReadFile(HI, buff, buff.Length, ref size, IntPtr.Zero) != 0)
            {
                unsafe
                {
                    fixed(byte* b = &buff[0])
                    {
                        Proc.StandardInput.Write(new string((sbyte*)b, 0, size, Encoding.Default));
                    }
                }
            }
        }
    }
}
