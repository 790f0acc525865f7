/*
 * Converts module start and stop instructions into a set or reset of a self-holding bit, plus a
 * separate main network that calls the module. GetContext reserves one bit-type used value per
 * unit; ToUnit on the start and stop subclasses writes SET or RST on that bit with K1. ToMain
 * finds the module whose Origin.Name equals the first argument's text and emits a call to its main
 * diagram. ToMain returns null when no module has that name.
 */
using System;
using System.Linq;

using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// 模块启动
    /// </summary>
    public class KVSModuleHoldRemap : KVSUnitRemap
    {
        /// <summary>
        /// The bit-type value reserved per unit to hold the module's run state; it is UsedValues[0]
        /// in every method below.
        /// </summary>
        protected static readonly KVSUnitRemapUsedValueFormat SelfCondition = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.ABIT,
            Description = "自保持模块的条件"
        };

        protected static readonly KVSConvertUnit LD = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.LD,
            RelateX = -1,
        };

        public override KVSUnitRemapContext GetContext(KVSConvertProject project,KVSUnit unit)
        {
            var retn = new KVSUnitRemapContext(unit);
            retn.UsedValues.Add(new KVSUnitRemapUsedValue(retn,SelfCondition));
            return retn;
        }

        /// <summary>
        /// The call is gated by a contact on the holding bit. A null target makes destunit
        /// null, and the Args access then throws.
        /// </summary>
        public override KVSConvertNetwork ToMain(KVSConvertProject project,KVSUnit unit)
        {
            var name = unit.Args[0].Text;
            var destunit = target?.Clone();
            var module = project.Modules.FirstOrDefault((_mod) => _mod.Origin.Name.Equals(name));
            if (module == null) { return null; }

            var retn = new KVSConvertNetwork();
            KVSUnitRemapContext context = null;
            // Without a recorded context the network holds only the call, with no contact in front
            // of it.
            if (project.RemapContexts.TryGetValue(unit, out context))
            {
                var ld = LD.Clone();
                ld.Args.Add(context.UsedValues[0].Value);
                retn.SetUnit(ld);
            }

            var d = module.MainDiagram;
            destunit.Args.Add(d.Name);
            retn.SetUnit(destunit);
            return retn;
        }
    }
    /// <summary>
    /// 启动模块
    /// </summary>
    public class KVSMDSTRTRemap : KVSModuleHoldRemap
    {
        protected static readonly KVSConvertUnit SET = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.SET,
        };

        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext context = null;
            var retn = SET.Clone();
            // Without a context there is no holding bit to set, so the instruction falls back to
            // ToUnitA.
            if(!project.RemapContexts.TryGetValue(unit,out context)) { return ToUnitA(unit); }
            retn.Args.Add(context.UsedValues[0].Value);
            retn.Args.Add("K1");
            return retn;
        }
    }

    /// <summary>
    /// 停止模块
    /// </summary>
    public class KVSMDSTOPRemap : KVSModuleHoldRemap
    {
        protected static readonly KVSConvertUnit RST = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.RST,
        };

        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext context = null;
            var retn = RST.Clone();
            // Mirrors the start path: the same holding bit and the same K1 argument, but reset.
            if (!project.RemapContexts.TryGetValue(unit, out context)) { return ToUnitA(unit); }
            retn.Args.Add(context.UsedValues[0].Value);
            retn.Args.Add("K1");
            return retn;
        }
    }
}
