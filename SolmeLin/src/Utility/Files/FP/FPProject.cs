using System.Collections.Generic;

namespace SolmeLin.Utility.Files.FP
{
    /// <summary>读入的 FP 工程，第一段程序为主程序</summary>
    public class FPProject
    {
        /// <summary>
        /// Index 0 is the main program.
        /// </summary>
        public List<FPLadder> Ladders { get; } = new List<FPLadder>();
    }
}
