using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 一条数值曲线：变量名为字符串 0，及其数据类型、间接寻址和标志。
    /// </summary>
    public class ValueStoryHeader : FileHeader
    {
        /// <summary>
        /// bDataType and bIntraType are single bytes; wIntraOffset and wFlag are signed 16-bit.
        /// </summary>
        public Int32 spName;
        public Byte bDataType;
        public Byte bIntraType;
        public Int16 wIntraOffset;
        public Int16 wFlag;
    }
}
