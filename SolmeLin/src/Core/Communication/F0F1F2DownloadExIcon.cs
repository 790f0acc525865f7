namespace SolmeLin.Core.Communication
{
    public class F0F1F2DownloadExIcon : F0F1F2YesOrExce
    {
        /// <summary>
        /// Writes an extension icon, built the same way as the plain icon frame.
        /// </summary>
        public F0F1F2DownloadExIcon(byte[] icon) : base(8 + icon.Length, 9, 0x8d)
        {
            SendAppend(icon, 0, icon.Length);
            CRCCreate();
        }
    }
}
