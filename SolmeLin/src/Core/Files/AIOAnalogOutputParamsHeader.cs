using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 本体模拟量输出的一路。
    /// </summary>
    public class AIOAnalogOutputParamsHeader : FileHeader
    {
        /// <summary>
        /// The base layout is 1+1+1+2+2 = 7 bytes, and the 2.3.17 class adds 8 bytes for 15.
        /// </summary>
        public Byte bIsEnabled;
        public Byte bMode;
        public Byte bTick;
        public UInt16 wDigit0;
        public UInt16 wDigit1;
    }

    /// <summary>
    /// 2.3.17 起加入模式寄存器。
    /// </summary>
    public class AIOAnalogOutputParamsHeader_2_3_17 : AIOAnalogOutputParamsHeader
    {
        public Int32 dwIsUsedModeReg;
        public Int32 dwModeReg;
    }
}
