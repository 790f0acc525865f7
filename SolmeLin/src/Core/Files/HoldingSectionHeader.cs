using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 停电保持区：各区起始地址与长度，及是否不清除。
    /// </summary>
    public class HoldingSectionHeader : FileHeader
    {
        public Int32 dwMStart;
        public Int32 dwMLength;
        public Int32 dwDStart;
        public Int32 dwDLength;
        public Int32 dwSStart;
        public Int32 dwSLength;
        public Int32 dwCVStart;
        public Int32 dwCVLength;
        public Int32 dwCV32LStart;
        public Int32 dwCV32LLength;
        public Int32 dwCV32HStart;
        public Int32 dwCV32HLength;
        /// <summary>
        /// The single trailing byte makes 12×4+1 = 49 bytes with no padding.
        /// </summary>
        public Byte bNotClear;
    }
}
