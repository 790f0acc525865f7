namespace SolmeLin.Core.Communication
{
    public class F0F1F2UploadPackage : F0F1F2YesOrExce
    {
        /// <summary>
        /// Asks for one numbered upload package; the expected reply is 10 bytes plus datasize.
        /// </summary>
        public F0F1F2UploadPackage(byte upcode, ushort id, int datasize) : base(10, 10 + datasize, upcode)
        {
            SendAppend(id);
            CRCCreate();
        }
    }
}
