/*
 * A UDP transport that copies the IP, port and timeout from the owning communication manager's
 * settings into its base on each Open, then opens.
 */
using Norrotor.Protocol;

namespace SolmeLin.Core.Communication
{
    public class UdpManager : UdpTransportManager
    {
        private NetManager parent;

        public NetManager Parent
        {
            get { return parent; }
        }

        public UdpManager(NetManager _parent)
        {
            parent = _parent;
        }

        public override int Open()
        {
            var cp = parent.Parent.PARACom;
            IP = cp.IPAddress;
            Port = cp.PortNumber;
            Timeout = cp.Timeout;
            return base.Open();
        }
    }
}
