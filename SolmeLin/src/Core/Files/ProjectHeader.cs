using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 项目根结点（位于 0），指向项目参数各组的头结点。位置初值为 -1（无）。
    /// </summary>
    public class ProjectHeader : FileHeader
    {
        /// <summary>
        /// The -1 defaults mean a group left unset is written as absent.
        /// </summary>
        public Int32 lpCom232 = -1;
        public Int32 lpCom485 = -1;
        public Int32 lpCom2 = -1;
        public Int32 lpHolding = -1;
        public Int32 lpNet = -1;
        public Int32 lpOther = -1;
        public Int32 lpUSB = -1;
        public Int32 lpFilter = -1;
        public Int32 lpAIO = -1;
        public Byte bUseExpansion;
        public Int32 dwExpansionCount;
        public Int32 lpExpansion = -1;
    }

    /// <summary>
    /// 2.2.46 起加入程序树的文件夹。
    /// </summary>
    public class ProjectHeader_Version_2_2_46 : ProjectHeader
    {
        public Int32 dwFolderCount;
        /// <summary>
        /// Files before 2.2.46 are read with ProjectHeader, and that object has no folder fields.
        /// </summary>
        public Int32 lpFolder = -1;
    }

    /// <summary>
    /// 2.3.23 起加入监视表（表头结点连续存放）、字符串监视和数值趋势。
    /// </summary>
    public class ProjectHeader_Version_2_3_23 : ProjectHeader_Version_2_2_46
    {
        /// <summary>
        /// Files before 2.3.23 are read with an older class that lacks these.
        /// </summary>
        public Int32 dwMonitorCount;
        public Int32 lpMonitor = -1;
        public Int32 lpSMonCore = -1;
        public Int32 lpValueLine = -1;
    }
}
