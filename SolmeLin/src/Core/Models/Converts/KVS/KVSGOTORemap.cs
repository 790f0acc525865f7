/*
 * Converts a jump through the base remap, then links an LD contact on M8151 as the Next unit of
 * the result.
 */
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// GOTO指令不转换条件，菇菇屋的GOTO指令会判断特殊M8151（SM13），需要特殊添加
    /// </summary>
    public class KVSGOTORemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            var unitc = base.ToUnit(project,unit);

            var destsm13 = new KVSConvertUnit()
            {
                InstType = LadderUnitModel.Types.LD,
                RelateX = -1,
            };
            destsm13.Args.Add("M8151");
            unitc.Next = destsm13;
            return unitc;
        }
    }
}
