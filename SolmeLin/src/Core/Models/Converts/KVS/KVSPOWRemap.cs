/*
 * Converts a KVS unit, with an optional load unit lda and store unit sta around it, into a
 * converted unit. For suffix 4, the main unit uses the remapped input and output directly. For
 * suffixes 0 to 3, the main unit runs on "LF_T" and is linked to a WTOF or DTOF unit (input,
 * "LF_T") and then to an FTOW or FTOD unit ("LF_T", output). ToUnitIn does not read the remap
 * context.
 */
using SolmeLin.Utility.Files.KVS;
using System;
using System.Linq;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSPOWRemap : KVSUnitRemap
    {
        /// <summary>
        /// This is the only value GetContext reserves, one per unit whose suffix is not 4.
        /// </summary>
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat
        {
            ValueType = ValueModel.Types.Proto,
            IsLocal = true,
            IsTemporary = true
        };
        
        /// <summary>
        /// The templates are cloned before use, so every chain keeps RelateY -1 for WTOF/DTOF and 1
        /// for FTOW/FTOD.
        /// </summary>
        protected static readonly KVSConvertUnit WTOF = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.WTOF,
            RelateY = -1,
        };
        
        protected static readonly KVSConvertUnit DTOF = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.DTOF,
            RelateY = -1,
        };
        
        protected static readonly KVSConvertUnit FTOW = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.FTOW,
            RelateY = 1,
        };
        
        protected static readonly KVSConvertUnit FTOD = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.FTOD,
            RelateY = 1,
        };
        /// <summary>
        /// Suffix 4 gets no context and so no reserved value; for Row 0x0C the suffix is 4.
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            var suffix = (byte)(unit.Row & 0x7);
            if (suffix == 4)
            {
                return null;
            }
            KVSUnitRemapContext result = new KVSUnitRemapContext(unit);
            result.UsedValues.Add(new KVSUnitRemapUsedValue(result, Temporary));
            return result;
        }
        public override KVSConvertUnit ToUnitIn(KVSConvertProject project, KVSUnit unit, KVSUnit lda, KVSUnit sta)
        {
            var suffix = (byte)(unit.Row & 0x7);
            var su = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            KVSConvertUnit result = (su?.TargetUnit?.Clone()) ?? target?.Clone();
            LadderUnitFormat format = LadderUnitModel.Formats[(int)result.InstType];
            string src1 = null;
            string src = su?.TempIn ?? TempIn ?? "LW_T";
            string dist = su?.TempOut ?? TempOut ?? "LW_T";
            // This operand is remapped first, so on failure src and dist still hold the fallback
            // names. The lda and sta texts are used when present, and those names otherwise.
            if (!project.Remap(unit.Args[0], format.Formats[1], out src1))
            {
                return this.ToUnitAIn(unit, lda?.Args[0]?.ToString() ?? src, sta?.Args[0]?.ToString() ?? dist);
            }
            // A failed load or store operand also returns the raw form.
            if (lda != null && !project.Remap(lda.Args[0], format.Formats.FirstOrDefault(), out src))
            {
                return this.ToUnitAIn(unit, lda.Args[0].ToString(), sta?.Args[0]?.ToString() ?? dist);
            }
            if (sta != null && !project.Remap(sta.Args[0], format.Formats.LastOrDefault(), out dist))
            {
                return this.ToUnitAIn(unit, src, sta.Args[0].ToString());
            }
            if (suffix == 4)
            {
                result.Args.Add(src);
                result.Args.Add(src1);
                result.Args.Add(dist);
                return result;
            }
            else
            {
                result.Args.Add("LF_T");
                result.Args.Add(src1);
                result.Args.Add("LF_T");
                // Suffixes 0 and 1 pick WTOF/FTOW, and 2 and 3 pick DTOF/FTOD. Suffixes 5 to 7 get
                // no pair and keep only the main unit on "LF_T".
                KVSConvertUnit uTof = (suffix == 1 || suffix == 0) ? WTOF : (suffix == 2 || suffix == 3) ? DTOF : null;
                if (uTof != null)
                {
                    uTof = uTof.Clone();
                    result.Next = uTof;
                    uTof.Args.Add(src);
                    uTof.Args.Add("LF_T");
                    // The same suffix test chooses this second template, so it is never null once
                    // uTof is set.
                    uTof.Next = ((suffix == 1 || suffix == 0) ? FTOW : (suffix == 2 || suffix == 3) ? FTOD : null)?.Clone();
                    uTof = uTof.Next;
                    uTof.Args.Add("LF_T");
                    uTof.Args.Add(dist);
                }
            }
            return result;
        }
    }
}
