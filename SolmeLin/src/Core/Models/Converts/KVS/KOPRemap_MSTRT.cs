/*
 * Converts macro instructions. KVSMacroHoldRemap reserves a bit-type holding condition per unit;
 * KVSMSTRTRemap sets it and KVSMENDRemap resets it with K1. ToMain emits a separate network in
 * which a contact on that bit comes before the target unit, which carries the macro's main diagram
 * name. KVSMCALLRemap converts a direct macro call into the target unit with that diagram name and
 * no holding bit. Macros are found in project.Modules by matching Origin.Name to the first
 * argument's text, and each failed lookup here returns null rather than falling back to ToUnitA.
 */
using System;
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// 宏启动
    /// </summary>
    public class KVSMacroHoldRemap : KVSUnitRemap
    {
        protected static readonly KVSUnitRemapUsedValueFormat SelfCondition = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.ABIT,
            Description = "自保持宏的条件"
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

        public override KVSConvertNetwork ToMain(KVSConvertProject project, KVSUnit unit)
        {
            // The target template is chosen by the low three bits of Row, falling back to the
            // class-wide target.
            var suffix = (byte)(unit.Row & 0x07);
            var suffixmap = Suffixs.FirstOrDefault((sr) => sr.Code == suffix);

            var item = suffixmap?.TargetUnit?.Clone();

            if (item == null)
            {
                item = target?.Clone();
            }
            var destunit = item;

            var descformat = LadderUnitModel.Formats[(int)destunit.InstType];

            var name = unit.Args[0].Text;

            KVSUnitRemapContext context = null;

            var module = project.Modules.FirstOrDefault((_mod) => _mod.Origin.Name.Equals(name));

            if (descformat == null || module == null) { return null; }
            // Unlike the module version, a missing context gives no network at all, so the call is
            // never emitted without its contact.
            if (!project.RemapContexts.TryGetValue(unit, out context)) { return null; }
            var d = module.MainDiagram;

            var retn = new KVSConvertNetwork();

            var cd = LD.Clone();
            var ld = destunit;
            // The contact reads the holding bit that KVSMSTRTRemap sets and KVSMENDRemap resets.
            cd.Args.Add(context.UsedValues[0].Value);
            ld.Args.Add(d.Name);
            retn.SetUnit(cd);
            retn.SetUnit(ld);
            return retn;
        }
    }

    /// <summary>
    /// 宏调用
    /// </summary>
    public class KVSMCALLRemap : KVSMacroCallRemap
    {

        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            var suffix = (byte)(unit.Row & 0x07);
            var suffixmap = Suffixs.FirstOrDefault((sr) => sr.Code == suffix);

            var item = suffixmap?.TargetUnit?.Clone();

            if (item == null)
            {
                item = target?.Clone();
            }
            var destunit = item;

            var descformat = LadderUnitModel.Formats[(int)destunit.InstType];

            var name = unit.Args[0].Text;

            var module = project.Modules.FirstOrDefault((_mod) => _mod.Origin.Name.Equals(name));

            // No holding bit is involved: the call is emitted in place, without a context.
            if (descformat == null || module == null ) { return null; }
            var d = module.MainDiagram;

            destunit.Args.Add(d.Name);
            return destunit;
        }
    }
    /// <summary>
    /// 宏启动
    /// </summary>
    public class KVSMSTRTRemap : KVSMacroHoldRemap
    {
        protected static readonly KVSConvertUnit SET = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.SET,
        };

        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            var name = unit.Args[0].Text;

            KVSUnitRemapContext context = null;
            var retn = SET.Clone();
            // A missing context yields null, not a ToUnitA fallback as in the module start remap.
            if (!project.RemapContexts.TryGetValue(unit, out context)) { return null; }
            retn.Args.Add(context.UsedValues[0].Value);
            retn.Args.Add("K1");
            return retn;
        }
    }

    /// <summary>
    /// 宏关闭 
    /// </summary>
    public class KVSMENDRemap : KVSMacroHoldRemap
    {
        protected static readonly KVSConvertUnit RST = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.RST,
        };
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            var name = unit.Args[0].Text;
            KVSUnitRemapContext context = null;
            var retn = RST.Clone();
            if (!project.RemapContexts.TryGetValue(unit, out context)) { return null; }
            retn.Args.Add(context.UsedValues[0].Value);
            retn.Args.Add("K1");
            return retn;
        }

    }

}
