namespace SolmeLin.Utility.Files.XD
{
    /// <summary>XD 工程中的 C 函数块</summary>
    public class XDFuncBlock
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
