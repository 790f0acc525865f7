/*
 * Remap whose GetContext returns a fresh context for the instruction with IsNeedUnitFunc set.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSUnitFuncRemap : KVSUnitRemap
    {
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, Utility.Files.KVS.KVSUnit unit)
        {
            return new KVSUnitRemapContext(unit)
            {
                IsNeedUnitFunc = true
            };
        }
    }
}
