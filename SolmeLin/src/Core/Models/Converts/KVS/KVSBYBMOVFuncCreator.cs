/*
 * Builds the C text of a byte-block copy over word arrays and wraps it, with its parameter list,
 * in a KVSConvertUnitFunc. A[0] and A[1] are source and destination byte offsets and A[2] is a
 * byte count. Each offset is split into a word index (offset >> 1) and a half: an even offset is
 * the high half of that word and an odd offset the low half. The function name and body are the
 * same on every call.
 */
using System.Linq;
using System.Text;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSBYBMOVFuncCreator : KVSConvertFuncCreator
    {
        protected static readonly ValueFormat WORD = new ValueFormat("W", ValueModel.Types.WORD);
        protected static readonly ValueFormat UWORD = new ValueFormat("W", ValueModel.Types.UINT);

        public override KVSConvertUnitFunc ToUnitFunc(ushort level, uint flag)
        {
            KVSConvertUnitFunc func = null;
            StringBuilder bd = new StringBuilder();

            string func_name = "func_BYBMOV";
            string tc = "UWORD";
            ValueFormat vf = UWORD;

            // The emitted routine takes one of three branches depending on the parities of A[0]
            // and A[1]. Braces meant for the C text are doubled because string.Format reads single
            // braces as placeholders.
            bd.Append(string.Format("void {0}({1} S, {1} D, WORD A)\n{{\n", func_name, tc));
            bd.Append(string.Format("\tint i;\n"));
            // With equal parities, a leading odd byte and a trailing even byte are copied singly
            // and the rest is copied as whole words. For A = {1, 3, 4}, byte 1 goes into the low
            // half of D word 1 and byte 4 into the high half of D word 3. S then advances 1 word
            // and D 2 words, and one whole word is copied.
            bd.Append(string.Format("\tif (!((A[0]&1)^(A[1]&1)))\n\t{{\n"));
            bd.Append(string.Format("\t\tif (A[0]&1) D[A[1]>>1] = ((D[A[1]>>1]&0xFF00)|(S[A[0]>>1]&0x00FF));\n"));
            bd.Append(string.Format("\t\tif ((A[0]+A[2])&1) D[(A[1]+A[2])>>1] = ((D[(A[1]+A[2])>>1]&0x00FF)+(S[(A[0]+A[2])>>1]&0xFF00));\n"));
            bd.Append(string.Format("\t\tS += ((A[0]+1)>>1); D += ((A[1]+1)>>1);\n"));
            bd.Append(string.Format("\t\tfor (i = ((A[2]-(A[0]&1))>>1)-1; i >= 0; i--) D[i] = S[i];\n"));
            // The parities differ, so each destination word is assembled from the low half of one
            // source word and the high half of the next.
            bd.Append(string.Format("\t}} else if (!(A[1]&1)) {{\n"));
            bd.Append(string.Format("\t\tif (A[2]&1) D[(A[1]+A[2])>>1] = ((D[(A[1]+A[2])>>1]&0x00FF)|(S[(A[0]+A[2])>>1]<<8));\n"));
            bd.Append(string.Format("\t\tS += (A[0]>>1); D += (A[1]>>1);\n"));
            bd.Append(string.Format("\t\tfor (i = (A[2]>>1)-1; i >= 0; i--) D[i] = (S[i]<<8)+(S[i+1]>>8);\n"));
            bd.Append(string.Format("\t}} else {{\n"));
            bd.Append(string.Format("\t\tD[A[1]>>1] = ((D[A[1]>>1]&0xFF00)+(S[A[0]>>1]>>8));\n"));
            bd.Append(string.Format("\t\tif ((A[1]+A[2])&1) D[(A[1]+A[2])>>1] = ((D[(A[1]+A[2])>>1]&0x00FF)+(S[(A[0]+A[2])>>1]<<8));\n"));
            bd.Append(string.Format("\t\tS += (A[0]>>1); D += (A[1]>>1)+1;\n"));
            bd.Append(string.Format("\t\tfor (i = (A[2]>>1)-1; i >= 0; i--) D[i] = (S[i]<<8)+(S[i+1]>>8);\n"));
            bd.Append(string.Format("\t}}\n}}\n"));

            func = new KVSConvertUnitFunc(func_name);
            func.Text = bd.ToString();
            func.Args.Add(new KVSConvertFuncArg(func, vf, tc, "S"));
            func.Args.Add(new KVSConvertFuncArg(func, vf, tc, "D"));
            func.Args.Add(new KVSConvertFuncArg(func, WORD, "WORD", "A"));

            return func;
        }
    }
}
