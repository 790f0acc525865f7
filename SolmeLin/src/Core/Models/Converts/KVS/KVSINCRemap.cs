/*
 * Converts with the base rules, then repeats the first operand as an extra argument, so [x]
 * becomes [x, x].
 */
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSINCRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSConvertUnit result = base.ToUnit(project, unit);
            result.Args.Add(result.Args[0]);
            return result;
        }
    }
}
