namespace SolmeLin.Core.Communication
{
    public class F0F1F2DownloadPackage : F0F1F2YesOrExce
    {
        /// <summary>
        /// The download kind is passed to the base and is also written into the payload ahead of
        /// the package id.
        /// </summary>
        public F0F1F2DownloadPackage(byte downcode, ushort id, byte[] data) : base((11 + data.Length), 11, downcode)
        {
            SendAppend(downcode);
            SendAppend(id);
            SendAppend(data, 0, data.Length);
            CRCCreate();
        }
    }
}
