// Stand-in for the device protocol library (Norrotor.Protocol): written from SolmeLin's callers.
namespace Norrotor.Protocol
{
    /// <summary>
    /// A command that builds its whole frame at once and judges its reply as a whole.
    /// The transports send GetCommand(...) and, while receiving, assign the reply collected so far
    /// to ResponseCommand until the command reports IsComplete.
    /// </summary>
    public interface IBaseCommand
    {
        /// <summary>The reply assigned so far is a whole frame (set by the command itself).</summary>
        bool IsComplete { get; set; }
        /// <summary>The whole reply is valid and reports success.</summary>
        bool IsSuccess { get; set; }
        byte FunctionCode { get; set; }
        /// <summary>Expected reply size in bytes.</summary>
        int ResponseLength { get; }
        /// <summary>Reply bytes received so far; assigning it lets the command check them.</summary>
        byte[] ResponseCommand { get; set; }
        /// <summary>The frame to send; network transports pass true.</summary>
        byte[] GetCommand(bool isNetTransport = false);
    }
}
