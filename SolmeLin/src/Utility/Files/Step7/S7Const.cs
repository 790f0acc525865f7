namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>常数操作数</summary>
    public class S7Const : S7ValueBase
    {
        /// <summary>
        /// ToString prints it as signed decimal.
        /// </summary>
        public long ConstData { get; set; }
        public override string ToString() { return ConstData.ToString(); }
    }
}
