using System;
using System.Text.RegularExpressions;

namespace SolmeLin.Utility
{
    /// <summary>
    /// Text helpers for menus and input checks.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Longest text Trunc returns.
        /// </summary>
        private const int trunclength = 40;

        /// <summary>
        /// Characters a project password may hold: letters and digits, one byte each in the device
        /// frame. It has no capturing groups; callers check the match covers the whole password.
        /// </summary>
        public static readonly Regex PasswordRegex = new Regex("[0-9A-Za-z]+");

        /// <summary>
        /// Shortens a long path for a menu, keeping its start and the file name with "..." between:
        /// "C:\Users\...\Project.ssp". Paths of 40 chars or fewer are kept; null gives "".
        /// </summary>
        public static string Trunc(string path)
        {
            if (path == null) return String.Empty;
            if (path.Length <= trunclength) return path;
            int sep = path.LastIndexOfAny(new char[] { '\\', '/' });
            string name = sep < 0 ? path : path.Substring(sep);
            int head = trunclength - 3 - name.Length;
            if (head <= 0)
                return "..." + path.Substring(path.Length - (trunclength - 3));
            return path.Substring(0, head) + "..." + name;
        }
    }
}
