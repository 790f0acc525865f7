using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>输出方框指令：指令名与输入、输出操作数</summary>
    public class DeltaOutputRectUnit : DeltaUnit
    {
        /// <summary>
        /// The lists start empty and cannot be replaced; the reader fills them in place.
        /// </summary>
        public string Symbol { get; set; }
        public List<string> Ins { get; } = new List<string>();
        public List<string> Outs { get; } = new List<string>();
    }
}
