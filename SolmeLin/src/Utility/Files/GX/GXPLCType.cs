using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolmeLin.Utility.Files.GX
{
    /// <summary>打开 GX Works 文件时的选项</summary>
    public class GXPLCType
    {
        /// <summary>
        /// The constructor is private, so these are the only instances and compare by reference.
        /// </summary>
        public static readonly IList<GXPLCType> Items = new ReadOnlyCollection<GXPLCType>(new[] { new GXPLCType("FX3U"),new GXPLCType("FX3G"),new GXPLCType("FX5U") });

        private GXPLCType(string _name) { name = _name; }
        private string name;
        public string Name { get { return name; } }
        /// <summary>
        /// List controls show Name through ToString.
        /// </summary>
        public override string ToString() { return name; }
    }
}
