using System.Security.Cryptography;
using System.Text;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Builds the key frame that opens a bin transfer: twelve random bytes, then the bin size and
    /// the controller code, so 12 + 4 + 2 = 18 payload bytes.
    /// </summary>
    public class F0F1F2RandomKey : F0F1F2YesOrExce
    {
        public F0F1F2RandomKey(int binsize, ushort plccode) : base(26, 9, 0x11)
        {
            RandomNumberGenerator ran = RandomNumberGenerator.Create();
            byte[] keys = new byte[12];
            ran.GetBytes(keys);
            // A fresh key comes from the system random generator each time a frame is built.
            SendAppend(keys, 0, 12);
            SendAppend(binsize);
            SendAppend(plccode);
            CRCCreate();
        }
    }
}
