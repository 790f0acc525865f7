using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 扩展模块的一路模拟量输出。
    /// </summary>
    public class ExpansionUnitAOHeader : FileHeader
    {
        public Byte bIsEnabled;
        public Byte bModeIndex;
        public UInt16 wDigitRangeLow;
        public UInt16 wDigitRangeHigh;
    }

    /// <summary>
    /// 2.3.16 起加入模式寄存器。
    /// </summary>
    public class ExpansionUnitAOHeader_2_3_16 : ExpansionUnitAOHeader
    {
        /// <summary>
        /// Older files are read with the base class, whose 6 bytes lack these fields.
        /// </summary>
        public Int32 dwIsUsedModeReg;
        public Int32 dwModeReg;
    }
}
