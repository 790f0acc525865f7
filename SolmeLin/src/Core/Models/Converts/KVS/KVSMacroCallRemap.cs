using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// 宏调用重映射基类
    /// </summary>
    public class KVSMacroCallRemap : KVSUnitRemap
    {
    }
}
