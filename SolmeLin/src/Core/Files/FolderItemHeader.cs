using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 文件夹中的一项，名字为字符串 0。
    /// </summary>
    public class FolderItemHeader : FileHeader
    {
        public Byte bType;
        public Byte bFlag;
        /// <summary>
        /// As the only sp field, this is string 0. The header is 1+1+4 = 6 bytes.
        /// </summary>
        public Int32 spName;
    }
}
