namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 头结点种类。每种对应一族头结点类，由文件版本决定用哪一个。
    /// </summary>
    public enum FileHeaderTypes
    {
        /// <summary>
        /// Each member must have an entry in FileFormat's version table, or lookups there throw.
        /// </summary>
        Project,
        FolderHeader,
        FolderItemHeader,
        P_Com,
        P_Holding,
        P_Net,
        P_Other,
        P_USB,
        P_Filter,
        P_AIO,
        P_AIO_AI,
        P_AIO_AO,
        ExpMod,
        ExpMod_AI_Data,
        ExpMod_AO_Data,
        MonitorTable,
        MonitorTableItem,
        SMonCore,
        SMon,
        ValueLine,
        ValueStory
    }
}
