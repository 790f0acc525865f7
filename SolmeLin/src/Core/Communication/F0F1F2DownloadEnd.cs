namespace SolmeLin.Core.Communication
{
    public class F0F1F2DownloadEnd : F0F1F2YesOrExce
    {
        /// <summary>
        /// Ends one download kind for the given controller code.
        /// </summary>
        public F0F1F2DownloadEnd(byte downcode, ushort plccode) : base(11, 10, 33)
        {
            SendAppend(downcode);
            SendAppend(plccode);
            CRCCreate();
        }
    }
}
