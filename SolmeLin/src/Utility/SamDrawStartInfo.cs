using System;
using System.Diagnostics;

namespace SolmeLin.Utility
{
    /// <summary>
    /// 由宿主程序（HMI组态软件）启动时的启动信息
    /// </summary>
    public class SamDrawStartInfo
    {
        private string ladderPath;

        /// <summary>
        /// The host starts this program in its project folder, so the ladder files live in the
        /// working directory the process began in.
        /// </summary>
        public SamDrawStartInfo()
        {
            ladderPath = Environment.CurrentDirectory;
        }

        public bool IsSKTOOL { get; set; }
        public Process Process { get; set; }
        public SamDrawCode Code { get; set; }
        public SamDrawLanguage Language { get; set; }
        public string ProjectName { get; set; }
        public string HMIDeviceName { get; set; }
        public IntPtr HIPipe { get; set; }
        public IntPtr HOPipe { get; set; }
        /// <summary>
        /// 梯形图工程文件(.ssp/.ssr)所在的目录
        /// </summary>
        public string LadderPath { get { return ladderPath; } }
    }
}
