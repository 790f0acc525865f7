/*
 * Adapts two flow units by appending operands to the base mapping: KVSJMPRemap adds K1, and
 * KVSENDSRemap adds the span of the remapped S addresses.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    using SolmeLin.Utility.Files.KVS;
    using System;
    using System.Linq;

    //程序跳转指令
    public class KVSJMPRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSConvertUnit ccu = base.ToUnit(project, unit);
            ccu.Args.Add("K1");
            return ccu;
        }
    }

    //结束指令
    public class KVSENDSRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSConvertUnit ccu = base.ToUnit(project, unit);
            // The S range is the first remap whose SamBase is "S"; its lowest and highest
            // TargetOffset give the start and the count. Offsets 10, 11 and 15, for example, give
            // S10 and K6. Without such a range the base unit is returned as is.
            KVSValueRemapRange range = project.Remaps.FirstOrDefault(_r => "S".Equals(_r.SamBase));
            if (range == null)
                return ccu;
            int _fromIndex = range.Items.Select(i => i.TargetOffset).Min();
            int _toInex = range.Items.Select(i => i.TargetOffset).Max();
            ccu.Args.Add($"S{_fromIndex}");
            ccu.Args.Add($"K{_toInex - _fromIndex + 1}");
            return ccu;
        }
    }
}
