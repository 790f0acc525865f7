/*
 * Remap whose GetContext returns a fresh context for the instruction with IsNeedFuncMacro set.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSFuncMacroRemap : KVSUnitRemap
    {
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, Utility.Files.KVS.KVSUnit unit)
        {
            return new KVSUnitRemapContext(unit)
            {
                IsNeedFuncMacro = true
            };
        }
    }
}
