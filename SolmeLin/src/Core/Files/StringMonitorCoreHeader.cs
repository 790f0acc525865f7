using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 字符串监视：各项头结点连续存放。
    /// </summary>
    public class StringMonitorCoreHeader : FileHeader
    {
        public UInt32 dwItemsCount;
        /// <summary>
        /// This is the position of the first of dwItemsCount consecutive element headers.
        /// </summary>
        public Int32 lpItems;
    }
}
