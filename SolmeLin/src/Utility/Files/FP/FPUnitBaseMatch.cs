namespace SolmeLin.Utility.Files.FP
{
    /// <summary>
    /// 操作数取自原指令的第 OID 个操作数：加上 OFS；EID 不小于 0 时为第 OID 到第 EID 个操作数的个数；
    /// IsTemp 时为函数转换的第 OID 个临时变量。
    /// </summary>
    public class FPUnitBaseMatch : FPItemConvert
    {
        public int OID { get; set; }
        public int EID { get; set; } = -1;
        public int OFS { get; set; }
        public bool IsTemp { get; set; }
    }
}
