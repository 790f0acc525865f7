namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>机型中一个存储区的编号范围（含两端）</summary>
    public class S7DeviceValueRange
    {
        public Enum_S7BaseType E { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
    }
}
