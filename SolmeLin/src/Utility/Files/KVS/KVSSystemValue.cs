namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>系统软元件（CR2000 起的控制继电器），SysCode 为其在系统区内的序号</summary>
    public class KVSSystemValue
    {
        /// <summary>
        /// CR offset minus SystemCROffset: CR2002 is offset 322, which gives SysCode 2.
        /// </summary>
        public ushort SysCode { get; set; }
    }
}
