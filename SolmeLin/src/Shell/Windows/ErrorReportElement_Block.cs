/*
 * An error-report entry for a block instruction. It adds a sequence number and exposes the network
 * ID and the instruction from fields that the base element holds.
 */
using SolmeLin.Core.Generate;
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;

namespace SolmeLin.Shell.Windows
{
    public class ErrorReportElement_Block : ErrorReportElement
    {
        private int no = 0;

        public ErrorReportElement_Block(PLCOriginInst _inst, int _no) : base(_inst)
        {
            no = _no;
        }

        public int No
        {
            get { return no; }
        }

        public int NetworkID
        {
            get { return network.ID; }
        }

        public PLCInstruction Inst
        {
            // Null when the base holds no origin instruction.
            get { return inst?.Inst; }
        }
    }
}
