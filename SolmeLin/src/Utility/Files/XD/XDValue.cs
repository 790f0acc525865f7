namespace SolmeLin.Utility.Files.XD
{
    /// <summary>XD 工程中用到的一个软元件，如 D100：Name 为全名，Bas 为前缀，Ofs 为编号</summary>
    public class XDValue
    {
        public string Name { get; set; }
        public string Bas { get; set; }
        public int Ofs { get; set; }
        public string Comment { get; set; }
    }
}
