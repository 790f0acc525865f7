/*
 * Defines requests whose reply size is not known in advance. Each one gets a 2048-byte buffer, and
 * the reply is judged complete by its own length field alone. Both subclasses send an 8-byte frame
 * that has no payload.
 */
using Norrotor.Protocol;

namespace SolmeLin.Core.Communication
{
    public class F0F1F2ReceiveUnknown : F0F1F2Command
    {
        public F0F1F2ReceiveUnknown(int sendcount, byte funccode)
            : base(sendcount, 1024, funccode)
        { }

        public override bool IsComplete
        {
            // The reply is complete once at least 5 bytes have arrived and the count has reached
            // the length in bytes 3-4.
            get { return (recvindex >= 5) && !(recvindex < RecvCount); }
        }
    }

    public class F0F1F2VersionInfo : F0F1F2ReceiveUnknown
    {
        public F0F1F2VersionInfo()
            : base(8, 0x8A)
        { }
    }

    public class F0F1F2HardFaultInfo : F0F1F2ReceiveUnknown
    {
        public F0F1F2HardFaultInfo()
            : base(8, 0x8C)
        { }
    }
}
