/*
 * A file header subclass carrying two public byte fields for USB link settings.
 */
using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// USB 通信参数。
    /// </summary>
    public class USBParamsHeader : FileHeader
    {
        public Byte bTimeout;
        public Byte bIsAutoRelink;
    }
}
