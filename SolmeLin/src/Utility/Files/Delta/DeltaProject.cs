using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>读入的 Delta 工程：名称、各段程序、原机型与用到的软元件（按名称）</summary>
    public class DeltaProject
    {
        public string Name { get; set; }
        public List<DeltaRoutine> Routines { get; } = new List<DeltaRoutine>();
        public DeltaDevice Device { get; set; }
        public Dictionary<string, DeltaValue> Values { get; } = new Dictionary<string, DeltaValue>();

        /// <summary>登记用到的软元件（常数不登记）</summary>
        public void Register(string name)
        {
            // Null and empty names, names not starting with a letter, and repeats are ignored, so
            // each name is registered once.
            if (string.IsNullOrEmpty(name) || !char.IsLetter(name[0]) || Values.ContainsKey(name)) return;
            Values.Add(name, new DeltaValue(name));
        }
    }
}
