using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 网口参数。
    /// </summary>
    public class NetParamsHeader : FileHeader
    {
        public Byte bWorkMode;
        public Byte bIsUsed;
        /// <summary>
        /// Packed without padding: 2 + 4×4 + 2×2 = 22 bytes.
        /// </summary>
        public Int32 dwIPSource;
        public Int32 dwIPTarget;
        public Int32 dwSubNetMask;
        public Int32 dwGateway;
        public UInt16 wPortSource;
        public UInt16 wPortTarget;
    }
}
