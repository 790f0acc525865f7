using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace SolmeLin.Utility.Extensions
{
    /// <summary>
    /// Finds the process that started this one.
    /// </summary>
    public static class ProcessExtensions
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct ProcessBasicInformation
        {
            public IntPtr ExitStatus;
            public IntPtr PebBaseAddress;
            public IntPtr AffinityMask;
            public IntPtr BasePriority;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass,
            ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);

        /// <summary>
        /// The parent of the current process, or null when it has exited or cannot be found. On
        /// Windows the id comes from NtQueryInformationProcess, elsewhere from /proc/self/stat.
        /// </summary>
        public static Process GetCurrentParent()
        {
            try
            {
                int id = Environment.OSVersion.Platform == PlatformID.Win32NT ? GetParentIdWindows() : GetParentIdUnix();
                return id > 0 ? Process.GetProcessById(id) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static int GetParentIdWindows()
        {
            var info = new ProcessBasicInformation();
            int length;
            // Class 0 is ProcessBasicInformation; a non-zero status is a failure.
            int status = NtQueryInformationProcess(Process.GetCurrentProcess().Handle, 0,
                ref info, Marshal.SizeOf(info), out length);
            return status != 0 ? 0 : info.InheritedFromUniqueProcessId.ToInt32();
        }

        /// <summary>
        /// /proc/self/stat reads "pid (name) state ppid ...". The name may hold spaces and
        /// brackets, so the fields are taken after the last ')'.
        /// </summary>
        private static int GetParentIdUnix()
        {
            string stat = File.ReadAllText("/proc/self/stat");
            string[] fields = stat.Substring(stat.LastIndexOf(')') + 1)
                .Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int id;
            return fields.Length > 1 && int.TryParse(fields[1], out id) ? id : 0;
        }
    }
}
