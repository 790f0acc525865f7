using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolmeLin.Utility.Files.GX
{
    /// <summary>打开 GX Works 文件时的选项</summary>
    public class GXPLCSeries
    {
        /// <summary>
        /// The constructor is private, so these are the only instances and compare by reference.
        /// </summary>
        public static readonly IList<GXPLCSeries> Items = new ReadOnlyCollection<GXPLCSeries>(new[] { new GXPLCSeries("FXCPU"),new GXPLCSeries("QCPU"),new GXPLCSeries("LCPU") });

        private GXPLCSeries(string _name) { name = _name; }
        private string name;
        public string Name { get { return name; } }
        /// <summary>
        /// List controls show Name through ToString.
        /// </summary>
        public override string ToString() { return name; }
    }
}
