/*
 * Converts a KVS unit into one ladder instruction whose operands are the remapped load value, the
 * unit's own operand and the store target, then chains a one-row-lower inversion of that store
 * target through Next. The suffix taken from Row picks the target unit and the temporary register
 * names, and any failed remap returns ToUnitAIn's raw form instead.
 */
using SolmeLin.Utility.Files.KVS;
using System.Linq;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSENRRemap : KVSUnitRemap
    {
        /// <summary>
        /// The inversion goes one row below the main instruction and works in place on its result.
        /// </summary>
        protected static readonly KVSConvertUnit INV = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.WINV,
            RelateY = 1,
        };
        protected static readonly KVSConvertUnit INVD = new KVSConvertUnit
        {
            InstType = LadderUnitModel.Types.INVD,
            RelateY = 1,
        };
        public override KVSConvertUnit ToUnitIn(KVSConvertProject project, KVSUnit unit, KVSUnit lda, KVSUnit sta)
        {
            // Only the low three bits of Row count, so Row 0x0B gives suffix 3.
            var suffix = (byte)(unit.Row & 0x7);
            var su = Suffixs.FirstOrDefault(_sr => _sr.Code == suffix);
            KVSConvertUnit result = (su?.TargetUnit?.Clone()) ?? target?.Clone();
            LadderUnitFormat format = LadderUnitModel.Formats[(int)result.InstType];
            string src1 = null;
            // With no load or store unit, these defaults stay as the first and last operands.
            string src = su?.TempIn ?? TempIn ?? "LW_T";
            string dist = su?.TempOut ?? TempOut ?? "LW_T";
            // A failed load, store or operand remap returns the raw form.
            if (lda != null && !project.Remap(lda.Args[0], format.Formats.FirstOrDefault(), out src))
            {
                return this.ToUnitAIn(unit, lda.Args[0].ToString(), sta?.Args[0]?.ToString() ?? dist);
            }
            if (sta != null && !project.Remap(sta.Args[0], format.Formats.LastOrDefault(), out dist))
            {
                return this.ToUnitAIn(unit, src, sta.Args[0].ToString());
            }
            if (!project.Remap(unit.Args[0], format.Formats[1], out src1))
            {
                return this.ToUnitAIn(unit, src, dist);
            }
            result.Args.Add(src);
            result.Args.Add(src1);
            result.Args.Add(dist);
            {
                // Suffixes 0 and 1 (.U, .S) use the word inversion; 2 and 3 (.D, .L) use INVD.
                var inv = (suffix == 0 || suffix == 1) ? INV : INVD;
                // Any suffix other than 0 or 1 reaches INVD, and Args go onto the clone so the
                // shared static template stays empty.
                inv = inv.Clone();
                result.Next = inv;
                inv.Args.Add(dist);
                inv.Args.Add(dist);
            }
            return result;
        }
    }
}
