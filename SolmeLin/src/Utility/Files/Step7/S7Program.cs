using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>S7 工程中的一段程序（MAIN、子程序或中断）</summary>
    public class S7Program
    {
        public string Name { get; set; }
        /// <summary>
        /// Networks in the order they were added.
        /// </summary>
        public List<S7Network> Nets { get; } = new List<S7Network>();
    }
}
