using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 输入滤波参数：32 路滤波时间与 16 路分频系数。
    /// </summary>
    public class FilterHeader : FileHeader
    {
        public Byte bFilterModeIndex;
        public Byte bFilterTimeIndex_Whole;
        public Byte bHardwareEnabled;
        /// <summary>
        /// The array lengths fix the layout: 3 + 32×2 + 16×2 = 99 bytes.
        /// </summary>
        public UInt16[] wFilterTimeIndics = new UInt16[32];
        public UInt16[] wDivideFactorIndics = new UInt16[16];
    }
}
