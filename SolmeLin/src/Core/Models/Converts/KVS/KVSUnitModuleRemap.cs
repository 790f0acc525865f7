/*
 * Builds module and call units from a clone of the default target. KVSMCRemap appends M8151 to the
 * clone. The two call remaps turn a subroutine id into the name of a converted diagram, returning
 * ToUnitA when the module or diagram is not found.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    using SolmeLin.Utility.Files.KVS;
    using System;
    using System.Linq;


    //模块切替指令-主模块
    public class KVSMCRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSConvertUnit ccu = target?.Clone();
            ccu.Args.Add("M8151");
            return ccu;
        }
    }

    //CALL指令
    public class KVSCALLRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSConvertUnit ccu = target?.Clone();
            // The subroutine id is Args[0].Offset cast to int. The module searched is the
            // converted one whose Origin is the unit's grandparent, so CALL resolves only within
            // the unit's own module.
            int sbrid = (int)unit.Args[0].Offset;
            KVSModule omod = unit.Parent.Parent;
            if (omod == null)
                return ToUnitA(unit);
            var mod = project.Modules.FirstOrDefault(_mod => _mod.Origin == omod);
            if (mod == null)
                return ToUnitA(unit);
            var dia = mod.Diagrams.FirstOrDefault(_dia => _dia.SBRID == sbrid);
            if (dia == null)
                return ToUnitA(unit);
            ccu.Args.Add(dia.Target.Name);
            return ccu;
        }
    }

    //ECALL指令
    public class KVSECALLRemap : KVSUnitRemap
    {
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSConvertUnit ccu = target?.Clone();
            // ECALL takes the module name from Args[0].Text and the id from Args[1], so it can
            // reach a diagram in another module. The name match uses string Equals, which is
            // case-sensitive.
            int sbrid = (int)unit.Args[1].Offset;
            string name = unit.Args[0].Text;
            KVSConvertModule mod = project.Modules.FirstOrDefault(_mod => _mod.Origin.Name.Equals(name));
            if (mod == null)
                return ToUnitA(unit);
            var dia = mod.Diagrams.FirstOrDefault(_dia => _dia.SBRID == sbrid);
            if (dia == null)
                return ToUnitA(unit);
            ccu.Args.Add(dia.Target.Name);
            return ccu;
        }
    }
}
