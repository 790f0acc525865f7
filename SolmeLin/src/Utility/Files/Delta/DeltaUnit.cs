namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>Delta 梯形图网络中的一个单元（触点、线圈、方框或横线）</summary>
    public abstract class DeltaUnit
    {
        /// <summary>
        /// X is the column and Y the row; DeltaNetwork.SetUnit overwrites both.
        /// </summary>
        public int X { get; set; }
        public int Y { get; set; }
    }
}
