// Stand-in for the device protocol library (Norrotor.Protocol): written from SolmeLin's callers.
namespace Norrotor.Protocol
{
    /// <summary>The kind of link to the PLC: serial port or Ethernet.</summary>
    public enum PortTypes
    {
        COM,
        ENET
    }
}
