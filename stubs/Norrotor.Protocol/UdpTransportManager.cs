// Stand-in for the device protocol library (Norrotor.Protocol): written from SolmeLin's callers.
using System;
using System.Net;
using System.Net.Sockets;

namespace Norrotor.Protocol
{
    /// <summary>
    /// UDP link to the PLC at IP:Port: each frame goes out as one datagram, and datagrams coming
    /// back from that address make up the reply. Set IP, Port and Timeout before Open.
    /// </summary>
    public class UdpTransportManager : TransportManager
    {
        private UdpClient client;

        public IPAddress IP { get; set; } = IPAddress.Loopback;
        public int Port { get; set; }

        public override bool IsOpened
        {
            get { return client != null; }
        }

        protected override bool IsNetTransport { get { return true; } }

        protected override void _Connect()
        {
            client = new UdpClient(IP.AddressFamily);
            client.Connect(IP, Port);
        }

        protected override void _Disconnect()
        {
            var c = client;
            client = null;
            c?.Close();
        }

        protected override void _Write(byte[] data)
        {
            client.Send(data, data.Length);
        }

        protected override byte[] _Read()
        {
            if (!client.Client.Poll(timeout * 1000, SelectMode.SelectRead))
                return new byte[0];
            IPEndPoint remote = null;
            return client.Receive(ref remote);
        }

        protected override void _Discard()
        {
            IPEndPoint remote = null;
            while (client.Available > 0)
                client.Receive(ref remote);
        }
    }
}
