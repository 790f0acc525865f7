namespace SolmeLin.Core.Communication
{
    public class F0F1F2UploadBegin : F0F1F2YesOrExce
    {
        /// <summary>
        /// Opens an upload of the given kind; the expected reply is longer than the request.
        /// </summary>
        public F0F1F2UploadBegin(byte upcode, ushort plccode) : base(11, 14, 64)
        {
            SendAppend(upcode);
            SendAppend(plccode);
            CRCCreate();
        }
    }
}
