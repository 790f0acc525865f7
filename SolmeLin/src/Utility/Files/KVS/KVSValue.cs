using System.Collections.Generic;

namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>工程中用到的一个软元件：区码、编号、引用它的所有操作数、注释与系统软元件信息</summary>
    public class KVSValue
    {
        /// <summary>CR 区中系统软元件的起始编号（CR2000 按 通道*16+位 编码）</summary>
        public const uint SystemCROffset = 20 * 16;

        public KVSValue(ushort _code, uint _offset)
        {
            code = _code;
            offset = _offset;
            // Only CR (code 1) from offset 320 (CR2000) on gets a system value; CR2015 is offset
            // 335, which gives SysCode 15.
            if (code == 1 && offset >= SystemCROffset)
                systemvalue = new KVSSystemValue { SysCode = (ushort)(offset - SystemCROffset) };
        }
        private ushort code;
        private uint offset;
        private List<KVSArg> args = new List<KVSArg>();
        private KVSSystemValue systemvalue;
        public ushort Code { get { return code; } }
        public uint Offset { get { return offset; } }
        public List<KVSArg> Args { get { return args; } }
        /// <summary>
        /// A parentless KVSArg is built so that the constant and text rules live only in KVSArg.
        /// </summary>
        public bool IsConst { get { return new KVSArg(null) { Code = code }.IsConst; } }
        public KVSSystemValue SystemValue { get { return systemvalue; } }
        public string Comment { get; set; }
        public override string ToString()
        {
            // The offset is 32-bit, so the high half of KVSArg.Offset is zero here.
            return new KVSArg(null) { Code = code, Offset = offset }.ToString();
        }
    }
}
