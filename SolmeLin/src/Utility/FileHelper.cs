using System;
using System.IO;

namespace SolmeLin.Utility
{
    /// <summary>
    /// File and folder helpers.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Folder of the program, without a trailing separator, so callers append "\\downg" etc.
        /// </summary>
        public static string AppRootPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'); }
        }

        /// <summary>
        /// All bytes of a binary file, or an empty array when the file cannot be read.
        /// </summary>
        public static byte[] GetBytesByBinaryFile(string path)
        {
            try
            {
                return File.ReadAllBytes(path);
            }
            catch (IOException)
            {
                return new byte[0];
            }
            catch (UnauthorizedAccessException)
            {
                return new byte[0];
            }
        }
    }
}
