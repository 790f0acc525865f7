namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 扩展模块的基本种类，不分系列。切换机型系列时按它找对应的模块。
    /// 数字量种类只用数值（见 ExpansionUnitModuleParams.Formats）。
    /// </summary>
    public enum ExpansionModuleBaseType
    {
        /// <summary>四路温度输入</summary>
        TC0_16 = 0x00,
        /// <summary>模拟量输入输出一体</summary>
        AI_AO_COMBINED = 0x08,
        /// <summary>八路温度输入</summary>
        TC = 0x0F,
        /// <summary>两路温度输入</summary>
        TC2_16 = 0x10
    }
}
