namespace SolmeLin.Utility.Files.FP
{
    /// <summary>操作数为固定文本</summary>
    public class FPUnitBaseConst : FPItemConvert
    {
        /// <summary>
        /// Used as the operand regardless of the source operands.
        /// </summary>
        public string Text { get; set; }
    }
}
