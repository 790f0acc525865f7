/*
 * Holds a loaded KVS project: four module lists and two macro lists, a table of used devices
 * sorted by key, and a dictionary of script labels keyed by name. The lists and dictionaries are
 * handed out directly through the properties, so callers add to them in place. GetValue creates a
 * device on first use and returns the same KVSValue on every later call with that area and number.
 */
using System.Collections.Generic;

namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>
    /// 读入的 KVS 工程：按运行方式分组的模块与宏、所有用到的软元件（按区码、编号排序）、全局脚本标签和原机型。
    /// </summary>
    public class KVSProject
    {
        public KVSProject(KVSPLCType _plctype)
        {
            plctype = _plctype;
        }
        private KVSPLCType plctype;
        private List<KVSModule> initmodules = new List<KVSModule>();
        private List<KVSModule> modules = new List<KVSModule>();
        private List<KVSModule> holdmodules = new List<KVSModule>();
        private List<KVSModule> periodmodules = new List<KVSModule>();
        private List<KVSModule> macros = new List<KVSModule>();
        private List<KVSModule> holdmacros = new List<KVSModule>();
        private SortedDictionary<ulong, KVSValue> values = new SortedDictionary<ulong, KVSValue>();
        private Dictionary<string, KVSScriptLabel> labels = new Dictionary<string, KVSScriptLabel>();

        public KVSPLCType PLCType { get { return plctype; } }
        /// <summary>
        /// With no PLC type this returns a new empty KVSDevice on each call, not one shared
        /// instance.
        /// </summary>
        public KVSDevice Device { get { return plctype?.Device ?? new KVSDevice(); } }
        public IList<KVSModule> InitModules { get { return initmodules; } }
        public IList<KVSModule> Modules { get { return modules; } }
        public IList<KVSModule> HoldModules { get { return holdmodules; } }
        public IList<KVSModule> PeriodModules { get { return periodmodules; } }
        public IList<KVSModule> Macros { get { return macros; } }
        public IList<KVSModule> HoldMacros { get { return holdmacros; } }
        /// <summary>键为 区码 &lt;&lt; 32 + 编号</summary>
        public IDictionary<ulong, KVSValue> Values { get { return values; } }
        public IDictionary<string, KVSScriptLabel> Labels { get { return labels; } }

        /// <summary>取得软元件（code 中的标志位被忽略），没有时新建</summary>
        public KVSValue GetValue(ushort code, uint offset)
        {
            // Only the low byte of code is kept, so 0x0105 and 0x0005 reach the same device.
            code = (ushort)(code & 0xFF);
            // Offset is a uint and stays below 2^32, so it never carries into the code half, and
            // the SortedDictionary orders devices by code, then offset. Example: code 5, offset
            // 100 gives 5 * 4294967296 + 100 = 21474836580.
            ulong key = ((ulong)code << 32) + offset;
            KVSValue v;
            if (!values.TryGetValue(key, out v))
            {
                v = new KVSValue(code, offset);
                values.Add(key, v);
            }
            return v;
        }
    }
}
