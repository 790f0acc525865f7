namespace SolmeLin.Utility.Files.FP
{
    /// <summary>FP 指令的格式：名称，以及第一个操作数是否就是指令格本身（IsUseOffset，如 ST X0）</summary>
    public class FPFormat
    {
        /// <summary>
        /// When IsUseOffset is true, the cell itself supplies the first operand.
        /// </summary>
        public FPFormat(string _name, bool _isuseoffset)
        {
            Name = _name;
            IsUseOffset = _isuseoffset;
        }
        public string Name { get; private set; }
        public bool IsUseOffset { get; private set; }
    }
}
