/*
 * Converts a KVS unit between an optional load unit lda and store unit sta, in the same way as
 * KVSPOWRemap but without a separate operand. Suffix 4 takes the remapped input and output
 * directly. Suffixes 0 to 3 run the main unit on "LF_T" twice and link WTOF/FTOW or DTOF/FTOD
 * units to the input and output. No remap context is reserved or read.
 */
using SolmeLin.Utility.Files.KVS;
using System.Linq;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSROOTRemap : KVSUnitRemap
    {
        /// <summary>
        /// These are cloned for each use, so their RelateY offsets (-1 for WTOF/DTOF, 1 for
        /// FTOW/FTOD) carry into every chain.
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
        public override KVSConvertUnit ToUnitIn(KVSConvertProject project, KVSUnit unit, KVSUnit lda, KVSUnit sta)
        {
            var suffix = (byte)(unit.Row & 0x7);
            var su = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            KVSConvertUnit result = (su?.TargetUnit?.Clone()) ?? target?.Clone();
            LadderUnitFormat format = LadderUnitModel.Formats[(int)result.InstType];
            string src = su?.TempIn ?? TempIn ?? "LW_T";
            string dist = su?.TempOut ?? TempOut ?? "LW_T";
            // On a failed remap the raw-form unit is returned.
            if (lda != null && !project.Remap(lda.Args[0], format.Formats.FirstOrDefault(), out src))
            {
                return this.ToUnitAIn(unit, lda.Args[0].ToString(), sta?.Args[0]?.ToString() ?? dist);
            }
            // The store operand is remapped after the load operand, so if it fails, src already
            // holds the remapped load operand or the fallback name.
            if (sta != null && !project.Remap(sta.Args[0], format.Formats.LastOrDefault(), out dist))
            {
                return this.ToUnitAIn(unit, src, sta.Args[0].ToString());
            }
            if (suffix == 4)
            {
                result.Args.Add(src);
                result.Args.Add(dist);
                return result;
            }
            else
            {
                result.Args.Add("LF_T");
                result.Args.Add("LF_T");
                // Suffixes 0 and 1 chain WTOF then FTOW, and 2 and 3 chain DTOF then FTOD;
                // suffixes 5 to 7 leave only the main unit.
                KVSConvertUnit uTof = (suffix == 1 || suffix == 0) ? WTOF : (suffix == 2 || suffix == 3) ? DTOF : null;
                if (uTof != null)
                {
                    uTof = uTof.Clone();
                    result.Next = uTof;
                    uTof.Args.Add(src);
                    uTof.Args.Add("LF_T");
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
