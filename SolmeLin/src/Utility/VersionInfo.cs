using System.Collections.Generic;

namespace SolmeLin.Utility
{
    /// <summary>
    /// 程序一个版本的更新说明：打开旧版本保存的工程时，列出之后各版本带来的改变
    /// </summary>
    public class VersionInfo
    {
        public VersionInfo(Version _version, string[] _messages, string[] _messages_en)
        {
            Version = _version;
            // The arrays are stored as they are, not copied, so a later change to an array shows
            // through these lists. As arrays they are fixed-size, so Add on these lists throws.
            UpdateMessages = _messages;
            UpdateMessages_EN = _messages_en;
        }

        public Version Version { get; private set; }
        /// <summary>中文说明</summary>
        public IList<string> UpdateMessages { get; private set; }
        /// <summary>英文说明</summary>
        public IList<string> UpdateMessages_EN { get; private set; }

        /// <summary>
        /// 各版本，按版本从低到高
        /// </summary>
        public static readonly IList<VersionInfo> VersionInfos = new List<VersionInfo>
        {
            new VersionInfo(new Version { Ver_Main = 1, Ver_Sub = 0, Ver_Modify = 0 },
                new[] { "工程文件格式第1版。" },
                new[] { "Project file format version 1." }),
        }.AsReadOnly();
    }
}
