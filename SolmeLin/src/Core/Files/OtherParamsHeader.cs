using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 看门狗、时钟和掉电检测等参数。
    /// </summary>
    public class OtherParamsHeader : FileHeader
    {
        public Byte bIsUsedWDT;
        /// <summary>
        /// Packed without alignment: 1+2+1+1+2+1 = 8 bytes.
        /// </summary>
        public UInt16 wWDTTime;
        public Byte bIsRTCErrorOpened;
        public Byte bRTCFormat;
        public UInt16 wPowerDownDetectTime;
        public Byte bHardwareRestore;
    }
}
