namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>存储区中的元件，Offset 为编号（位元件按 字节*8+位）</summary>
    public class S7Value : S7ValueBase
    {
        public Enum_S7BaseType BaseType { get; set; }
        public int Offset { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Text, when set, replaces the generated area-plus-number form.
        /// </summary>
        public override string ToString() { return Text ?? string.Format("{0}{1}", BaseType, Offset); }
    }
}
