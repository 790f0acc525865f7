namespace SolmeLin.Core.Communication
{
    public class F0F1F2FPGAEnd : F0F1F2YesOrExce
    {
        /// <summary>
        /// Ends an FPGA transfer, sending no payload.
        /// </summary>
        public F0F1F2FPGAEnd() : base(8, 9, 136) { }
    }
}
