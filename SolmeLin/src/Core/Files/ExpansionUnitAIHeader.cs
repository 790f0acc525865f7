using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 扩展模块的一路模拟量输入。bIsEnabled 的第 0 位为启用，第 1 位为固定。
    /// </summary>
    public class ExpansionUnitAIHeader : FileHeader
    {
        public Byte bIsEnabled;
        public Byte bModeIndex;
        public Byte bSampleNumberIndex;
        public UInt16 wDigitRangeLow;
        public UInt16 wDigitRangeHigh;
    }

    /// <summary>
    /// 2.2.66 起加入采样值。
    /// </summary>
    public class ExpansionUnitAIHeader_2_2_66 : ExpansionUnitAIHeader
    {
        /// <summary>
        /// Files before 2.2.66 are read without this field, and it stays 0.
        /// </summary>
        public Int32 dwSampleValue;
    }

    /// <summary>
    /// 2.3.14 起固定标志（第 1 位）对模拟量输入输出一体模块也照文件读取。
    /// </summary>
    public class ExpansionUnitAIHeader_2_3_14 : ExpansionUnitAIHeader_2_2_66
    {
    }

    /// <summary>
    /// 2.3.16 起加入模式寄存器。
    /// </summary>
    public class ExpansionUnitAIHeader_2_3_16 : ExpansionUnitAIHeader_2_3_14
    {
        /// <summary>
        /// The 2.3.14 class adds no fields, so it is the same size as 2.2.66. These two bring it to
        /// 17 bytes.
        /// </summary>
        public Int32 dwIsUsedModeReg;
        public Int32 dwModeReg;
    }
}
