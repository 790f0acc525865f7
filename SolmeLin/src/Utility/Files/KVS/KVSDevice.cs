using System.Collections.Generic;

namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>KVS 机型的软元件区范围</summary>
    public class KVSDevice
    {
        /// <summary>
        /// One area may have several entries; R, for example, is split into three ranges.
        /// </summary>
        private List<KVSValuesInfo> vsilist = new List<KVSValuesInfo>();
        public IList<KVSValuesInfo> VSIList { get { return vsilist; } }
    }
}
