// Stand-in for the device protocol library (Norrotor.Protocol): written from SolmeLin's callers.
namespace Norrotor.Protocol
{
    /// <summary>
    /// A command with its own send buffer and a receive buffer that the transport fills piece by
    /// piece (RecvClear, then RecvAppend until IsComplete); the reply is then read with RecvRead*.
    /// </summary>
    public interface IF0F1F2Command
    {
        /// <summary>The frame to send.</summary>
        byte[] SendData { get; }
        /// <summary>Whole frame size written in the frame's length field.</summary>
        int SendCount { get; }
        bool IsComplete { get; }
        bool IsSuccess { get; }
        bool IsFailed { get; }

        void RecvClear();
        void RecvAppend(byte[] data, int start, int count);

        void RecvReadStart();
        void RecvReadEnd();
        byte RecvReadByte();
        ushort RecvReadUShort();
        int RecvReadInt();
        byte[] RecvReadBytes(int count);
        void RecvRead(byte[] data, int start, int count);
    }
}
