using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 文件版本，写在文件开头。
    /// </summary>
    public class FileVersionHeader : FileHeader
    {
        /// <summary>
        /// These 12 bytes follow the marker. FileFormat combines them as main*10000 + sub*100 +
        /// modify.
        /// </summary>
        public Int32 dwVersionMain;
        public Int32 dwVersionSub;
        public Int32 dwVersionModify;
    }
}
