using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 本体模拟量输入的一路。bIsEnabled 的第 0 位为启用，第 1 位为固定。
    /// </summary>
    public class AIOAnalogInputParamsHeader : FileHeader
    {
        public Byte bIsEnabled;
        public Byte bMode;
        public Byte bTick;
        public UInt16 wDigit0;
        public UInt16 wDigit1;
        public Int32 dwDOffset;
    }

    /// <summary>
    /// 2.3.17 起加入模式寄存器。
    /// </summary>
    public class AIOAnalogInputParamsHeader_2_3_17 : AIOAnalogInputParamsHeader
    {
        /// <summary>
        /// Files before 2.3.17 are read with the base class, so these two fields stay 0 there.
        /// </summary>
        public Int32 dwIsUsedModeReg;
        public Int32 dwModeReg;
    }
}
