using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 扩展模块类型码的换算。
    /// </summary>
    public static class ModuleHepler
    {
        /// <summary>
        /// 模块回报的类型码就是扩展模块类型的数值。表中没有这一格时，把它当作基本种类，找大型机系列中的同种模块。
        /// </summary>
        public static ExpansionModuleType GetTypeByCode(byte code)
        {
            // Formats is indexed by the code itself, so it needs an entry at every index a module
            // can report. Null entries are skipped by the fallback search.
            var format = ExpansionUnitModuleParams.Formats[code]
                ?? ExpansionUnitModuleParams.Formats.FirstOrDefault(f => f != null
                    && f.DeviceType == ExpansionModuleDeviceType.EXPANSION && (int)f.BaseType == code);
            // With no match at all, the raw code is cast to the enum, so the result may have no
            // named member.
            return format?.Type ?? (ExpansionModuleType)code;
        }
    }
}
