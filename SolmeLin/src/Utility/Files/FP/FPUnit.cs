namespace SolmeLin.Utility.Files.FP
{
    /// <summary>
    /// FP 网络中的一格。MainCode 最高字节为 0x04 的是连线；操作数格的 MainCode &amp; 0xFF00 为软元件区、Offset 为编号。
    /// 多格的指令由首格（XOfWidth、YOfHeight 为 1，带 Format）和 Parent 指向首格的其余各格组成。
    /// </summary>
    public class FPUnit
    {
        /// <summary>连线格的 MainCode</summary>
        public const uint LineCode = 0x04000000u;

        public FPUnit(FPNetwork _network)
        {
            Network = _network;
        }
        public FPNetwork Network { get; private set; }
        public FPUnit Parent { get; set; }
        public uint MainCode { get; set; }
        public uint Offset { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; } = 1;
        public int Height { get; set; } = 1;
        /// <summary>本格在指令宽度中的序号（从 1 起）</summary>
        public int XOfWidth { get; set; } = 1;
        /// <summary>本格在指令高度中的序号（从 1 起）</summary>
        public int YOfHeight { get; set; } = 1;
        public FPFormat Format { get; set; }
        /// <summary>转换时选用的转换规则</summary>
        public FPUnitConvert Convert { get; set; }

        public override string ToString()
        {
            return Format?.Name ?? string.Empty;
        }
    }
}
