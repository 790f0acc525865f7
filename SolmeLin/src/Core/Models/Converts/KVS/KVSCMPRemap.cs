/*
 * Converts a KVS unit, optionally fed by a preceding load unit lda, into a three-operand converted
 * unit: input, remapped operand and output. GetContext reserves three temporary bool values, and
 * ToUnitST takes its output from the first of them. A missing context or a failed remap returns
 * the raw form from ToUnitAIn.
 */
using SolmeLin.Utility.Files.KVS;
using System;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSCMPRemap : KVSUnitRemap
    {
        protected static readonly KVSUnitRemapUsedValueFormat ResultBool = new KVSUnitRemapUsedValueFormat
        {
            ValueType = ValueModel.Types.Bool,
            IsSequence = true,
            IsTemporary = true,
        };
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext result = new KVSUnitRemapContext(unit);
            result.UsedValues.Add(new KVSUnitRemapUsedValue(result, ResultBool));
            result.UsedValues.Add(new KVSUnitRemapUsedValue(result, ResultBool));
            result.UsedValues.Add(new KVSUnitRemapUsedValue(result, ResultBool));
            return result;
        }
        public override KVSConvertUnit ToUnitST(KVSConvertProject project, KVSUnit unit, KVSUnit lda)
        {
            var suffix = (byte)(unit.Row & 0x7);
            var su = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            KVSConvertUnit result = (su?.TargetUnit?.Clone()) ?? target?.Clone();
            StringBuilder builder = new StringBuilder();
            LadderUnitFormat format = LadderUnitModel.Formats[(int)result.InstType];
            KVSUnitRemapContext context = null;
            string src1 = null;
            // Temporary operand names fall back from the suffix entry to the class-wide
            // TempIn/TempOut, and then to the literal "LW_T".
            string tempin = su?.TempIn ?? TempIn ?? "LW_T";
            string tempout = su?.TempOut ?? TempOut ?? "LW_T";
            if (!project.RemapContexts.TryGetValue(unit, out context))
            {
                return this.ToUnitAIn(unit, tempin, tempout);
            }
            tempout = context.UsedValues[0].Value;
            // Without lda, the input stays the fallback name. On failure the out parameter has
            // already replaced tempin, so the load operand's own text is passed instead.
            if (lda != null && !project.Remap(lda.Args[0], format.Formats.FirstOrDefault(), out tempin))
            {
                return this.ToUnitAIn(unit, lda.Args[0].ToString(), tempout);
            }
            // The operand is remapped with the second entry of the target format.
            if (!project.Remap(unit.Args[0], format.Formats[1], out src1))
            {
                return this.ToUnitAIn(unit, tempin, tempout);
            }
            result.Args.Add(tempin);
            result.Args.Add(src1);
            result.Args.Add(tempout);
            return result;
        }
    }
}
