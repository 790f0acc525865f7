// Stand-in for the device protocol library (Norrotor.Protocol): written from SolmeLin's callers.
namespace Norrotor.Protocol
{
    /// <summary>Transport used over Ethernet; None when no transport is selected.</summary>
    public enum NetProtocol
    {
        None,
        TCP,
        UDP
    }
}
