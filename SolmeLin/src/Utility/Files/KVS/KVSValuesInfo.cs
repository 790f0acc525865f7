namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>机型中一个软元件区的编号范围</summary>
    public class KVSValuesInfo
    {
        public ushort Code { get; set; }
        public uint MinOffset { get; set; }
        public uint MaxOffset { get; set; }
        public bool Include(KVSValue v)
        {
            // Both bounds are inclusive. Code must match exactly, so a code carrying flag bits
            // never matches.
            return v.Code == Code && v.Offset >= MinOffset && v.Offset <= MaxOffset;
        }
    }
}
