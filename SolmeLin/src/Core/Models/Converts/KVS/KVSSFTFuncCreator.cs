/*
 * Generates C helper routines for a shift unit, picking the routine from the high nibble of the
 * unit's Row. 0x1_ gives a routine that sets a static flag, chained to one that clears it. 0x2_
 * gives a clock routine that shifts the range between two pointers by one element and feeds in the
 * flag. 0x3_ gives a routine that clears that range. Operands are bits or words depending on the
 * first argument; for words, only bit 0 of each is moved or cleared.
 */
using System;
using System.Linq;
using System.Text;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSSFTFuncCreator : KVSConvertFuncCreator
    {
        /// <summary>
        /// Shared by all instances. It only advances when the reset routine is built, so the
        /// set/reset pair, clock and reset routines built before that share one numeric suffix and
        /// the same _SFT_DATA_ flag. Each new KVSConvertProject restarts it through Reset.
        /// </summary>
        private static int total = 0;

        public static void Reset()
        {
            total = 0;
        }

        protected static readonly ValueFormat BIT = new ValueFormat("B", ValueModel.Types.Discrete);
        protected static readonly ValueFormat WORD = new ValueFormat("W", ValueModel.Types.WORD);

        public override KVSConvertUnitFunc ToUnitFuncUnique(KVSUnit unit)
        {
            string dn = string.Format("_SFT_DATA_{0}", total);
            // BIT or WORD is decided once from the first argument and used for every parameter
            // type and ValueFormat below.
            string tc = unit.Args[0].IsOriginBit ? "BIT" : "WORD";

            #region Functional Selector
            string func_name = null;
            ValueFormat vf = unit.Args[0].IsOriginBit ? BIT : WORD;

            KVSConvertUnitFunc func = null;
            KVSConvertUnitFunc prev = null;
            StringBuilder bd = new StringBuilder();
            // Only the high nibble is compared, so Row 0x21 and 0x2F both select the clock
            // routine. Any other nibble leaves func null, and null is returned.
            switch (unit.Row & 0xF0)
            {
                case 0x10:
                    func_name = string.Format("SFT_DSET_{0}", total);
                    func = new KVSConvertUnitFunc(func_name);
                    // The flag is declared only in the set routine's text, while the clock routine
                    // with the same suffix reads it.
                    bd.Append(string.Format("static uint8_t {0} = 0;\n", dn));
                    bd.Append(string.Format("void {0}()\n{{\n", func_name));
                    bd.Append(string.Format("\t{0} = 1;\n", dn));
                    bd.Append(string.Format("}}\n"));
                    func.Text = bd.ToString();
                    func_name = string.Format("SFT_DRST_{0}", total);
                    prev = new KVSConvertUnitFunc(func_name);
                    bd.Clear();
                    bd.Append(string.Format("void {0}()\n{{\n", func_name));
                    bd.Append(string.Format("\t{0} = 0;\n", dn));
                    bd.Append(string.Format("}}\n"));
                    prev.Text = bd.ToString();
                    // The reset routine is returned through Next rather than on its own, and
                    // neither routine takes parameters.
                    func.Next = prev;
                break;
                case 0x20:
                    func_name = string.Format("SFT_CLK_{0}", total);
                    func = new KVSConvertUnitFunc(func_name);
                    bd.Append(string.Format("void {0}({1} A, {1} B)\n{{\n", func_name, tc));
                    // A and B are compared as addresses. When A is before B, elements shift toward
                    // B. With A at element 0 and B at element 3, B first drops to 2, and the loop
                    // copies 2 to 3, 1 to 2 and 0 to 1. Element 0 then receives the flag.
                    bd.Append(string.Format("\tif ((uint32_t)(A) < (uint32_t)(B))\n\t{{\n"));
                    bd.Append(string.Format("\t\tfor (B-- ;(uint32_t)(A) <= (uint32_t)(B); B--)\n\t\t{{\n"));
                    if (tc.Equals("BIT"))
                        bd.Append(string.Format("\t\t\tB[1] = B[0];\n\t\t}}\n\t\tA[0] = {0};\n", dn));
                    else
                        bd.Append(string.Format("\t\t\tif (B[0]&1) B[1] |= 1; else B[1] &= ~1;\n\t\t}}\n\t\tif ({0}) A[0] |= 1; else A[0] &= ~1;\n", dn));
                    // When A is after B the copy runs the other way, each element taking the next
                    // one's value up to A, and A again receives the flag. Equal addresses change
                    // nothing.
                    bd.Append(string.Format("\t}}\n\telse if ((uint32_t)(A) > (uint32_t)(B))\n\t{{\n"));
                    bd.Append(string.Format("\t\tfor ( ;(uint32_t)(A) > (uint32_t)(B); B++)\n\t\t{{\n"));
                    if (tc.Equals("BIT"))
                        bd.Append(string.Format("\t\t\tB[0] = B[1];\n\t\t}}\n\t\tA[0] = {0};\n", dn));
                    else
                        bd.Append(string.Format("\t\t\tif (B[1]&1) B[0] |= 1; else B[0] &= ~1;\n\t\t}}\n\t\tif ({0}) A[0] |= 1; else A[0] &= ~1;\n", dn));
                    bd.Append(string.Format("\t}}\n}}\n"));
                    func.Text = bd.ToString();
                    func.Args.Add(new KVSConvertFuncArg(func, vf, tc, "A"));
                    func.Args.Add(new KVSConvertFuncArg(func, vf, tc, "B"));
                break;
                case 0x30:
                    // The post-increment uses the current suffix for this name and then moves the
                    // counter on, so the next set, clock and reset routines get a new suffix and a
                    // new flag.
                    func_name = string.Format("SFT_RES_{0}", total++);
                    func = new KVSConvertUnitFunc(func_name);
                    bd.Append(string.Format("void {0}({1} A, {1} B)\n{{\n", func_name, tc));
                    bd.Append(string.Format("\tif ((uint32_t)(A) < (uint32_t)(B))\n\t{{\n"));
                    // Every element from A to B inclusive is cleared, walking up or down depending
                    // on which address is larger. When the addresses are equal, the else branch
                    // clears exactly one element.
                    bd.Append(string.Format("\t\tfor (;(uint32_t)(A) <= (uint32_t)(B); A++) "));
                    if (tc.Equals("BIT"))
                        bd.Append(string.Format("A[0] = 0;\n"));
                    else
                        bd.Append(string.Format("A[0] &= ~1;\n"));
                    bd.Append(string.Format("\t}}\n\telse\n\t{{\n"));
                    bd.Append(string.Format("\t\tfor (;(uint32_t)(A) >= (uint32_t)(B); A--) "));
                    if (tc.Equals("BIT"))
                        bd.Append(string.Format("A[0] = 0;\n"));
                    else
                        bd.Append(string.Format("A[0] &= ~1;\n"));
                    bd.Append(string.Format("\t}}\n}}\n"));
                    func.Text = bd.ToString();
                    func.Args.Add(new KVSConvertFuncArg(func, vf, tc, "A"));
                    func.Args.Add(new KVSConvertFuncArg(func, vf, tc, "B"));
                break;
            }
            #endregion

            return func;
        }
    }
}
