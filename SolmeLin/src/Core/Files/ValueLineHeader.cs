using System;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 数值曲线：各条曲线头结点连续存放。
    /// </summary>
    public class ValueLineHeader : FileHeader
    {
        /// <summary>
        /// Both fields are signed 32-bit, so neither can hold values above Int32.MaxValue.
        /// </summary>
        public Int32 dwCount;
        public Int32 lpChildren;
    }
}
