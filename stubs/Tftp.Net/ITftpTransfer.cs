// Stand-in for the Tftp.Net library: SolmeLin only names ITftpTransfer as the result type of
// ITransportManager.Upload/Download and calls none of its members, so nothing more is declared.
namespace Tftp.Net
{
    /// <summary>
    /// A file transfer over TFTP, as handed out by a transport that has a TFTP channel.
    /// </summary>
    public interface ITftpTransfer
    {
    }
}
