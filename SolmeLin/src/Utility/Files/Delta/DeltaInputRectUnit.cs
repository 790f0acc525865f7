using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>比较触点方框（Symbol 如 "="、"D&lt;&gt;"、"F&gt;="），占 Width 列</summary>
    public class DeltaInputRectUnit : DeltaUnit
    {
        public string Symbol { get; set; }
        public List<string> Ins { get; } = new List<string>();
        /// <summary>
        /// Defaults to one column; a wider box occupies Width grid columns.
        /// </summary>
        public int Width { get; set; } = 1;
    }
}
