namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 扩展模块类型。数值即 ExpansionUnitModuleParams.Formats 的下标，也是文件里的类型字节，须小于 256。
    /// _E 为大型机扩展模块，_A 为小型机扩展链接模块，_Mini 为小型机扩展模块。
    /// </summary>
    public enum ExpansionModuleType
    {
        #region 小型机扩展模块
        /// <summary>
        /// Values jump between groups, after 0x0E, 0x1B and 0x2B. A table indexed by these values
        /// needs at least 0x44 entries.
        /// </summary>
        E3AR08T_Mini = 0x00,
        _8R_Mini = 0x01,
        _8T_Mini = 0x02,
        _8X_Mini = 0x03,
        _16XR_Mini = 0x04,
        _16R_Mini = 0x05,
        _16DT_Mini = 0x06,
        AO = 0x07,
        AIO_V01 = 0x08,
        AI = 0x09,
        _16XT_Mini = 0x0A,
        _16DR_Mini = 0x0B,
        _32XR_Mini = 0x0C,
        _32XT_Mini = 0x0D,
        E3AT04T_Mini = 0x0E,
        #endregion

        #region 大型机扩展模块
        _16XT_E = 0x14,
        _16XR_E = 0x15,
        _16DR_E = 0x16,
        _16DT_E = 0x17,
        _16RN_E = 0x18,
        _8R_E = 0x19,
        _8T_E = 0x1A,
        _8X_E = 0x1B,
        /// <summary>
        /// Values jump here from 0x1B to 0x24.
        /// </summary>
        _AD2DA2 = 0x24,
        _8T = 0x25,
        _TM2DA = 0x26,
        _8TN = 0x27,
        _8AI_E = 0x28,
        HC1_16AT_FCM = 0x29,
        /// <summary>表中没有格式的模拟量输入输出模块</summary>
        AIO_V02 = 0x2A,
        _AM6AE2DA2 = 0x2B,
        #endregion

        #region 小型机扩展链接模块
        _16XT_A = 0x3C,
        _16XR_A = 0x3D,
        _16DR_A = 0x3E,
        _16DT_A = 0x3F,
        _16RN_A = 0x40,
        _8R_A = 0x41,
        _8T_A = 0x42,
        _8X_A = 0x43,
        #endregion
    }
}
