/*
 * Converts a single-scan conditional jump by splitting it in two. ToUnit replaces the jump with an
 * OUT that stores the current condition in a bit reserved by GetContext. ToPrevIn builds a
 * separate network where a contact on that bit drives the target jump to the address remapped from
 * Args[0]. ToPrevIn returns null when the target has no format, the context is missing or the
 * address cannot be remapped.
 */
using System;
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// 单周期条件跳转
    /// </summary>
    public class KVSSCJRemap : KVSUnitRemap
    {
        /// <summary>
        /// 延迟一周期的条件
        /// </summary>
        private static readonly KVSUnitRemapUsedValueFormat DelayCondition = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.ABIT,
            Description = "延迟单个周期的条件"
        };

        private static readonly KVSConvertUnit LD = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.LD,
            RelateX = -1,
        };

        private static readonly KVSConvertUnit OUT = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.OUT,
        };

        /// <summary>
        /// 判断结果缓存使用值格式
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project,KVSUnit unit)
        {
            var retn = new KVSUnitRemapContext(unit);
            retn.UsedValues.Add(new KVSUnitRemapUsedValue(retn,DelayCondition));
            return retn;
        }
        /// <summary>
        /// 转换缓存结果网格
        /// </summary>
        public override KVSConvertNetwork ToPrevIn(KVSConvertProject project, KVSUnit unit)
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

            KVSUnitRemapContext context = null;
            string address = null;

            if (descformat == null) {  return null; }
            if(!project.RemapContexts.TryGetValue(unit,out context)) { return null; }
            // The jump address is remapped with the target's first format.
            if (!project.Remap(unit.Args[0], descformat.Formats[0], out address)) { return null; }

            var retn = new KVSConvertNetwork();

            var cd = LD.Clone();
            var ld = destunit;
            // The contact reads the bit that OUT writes in ToUnit, so the jump follows the stored
            // condition rather than the live one.
            cd.Args.Add(context.UsedValues[0].Value);
            ld.Args.Add(address);
            retn.SetUnit(cd);
            retn.SetUnit(ld);
            return retn;
        }


        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext context = null;
            // Without a context there is no bit to write, so the instruction falls back to
            // ToUnitA.
            if (!project.RemapContexts.TryGetValue(unit, out context)) { return ToUnitA(unit); }

            var retn = OUT.Clone();
            retn.Args.Add(context.UsedValues[0].Value);
            return retn;
        }
    }
}
