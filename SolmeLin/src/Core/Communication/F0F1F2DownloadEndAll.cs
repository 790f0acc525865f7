namespace SolmeLin.Core.Communication
{
    public class F0F1F2DownloadEndAll : F0F1F2YesOrExce
    {
        /// <summary>
        /// Ends the whole download sequence for the given controller code.
        /// </summary>
        public F0F1F2DownloadEndAll(ushort plccode) : base(10, 9, 20)
        {
            SendAppend(plccode);
            CRCCreate();
        }
    }
}
