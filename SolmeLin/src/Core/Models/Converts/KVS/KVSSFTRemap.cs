/*
 * Converts a KVS unit into a call of a generated unit function. GetContext asks the project for a
 * unique unit function for the unit. ToUnit and ToNextIn later find that function again through
 * project.RemapContexts, so GetContext must have run for the unit first. When the context or its
 * function is missing, ToUnit falls back to ToUnitA.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    using SolmeLin.Utility.Files.KVS;

    //多重数据转移指令
    public class KVSSFTRemap : KVSUnitRemap
    {
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            return new KVSUnitRemapContext(unit) { IsNeedUnitFunc = true, IsNeedUnitFuncUnique = true };
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext _context = null;
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return ToUnitA(unit);
            KVSConvertUnitFunc _func = _context.UnitFunc;
            if (_func == null)
                return ToUnitA(unit);
            var ccu = target?.Clone();
            string _dst = null;
            string _src = null;
            // The high nibble of Row picks the form. For example, 0x13 & 0xF0 = 0x10 passes only
            // the function name. Any other nibble also passes Args[0] and Args[1], each remapped
            // to the format of the function's matching parameter, and either remap failing falls
            // back to ToUnitA.
            if ((unit.Row & 0xF0) == 0x10)
            {
                ccu.Args.Add(_func.Name);
            }
            else
            {
                if (!project.Remap(unit.Args[0], _func.Args[0].Format, out _dst))
                    return ToUnitA(unit);
                if (!project.Remap(unit.Args[1], _func.Args[1].Format, out _src))
                    return ToUnitA(unit);
                ccu.Args.Add(_func.Name);
                ccu.Args.Add(_dst);
                ccu.Args.Add(_src);
            }
            return ccu;
        }

        public override KVSConvertNetwork ToNextIn(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext _context = null;
            if (!project.RemapContexts.TryGetValue(unit, out _context))
                return null;
            KVSConvertUnitFunc _func = _context.UnitFunc?.Next;
            KVSConvertNetwork _ccn = null;
            var ccu = target?.Clone();
            // Only the 0x10 form yields a network, holding one inverted call to the function's
            // Next; other rows return null, as a missing context does.
            if ((unit.Row & 0xF0) == 0x10)
            {
                ccu.IsInvert = true;
                ccu.Args.Add(_func.Name);
                _ccn = new KVSConvertNetwork();
                _ccn.Items.Add(ccu);
            }
            return _ccn;
        }
    }
}
