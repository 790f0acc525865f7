namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>线圈。Type：13 输出、15 复位、16 置位</summary>
    public class DeltaOutputUnit : DeltaUnit
    {
        /// <summary>
        /// Only 13, 15 and 16 are named; other values have no meaning defined here.
        /// </summary>
        public int Type { get; set; }
        public string DevName { get; set; }
    }
}
