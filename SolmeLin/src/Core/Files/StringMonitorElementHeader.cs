using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 字符串监视的一项：起始地址为字符串 0，及最大长度。
    /// </summary>
    public class StringMonitorElementHeader : FileHeader
    {
        /// <summary>
        /// Address is string 0, and the header is 4+1 = 5 bytes.
        /// </summary>
        public Int32 spAddress;
        public Byte bMaxSize;
    }
}
