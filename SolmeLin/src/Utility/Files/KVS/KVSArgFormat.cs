namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>
    /// 操作数占用的软元件个数：CountBase + CountFactor * (第 CountID 个操作数的常数值)，CountID 小于 0 时没有可变部分；
    /// CountBack 是该操作数向前需要保留的个数。
    /// </summary>
    public class KVSArgFormat
    {
        public int CountBase { get; set; } = 1;
        public int CountID { get; set; } = -1;
        public int CountFactor { get; set; } = 1;
        public int CountBack { get; set; }
    }
}
