namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>工程中用到的一个元件：存储区与编号</summary>
    public class S7ValueInfo
    {
        public Enum_S7BaseType Bas { get; set; }
        public int Ofs { get; set; }
        /// <summary>
        /// Register leaves this null; it is filled separately.
        /// </summary>
        public string Comment { get; set; }
    }
}
