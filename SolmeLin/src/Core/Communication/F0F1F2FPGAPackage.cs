namespace SolmeLin.Core.Communication
{
    public class F0F1F2FPGAPackage : F0F1F2YesOrExce
    {
        /// <summary>
        /// One numbered FPGA package; here the data is not encrypted.
        /// </summary>
        public F0F1F2FPGAPackage(ushort id, byte[] data) : base(10 + data.Length, 11, 135)
        {
            SendAppend(id);
            SendAppend(data, 0, data.Length);
            CRCCreate();
        }
    }
}
