using Norrotor.Protocol;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// A command with no reply buffer. Since 0 &gt;= 0, IsComplete is true at once.
    /// </summary>
    public class F0F1F2NoReceive : F0F1F2Command
    {
        public F0F1F2NoReceive(int sendcount,byte funccode)
            : base(sendcount, 0, funccode)
        { }

        /// <summary>
        /// Nothing comes back, so sending is the whole success; the empty buffer is never read.
        /// </summary>
        public override bool IsSuccess { get { return true; } }

        public override bool IsFailed { get { return false; } }
    }

    public class F0F1F2ChangeCommParas : F0F1F2NoReceive
    {
        /// <summary>
        /// 12 bytes: 6 header, 4 settings (bi, di, si, ci in that order), 2 CRC.
        /// </summary>
        public F0F1F2ChangeCommParas(int bi, int di, int si,int ci)
            : base(12,0x90)
        {
            senddata[6] = (byte)bi;
            senddata[7] = (byte)di;
            senddata[8] = (byte)si;
            senddata[9] = (byte)ci;
            // The CRC is written again after the settings are filled in.
            CRCCreate();
        }
    }
}
