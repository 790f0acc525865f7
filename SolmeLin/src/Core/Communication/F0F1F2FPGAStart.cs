namespace SolmeLin.Core.Communication
{
    public class F0F1F2FPGAStart : F0F1F2YesOrExce
    {
        /// <summary>
        /// Opens an FPGA transfer with its total size.
        /// </summary>
        public F0F1F2FPGAStart(int size) : base(12, 9, 134)
        {
            SendAppend(size);
            CRCCreate();
        }
    }
}
