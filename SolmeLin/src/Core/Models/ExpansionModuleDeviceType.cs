namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 扩展模块所属系列。
    /// </summary>
    public enum ExpansionModuleDeviceType
    {
        /// <summary>小型机的扩展模块</summary>
        MINI = 0x00,
        /// <summary>大型机的扩展模块</summary>
        EXPANSION = 0x01,
        /// <summary>小型机的扩展链接模块，只能作为 1 号模块（本体 IO）</summary>
        EXT_MINI = 0x02
    }
}
