using System.Collections.Generic;

namespace SolmeLin.Utility.Files.FP
{
    /// <summary>FP 工程中的一段程序及其网络</summary>
    public class FPLadder
    {
        public string Name { get; set; }
        /// <summary>
        /// Get-only; filled in place.
        /// </summary>
        public List<FPNetwork> Children { get; } = new List<FPNetwork>();
    }
}
