using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 一个通信口的参数。
    /// </summary>
    public class CommunicationInterfaceHeader : FileHeader
    {
        /// <summary>
        /// Eight single bytes followed by dwTimeout make a 12-byte header with no padding.
        /// </summary>
        public Byte bComType;
        public Byte bStationNumber;
        public Byte bBaudRateIndex;
        public Byte bDataBitIndex;
        public Byte bStopBitIndex;
        public Byte bCheckCodeIndex;
        public Byte bBufferBitIndex;
        public Byte bRetransCount;
        public Int32 dwTimeout;
    }
}
