using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>Delta 工程中的一段程序（Main 或子程序）</summary>
    public class DeltaRoutine
    {
        public string Name { get; set; }
        /// <summary>
        /// Get-only; the reader fills the list in place.
        /// </summary>
        public List<DeltaNetwork> Networks { get; } = new List<DeltaNetwork>();
    }
}
