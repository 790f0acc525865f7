namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>原机型的一个软元件区：前缀、起始编号与个数</summary>
    public class DeltaRange
    {
        public string Base { get; set; }
        public int Start { get; set; }
        /// <summary>
        /// Covers Start through Start + Count − 1.
        /// </summary>
        public int Count { get; set; }
    }
}
