using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 监视表：名字为字符串 0，其各项头结点连续存放。
    /// </summary>
    public class MonitorTableHeader : FileHeader
    {
        public Int32 spName;
        public UInt32 dwItemCount;
        /// <summary>
        /// This is the position of the first of dwItemCount consecutive item headers.
        /// </summary>
        public Int32 lpItem;
    }
}
