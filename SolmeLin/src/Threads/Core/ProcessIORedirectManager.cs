/*
 * Holds a process and a pair of handles behind the read-only properties Proc, HI and HO, so that
 * redirect managers such as ProcessIRedirectManager can share them through one parent object.
 */
using System;
using System.Diagnostics;

namespace SolmeLin.Threads.Core
{
    public class ProcessIORedirectManager
    {
        private Process proc;
        public Process Proc
        {
            get
            {
                return proc;
            }
        }
        private IntPtr hi;
        public IntPtr HI
        {
            get
            {
                return hi;
            }
        }
        private IntPtr ho;
        public IntPtr HO
        {
            get
            {
                return ho;
            }
        }
        public ProcessIORedirectManager()
        {
        }
    }
}
