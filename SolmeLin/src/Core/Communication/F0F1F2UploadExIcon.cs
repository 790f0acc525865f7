using System.Linq;

namespace SolmeLin.Core.Communication
{
    public class F0F1F2UploadExIcon : F0F1F2YesOrExce
    {
        public F0F1F2UploadExIcon() : base(8, 28, 142)
        {

        }
        /// <summary>
        /// Returns the reply payload without its 9 framing bytes, or an empty array when no reply
        /// or only framing came back.
        /// </summary>
        public byte[] GetData()
        {
            if (recvdata == null) return new byte[0];
            if (RecvCount <= 9) return new byte[0];
            RecvReadStart();
            byte[] retarr = RecvReadBytes(RecvCount - 9);
            RecvReadEnd();
            return retarr;
        }
        /// <summary>
        /// Same payload as GetData, widened byte by byte to chars with no text decoding.
        /// </summary>
        public char[] GetIcon()
        {
            if (recvdata == null) return new char[0];
            if (RecvCount <= 9) return new char[0];
            RecvReadStart();
            byte[] retarr = RecvReadBytes(RecvCount - 9);
            RecvReadEnd();
            return retarr.Select(b => (char)(b)).Cast<char>().ToArray();
        }
    }
}
