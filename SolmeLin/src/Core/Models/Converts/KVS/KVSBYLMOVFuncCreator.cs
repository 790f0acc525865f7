/*
 * Builds the C text of a byte-block copy over word arrays and wraps it in a KVSConvertUnitFunc
 * with parameters S, D and A. A[0] and A[1] are byte offsets and A[2] is a byte count. This
 * routine mirrors the BYBMOV one but with the opposite byte order: an even offset is the low half
 * of word offset >> 1 and an odd offset the high half. The emitted name and body do not depend on
 * level or flag.
 */
using System.Linq;
using System.Text;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSBYLMOVFuncCreator : KVSConvertFuncCreator
    {
        protected static readonly ValueFormat WORD = new ValueFormat("W", ValueModel.Types.WORD);
        protected static readonly ValueFormat UWORD = new ValueFormat("W", ValueModel.Types.UINT);

        public override KVSConvertUnitFunc ToUnitFunc(ushort level, uint flag)
        {
            KVSConvertUnitFunc func = null;
            StringBuilder bd = new StringBuilder();

            string func_name = "func_BYLMOV";
            string tc = "UWORD" ;
            ValueFormat vf = UWORD;

            bd.Append(string.Format("void {0}({1} S, {1} D, WORD A)\n{{\n", func_name, tc));
            bd.Append(string.Format("\tint i;\n"));
            // With equal parities, the partial words at each end are patched byte by byte before
            // whole words are copied. For A = {1, 1, 3}, byte 1 goes into the high half of D word
            // 0. Then S and D each move on 1 word and one full word, bytes 2 and 3, is copied.
            bd.Append(string.Format("\tif (!((A[0]&1)^(A[1]&1)))\n\t{{\n"));
            bd.Append(string.Format("\t\tif (A[0]&1) D[A[1]>>1] = ((D[A[1]>>1]&0x00FF)|(S[A[0]>>1]&0xFF00));\n"));
            bd.Append(string.Format("\t\tif ((A[0]+A[2])&1) D[(A[1]+A[2])>>1] = ((D[(A[1]+A[2])>>1]&0xFF00)+(S[(A[0]+A[2])>>1]&0x00FF));\n"));
            bd.Append(string.Format("\t\tS += ((A[0]+1)>>1); D += ((A[1]+1)>>1);\n"));
            bd.Append(string.Format("\t\tfor (i = ((A[2]-(A[0]&1))>>1)-1; i >= 0; i--) D[i] = S[i];\n"));
            // The parities differ, so each destination word takes the high half of one source word
            // as its low half and the low half of the next source word as its high half.
            bd.Append(string.Format("\t}} else if (!(A[1]&1)) {{\n"));
            bd.Append(string.Format("\t\tif (A[2]&1) D[(A[1]+A[2])>>1] = ((D[(A[1]+A[2])>>1]&0xFF00)|(S[(A[0]+A[2])>>1]>>8));\n"));
            bd.Append(string.Format("\t\tS += (A[0]>>1); D += (A[1]>>1);\n"));
            bd.Append(string.Format("\t\tfor (i = (A[2]>>1)-1; i >= 0; i--) D[i] = (S[i]>>8)+(S[i+1]<<8);\n"));
            bd.Append(string.Format("\t}} else {{\n"));
            bd.Append(string.Format("\t\tD[A[1]>>1] = ((D[A[1]>>1]&0x00FF)+(S[A[0]>>1]<<8));\n"));
            bd.Append(string.Format("\t\tif ((A[1]+A[2])&1) D[(A[1]+A[2])>>1] = ((D[(A[1]+A[2])>>1]&0xFF00)+(S[(A[0]+A[2])>>1]>>8));\n"));
            bd.Append(string.Format("\t\tS += (A[0]>>1); D += (A[1]>>1)+1;\n"));
            bd.Append(string.Format("\t\tfor (i = (A[2]>>1)-1; i >= 0; i--) D[i] = (S[i]>>8)+(S[i+1]<<8);\n"));
            bd.Append(string.Format("\t}}\n}}\n"));

            func = new KVSConvertUnitFunc(func_name);
            func.Text = bd.ToString();
            // Args are added in the same order as the parameters of the emitted signature.
            func.Args.Add(new KVSConvertFuncArg(func, vf, tc, "S"));
            func.Args.Add(new KVSConvertFuncArg(func, vf, tc, "D"));
            func.Args.Add(new KVSConvertFuncArg(func, WORD, "WORD", "A"));

            return func;
        }
    }
}
