/*
 * Two remaps share one behaviour: each takes the base ToUnitIn conversion unchanged and adds the
 * constant K2 after the operands the base has already placed.
 */
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSASCRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnitIn(KVSConvertProject project, KVSUnit unit, KVSUnit lda, KVSUnit sta)
        {
            KVSConvertUnit unit0 = base.ToUnitIn(project, unit, lda, sta);
            // Because it is added after the base call, K2 is always the last operand.
            unit0.Args.Add("K2");
            return unit0;
        }

    }
    public class KVSRASCRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnitIn(KVSConvertProject project, KVSUnit unit, KVSUnit lda, KVSUnit sta)
        {
            KVSConvertUnit unit0 = base.ToUnitIn(project, unit, lda, sta);
            unit0.Args.Add("K2");
            return unit0;
        }
    }
}
