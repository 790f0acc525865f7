namespace SolmeLin.Core.Communication
{
    public class F0F1F2RTCWrite : F0F1F2YesOrExce
    {
        /// <summary>
        /// Writes clock data; the frame length follows the length of the data given.
        /// </summary>
        public F0F1F2RTCWrite(byte[] rtcdata) : base(8 + rtcdata.Length, 9, 0x89)
        {
            SendAppend(rtcdata, 0, rtcdata.Length);
            CRCCreate();
        }
    }
}
