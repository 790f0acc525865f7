namespace SolmeLin.Core.Communication
{
    public class F0F1F2DownloadIcon : F0F1F2YesOrExce
    {
        /// <summary>
        /// Writes an icon; the frame length is 8 bytes plus the icon length.
        /// </summary>
        public F0F1F2DownloadIcon(byte[] icon) : base(8 + icon.Length, 9, 128)
        {
            SendAppend(icon, 0, icon.Length);
            CRCCreate();
        }
    }
}
