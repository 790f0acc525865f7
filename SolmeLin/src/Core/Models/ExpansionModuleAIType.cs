namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 扩展模块的模拟量输入通道。
    /// </summary>
    public enum ExpansionModuleAIType
    {
        /// <summary>
        /// The underlying values run from 0 to 7, with AI1 as 0.
        /// </summary>
        AI1, AI2, AI3, AI4, AI5, AI6, AI7, AI8
    }
}
