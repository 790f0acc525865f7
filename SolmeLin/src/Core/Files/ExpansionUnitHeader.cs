using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 一个扩展模块：类型、是否启用、滤波时间，及其输入、输出通道头结点。
    /// </summary>
    public class ExpansionUnitHeader : FileHeader
    {
        public Byte bType;
        public Byte bIsEnabled;
        public Int32 dwFilterTimeIndex;
        public Int32 dwAICount;
        /// <summary>
        /// lpAIs and lpAOs point at the first of dwAICount or dwAOCount consecutive channel
        /// headers.
        /// </summary>
        public Int32 lpAIs;
        public Int32 dwAOCount;
        public Int32 lpAOs;
    }
}
