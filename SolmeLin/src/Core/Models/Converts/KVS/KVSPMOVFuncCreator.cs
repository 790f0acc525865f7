/*
 * Builds the C text of a bit-field move between two word or double-word values and wraps it, with
 * its S, D and A parameters, in a KVSConvertUnitFunc.
 */
using System.Linq;
using System.Text;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSPMOVFuncCreator : KVSConvertFuncCreator
    {
        protected static readonly ValueFormat WORD = new ValueFormat("W", ValueModel.Types.WORD);
        protected static readonly ValueFormat UWORD = new ValueFormat("W", ValueModel.Types.UINT);
        protected static readonly ValueFormat UDWORD = new ValueFormat("D", ValueModel.Types.UDINT);

        public override KVSConvertUnitFunc ToUnitFunc(ushort level, uint flag)
        {
            KVSConvertUnitFunc func = null;
            StringBuilder bd = new StringBuilder();

            // Level 1 selects the double-word variant and any other level the word variant. The
            // flag is appended to the name, so level 1 with flag 3 gives Func_PMOVD_3.
            string func_name = string.Format("{0}_{1}", level==1? "Func_PMOVD":"Func_PMOVW", flag);
            string tc = level == 1 ? "UDWORD" : "UWORD";
            ValueFormat vf = level == 1 ? UDWORD : UWORD;

            bd.Append(string.Format("void {0}({1} S, {1} D, WORD A)\n{{\n", func_name, tc));
            // First A[2] bits of D[0] starting at bit A[1] are cleared, then they are filled from
            // S[0] starting at bit A[0]. For A = {4, 8, 3}, the mask is 7 and S bits 4 to 6 land
            // in D bits 8 to 10.
            bd.Append(string.Format("\tD[0] &= ~(((1<<A[2])-1)<<A[1]);\n"));
            bd.Append(string.Format("\tD[0] |= (((S[0]>>A[0])&((1<<A[2])-1))<<A[1]);\n"));
            bd.Append(string.Format("}}\n"));

            func = new KVSConvertUnitFunc(func_name);
            func.Text = bd.ToString();
            func.Args.Add(new KVSConvertFuncArg(func, vf, tc, "S"));
            func.Args.Add(new KVSConvertFuncArg(func, vf, tc, "D"));
            func.Args.Add(new KVSConvertFuncArg(func, WORD, "WORD", "A"));

            return func;
        }
    }
}
