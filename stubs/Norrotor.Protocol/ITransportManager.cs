// Stand-in for the device protocol library (Norrotor.Protocol): written from SolmeLin's callers.
using Tftp.Net;

namespace Norrotor.Protocol
{
    /// <summary>
    /// A link to the PLC. Open/Close return 0 on success and -1 on failure; Send returns the
    /// number of bytes sent (-1 on failure); Receive returns the number of bytes received
    /// (-1 on failure). Error tells the outcome of the last call.
    /// </summary>
    public interface ITransportManager
    {
        bool IsOpened { get; }
        /// <summary>Milliseconds to wait for each piece of a reply.</summary>
        int Timeout { get; set; }
        CommuicationError Error { get; set; }

        int Open();
        int Close();

        int Send(IBaseCommand cmd);
        int Send(IF0F1F2Command cmd);
        /// <summary>Collects the reply into cmd.ResponseCommand until cmd.IsComplete or a timeout.</summary>
        int Receive(IBaseCommand cmd);
        /// <summary>Clears cmd's receive buffer and appends the reply until cmd.IsComplete or a timeout.</summary>
        int Receive(IF0F1F2Command cmd);

        /// <summary>File transfer from the device; null when the transport has no file channel.</summary>
        ITftpTransfer Upload(string filepath);
        /// <summary>File transfer to the device; null when the transport has no file channel.</summary>
        ITftpTransfer Download(string filepath);
    }
}
