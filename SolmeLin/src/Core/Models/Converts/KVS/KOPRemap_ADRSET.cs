/*
 * Converts address-set, address increment/decrement and address add/subtract instructions into
 * calls of a project unit function. Each ToUnit picks a target template by the low three bits of
 * Row, looks up the unit function under a key built from the instruction code and a flag from
 * GetUnitFuncFlag, remaps the operands, and appends the function name followed by the remapped
 * operands. GetContext stores that same flag with IsNeedUnitFunc set, so the context and the
 * lookup in ToUnit agree on the flag. Any failed step falls back to ToUnitA.
 */
using System.Linq;

using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// 顺控地址置数重映射基类,查询uint就只需要0，查询Bit就是0，查询字或者双字就是1
    /// </summary>
    public class KVSAddressRemap : KVSUnitRemap
    {
        /// <summary>
        /// The default flag is 0 for every unit; KVSADRSETRemap and KVSAddress2Remap override it to
        /// return 1 for some units.
        /// </summary>
        protected virtual uint GetUnitFuncFlag(KVSUnit unit) { return 0; }
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            return new KVSUnitRemapContext(unit)
            {
                IsNeedUnitFunc = true,
                UnitFuncFlag = GetUnitFuncFlag(unit),
            };
        }

    }

    /// <summary>
    /// 顺控地址置数重映射
    /// </summary>
    public class KVSADRSETRemap : KVSAddressRemap
    {
        protected static readonly ValueFormat BOOL = new ValueFormat("B", ValueModel.Types.ABIT, true, true, 0, new ValueRegex[0], null, null, null, null);
        protected static readonly ValueFormat WORD = new ValueFormat("W", ValueModel.Types.WORD, true, true, 0, new ValueRegex[0], null, null, null, null);
        protected static readonly ValueFormat DWORD = new ValueFormat("D", ValueModel.Types.LONG, true, true, 0, new ValueRegex[0], null, null, null, null);
        protected override uint GetUnitFuncFlag(KVSUnit unit)
        {
            // Flag 0 when the first operand is a bit device and 1 otherwise; it picks both the
            // unit-function variant and whether the source is remapped as BOOL or WORD.
            return unit.Args[0].IsOriginBit ? 0u : 1u;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            // The suffix is Row masked to its low three bits, so 0 to 7; for example Row 0x0B
            // gives 3. A suffix entry with a target template wins, otherwise the class-wide target
            // is cloned.
            var suffix = (byte)(unit.Row & 0x07);
            var suffixmap = Suffixs.FirstOrDefault((sr) => sr.Code == suffix);

            var item = suffixmap?.TargetUnit?.Clone();

            if (item == null)
            {
                item = target?.Clone();
            }
            var destunit = item;

            var descformat = LadderUnitModel.Formats[(int)destunit.InstType];

            KVSConvertUnitFunc unitfunc;
            
            string srcarg = null;
            string dstarg;

            // A target instruction type with no entry in LadderUnitModel.Formats cannot be
            // converted, so ToUnitA is used instead.
            if(descformat == null) { return ToUnitA(unit); }
            var code = unit.Code;
            var flag = GetUnitFuncFlag(unit);
            // The code goes in the high 32 bits and the flag in the low bits: code 5 with flag 1
            // gives 0x0000000500000001.
            var key = (((ulong)code << 32) + flag);
            if(!project.UnitFuncs.TryGetValue(key,out unitfunc)) { return ToUnitA(unit); }

            // Only one of these two source remaps runs, chosen by the flag; the destination in
            // Args[1] is always remapped as a double word.
            if (flag == 0 && !project.Remap(unit.Args[0], BOOL, out srcarg)) { return ToUnitA(unit); }
            if (flag == 1 && !project.Remap(unit.Args[0], WORD, out srcarg)) { return ToUnitA(unit); }
            if (!project.Remap(unit.Args[1], DWORD, out dstarg)) { return ToUnitA(unit); }

            // The emitted arguments are the function name, then the source, then the destination.
            destunit.Args.Add(unitfunc.Name);
            destunit.Args.Add(srcarg);
            destunit.Args.Add(dstarg);
            return destunit;
        }

    }

    /// <summary>
    /// 地址转换重映射抽象类
    /// </summary>
    public class KVSAddress1Remap : KVSAddressRemap
    {
        protected static readonly ValueFormat DWORD = new ValueFormat("D", ValueModel.Types.LONG, true, true, 0, new ValueRegex[0], null, null, null, null);
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {

            var suffix = (byte)(unit.Row & 0x07);

            var item = Suffixs.FirstOrDefault((sr) => sr.Code == suffix)?.TargetUnit?.Clone();

            if (item == null)
            {

                item = target?.Clone();
            }
            var destunit = item;

            var descformat = LadderUnitModel.Formats[(int)destunit.InstType];

            KVSConvertUnitFunc unitfunc;

            string srcarg;

            if (descformat == null) { return ToUnitA(unit); }
            var code = unit.Code;
            var flag = GetUnitFuncFlag(unit);
            // No override here, so the flag is always 0 and the key is just the code shifted into
            // the high 32 bits.
            var key = (((ulong)code << 32) + flag);
            if (!project.UnitFuncs.TryGetValue(key, out unitfunc)) { return ToUnitA(unit); }

            // Only the second operand is remapped and passed on; Args[0] is not read.
            if (!project.Remap(unit.Args[1], DWORD, out srcarg)) { return ToUnitA(unit); }

            destunit.Args.Add(unitfunc.Name);
            destunit.Args.Add(srcarg);
            return destunit;

        }
    }
    /// <summary>
    /// 地址自增
    /// </summary>
    public class KVSADRINCRemap : KVSAddress1Remap
    {
    }
    /// <summary>
    /// 地址自减
    /// </summary>
    public class KVSADRDECRemap : KVSAddress1Remap
    {
    }

    /// <summary>
    /// 地址二参数操作重映射抽象类
    /// </summary>
    public class KVSAddress2Remap : KVSAddressRemap
    {
        protected static readonly ValueFormat WORD = new ValueFormat("W", ValueModel.Types.WORD, true, true, 0, new ValueRegex[0], null, null, null, null);
        protected static readonly ValueFormat DWORD = new ValueFormat("D", ValueModel.Types.LONG, true, true, 0, new ValueRegex[0], null, null, null, null);
        protected override uint GetUnitFuncFlag(KVSUnit unit)
        {
            var suffix = (byte)(unit.Row & 0x07);
            // Suffix 3 gives flag 1 and a double-word first operand; every other suffix gives flag
            // 0 and a word operand. For example Row 0x13 has suffix 3, so flag 1.
            return (suffix == 3) ? 1u : 0u;
        }
        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {

            var suffix = (byte)(unit.Row & 0x07);

            var item = Suffixs.FirstOrDefault((sr) => sr.Code == suffix)?.TargetUnit?.Clone();

            if (item == null)
            {

                item = target?.Clone();
            }
            var destunit = item;


            var descformat = LadderUnitModel.Formats[(int)destunit.InstType];

            KVSConvertUnitFunc unitfunc;

            string nspcarg = null;
            string dstarg;

            if (descformat == null) { return ToUnitA(unit); }
            var code = unit.Code;
            var flag = GetUnitFuncFlag(unit);
            var key = (((ulong)code << 32) + flag);
            if (!project.UnitFuncs.TryGetValue(key, out unitfunc)) { return ToUnitA(unit); }

            // The first operand's format follows the flag: DWORD for flag 1, WORD for flag 0.
            if (flag == 1 && !project.Remap(unit.Args[0], DWORD, out nspcarg)) { return ToUnitA(unit); }
            if (flag == 0 && !project.Remap(unit.Args[0], WORD, out nspcarg)) { return ToUnitA(unit); }
            if (!project.Remap(unit.Args[1], DWORD, out dstarg)) { return ToUnitA(unit); }

            destunit.Args.Add(unitfunc.Name);
            destunit.Args.Add(nspcarg);
            destunit.Args.Add(dstarg);
            return destunit;

        }
    }
    /// <summary>
    /// 地址加法
    /// </summary>
    public class KVSADRADDRemap : KVSAddress2Remap
    {
    }
    /// <summary>
    /// 地址减法
    /// </summary>
    public class KVSADRSUBRemap : KVSAddress2Remap
    {
    }
}
