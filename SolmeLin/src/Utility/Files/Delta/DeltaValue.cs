using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>Delta 工程中用到的一个软元件；系统软元件带 SysInfo（目标工程中的对应软元件，没有对应时 Target 为 null）</summary>
    public class DeltaValue
    {
        /// <summary>系统软元件的信息</summary>
        public class SystemInfo
        {
            public string Target { get; set; }
        }

        /// <summary>有对应的系统软元件：M1000 运行常开、M1001 运行常闭</summary>
        private static readonly Dictionary<string, string> systemtargets = new Dictionary<string, string>
        {
            { "M1000", "M8151" }, { "M1001", "M8152" },
        };

        public DeltaValue(string _name)
        {
            Name = _name;
            string target;
            int ofs;
            // Mapped names come first: M1000 gets Target M8151.
            if (systemtargets.TryGetValue(_name, out target))
                SysInfo = new SystemInfo { Target = target };
            else if ((_name.StartsWith("M") && int.TryParse(_name.Substring(1), out ofs) && ofs >= 1000 && ofs < 1536)
                || (_name.StartsWith("D") && int.TryParse(_name.Substring(1), out ofs) && ofs >= 1000 && ofs < 1300))
                SysInfo = new SystemInfo();
        }
        public string Name { get; private set; }
        public SystemInfo SysInfo { get; private set; }
        public string Comment { get; set; }
    }
}
