using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 本体模拟量参数：输入、输出头结点各自连续存放。
    /// </summary>
    public class AIOAnalogParamsHeader : FileHeader
    {
        public Int32 dwAICount;
        /// <summary>
        /// This is the position of the first of dwAICount input headers. Step by HeaderSize to
        /// reach the next.
        /// </summary>
        public Int32 lpAI;
        public Int32 dwAOCount;
        public Int32 lpAO;
    }
}
