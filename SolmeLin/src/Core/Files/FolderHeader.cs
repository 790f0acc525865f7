using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 程序树文件夹。
    /// </summary>
    public class FolderHeader : FileHeader
    {
    }

    /// <summary>
    /// 文件夹路径（字符串 0）、密码（字符串 1）、类型和是否启用密码。
    /// </summary>
    public class FolderHeader_Version_2_2_46 : FolderHeader
    {
        /// <summary>
        /// These two are strings 0 and 1 by field order, so adding an sp field before them
        /// renumbers them. The base FolderHeader is 0 bytes.
        /// </summary>
        public Int32 spPath;
        public Int32 spPassword;
        public Int32 dwFolderType;
        public Int32 dwPasswordEnable;
    }

    /// <summary>
    /// 2.3.22 起记下文件夹内各项的顺序。
    /// </summary>
    public class FolderHeader_Version_2_3_22 : FolderHeader_Version_2_2_46
    {
        public Int32 dwItemsCount;
        public Int32 lpItems;
    }
}
