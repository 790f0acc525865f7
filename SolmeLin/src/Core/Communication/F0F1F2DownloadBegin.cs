namespace SolmeLin.Core.Communication
{
    public class F0F1F2DownloadBegin : F0F1F2YesOrExce
    {
        /// <summary>
        /// Opens a download, naming its kind, its size in bytes and the controller code.
        /// </summary>
        public F0F1F2DownloadBegin(byte downcode, int downsize, ushort plccode) : base(15, 10, 32)
        {
            SendAppend(downcode);
            SendAppend(downsize);
            SendAppend(plccode);
            CRCCreate();
        }
    }
}
