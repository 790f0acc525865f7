namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 扩展模块的模拟量输出通道。
    /// </summary>
    public enum ExpansionModuleAOType
    {
        AO1, AO2
    }
}
