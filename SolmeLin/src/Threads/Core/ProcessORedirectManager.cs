/*
 * Forwards a child process's standard output to an output handle on a worker thread. The process
 * and the handle both come from the parent ProcessIORedirectManager through Proc and HO, which
 * fall back to null and IntPtr.Zero when there is no parent. Handle reads text in chunks of up to
 * 1024 characters and passes each chunk to kernel32 WriteFile.
 */
using SolmeLin.Threads;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace SolmeLin.Threads.Core
{
    public class ProcessORedirectManager : BaseThreadManager
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern int WriteFile(IntPtr hFile, string lpBuffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWrite, IntPtr lpOverlapped);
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
        public IntPtr HO
        {
            get
            {
                return parent?.HO ?? IntPtr.Zero;
            }
        }
        public ProcessORedirectManager(ProcessIORedirectManager _parent):base("输出重映射",false,false,ThreadPriority.Normal)
        {
            parent = _parent;
        }
        protected override void Handle()
        {
            // Returns immediately when there is no parent or process. Otherwise it copies the child process's
            // standard output to HO until the child closes it; Read blocks without spinning.
            if (parent == null || Proc == null)
            {
                return;
            }
            char[] buff = new char[1024];
            int size, wb = 0;
            while ((size = Proc.StandardOutput.Read(buff, 0, buff.Length)) > 0)
            {
                // Only the size characters just read become text, so stale characters left in buff
                // from an earlier, longer read are never forwarded.
                string text = new string(buff, 0, size);
                WriteFile(HO, text, text.Length, ref wb, IntPtr.Zero);
            }
        }
    }
}
