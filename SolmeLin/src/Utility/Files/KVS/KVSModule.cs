using System.Collections.Generic;

namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>KVS 工程中的一个模块（或宏）：名称、梯形图与本模块的脚本标签</summary>
    public class KVSModule
    {
        public KVSModule(KVSProject _parent, string _name, int _colcount)
        {
            parent = _parent;
            name = _name;
            // The ladder is created with the module, uses the module's column count and is never
            // replaced.
            ladder = new KVSLadder(this, _colcount);
        }
        private KVSProject parent;
        private string name;
        private KVSLadder ladder;
        /// <summary>
        /// Keyed by label name using the default case-sensitive comparer.
        /// </summary>
        private Dictionary<string, KVSScriptLabel> labels = new Dictionary<string, KVSScriptLabel>();
        public KVSProject Parent { get { return parent; } }
        public string Name { get { return name; } }
        public KVSLadder Ladder { get { return ladder; } }
        public IDictionary<string, KVSScriptLabel> Labels { get { return labels; } }
    }
}
