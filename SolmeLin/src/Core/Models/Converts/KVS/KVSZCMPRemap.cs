/*
 * Converts a two-operand KVS unit, optionally fed by a load unit lda, into a converted unit with
 * four operands: input, the two remapped operands and an output. GetContext reserves three bool
 * sequence values, and ToUnitST uses the first as the output. A missing context or a failed remap
 * returns the raw form from ToUnitAIn.
 */
using SolmeLin.Utility.Files.KVS;
using System;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSZCMPRemap : KVSUnitRemap
    {
        /// <summary>
        /// Unlike the format in KVSCMPRemap, this one is not marked temporary.
        /// </summary>
        protected static readonly KVSUnitRemapUsedValueFormat ResultBool = new KVSUnitRemapUsedValueFormat
        {
            ValueType = ValueModel.Types.Bool,
            IsSequence = true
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
            string src2 = null;
            // Here dist holds the input name and temp holds the output name. Each falls back from
            // the suffix entry to TempIn/TempOut, and then to "LW_T".
            string dist = su?.TempIn ?? TempIn ?? "LW_T";
            string temp = su?.TempOut ?? TempOut ?? "LW_T";
            if (!project.RemapContexts.TryGetValue(unit, out context))
            {
                return this.ToUnitAIn(unit, dist, temp);
            }
            temp = context.UsedValues[0].Value;
            // On failure the out parameter has already overwritten dist, so the load operand's own
            // text is passed instead.
            if (lda != null && !project.Remap(lda.Args[0], format.Formats.FirstOrDefault(), out dist))
            {
                return this.ToUnitAIn(unit, lda.Args[0].ToString(), temp);
            }
            // Args[0] and Args[1] take the second and third format entries, so the target format
            // needs at least three.
            if (!project.Remap(unit.Args[0], format.Formats[1], out src1))
            {
                return this.ToUnitAIn(unit, dist, temp);
            }
            if (!project.Remap(unit.Args[1], format.Formats[2], out src2))
            {
                return this.ToUnitAIn(unit, dist, temp);
            }
            result.Args.Add(dist);
            result.Args.Add(src1);
            result.Args.Add(src2);
            result.Args.Add(temp);
            return result;
        }
    }
}
