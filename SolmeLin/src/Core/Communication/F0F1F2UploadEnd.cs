namespace SolmeLin.Core.Communication
{
    public class F0F1F2UploadEnd : F0F1F2YesOrExce
    {
        /// <summary>
        /// Ends an upload of the given kind for the given controller code.
        /// </summary>
        public F0F1F2UploadEnd(byte upcode, ushort plccode) : base(11, 10, 65)
        {
            SendAppend(upcode);
            SendAppend(plccode);
            CRCCreate();
        }
    }
}
