// Stand-in for the device protocol library (Norrotor.Protocol): written from SolmeLin's callers.
using System;
using System.Net;
using System.Net.Sockets;

namespace Norrotor.Protocol
{
    /// <summary>
    /// TCP client link to the PLC at IP:Port. Set IP, Port and Timeout before Open.
    /// </summary>
    public class TcpTransportManager : TransportManager
    {
        private TcpClient client;
        private NetworkStream stream;
        private readonly byte[] buffer = new byte[4096];

        public IPAddress IP { get; set; } = IPAddress.Loopback;
        public int Port { get; set; }

        public override bool IsOpened
        {
            get { return client != null && client.Connected; }
        }

        protected override bool IsNetTransport { get { return true; } }

        /// <summary>The connection attempt waits at most max(Timeout, 1000) ms.</summary>
        protected override void _Connect()
        {
            client = new TcpClient(IP.AddressFamily) { NoDelay = true };
            IAsyncResult ar = client.BeginConnect(IP, Port, null, null);
            if (!ar.AsyncWaitHandle.WaitOne(Math.Max(timeout, 1000)))
                throw new TimeoutException(string.Format("TCP connect to {0}:{1} timed out", IP, Port));
            client.EndConnect(ar);
            stream = client.GetStream();
        }

        protected override void _Disconnect()
        {
            var c = client;
            client = null;
            stream = null;
            c?.Close();
        }

        protected override void _Write(byte[] data)
        {
            stream.WriteTimeout = Math.Max(timeout, 1000);
            stream.Write(data, 0, data.Length);
        }

        protected override byte[] _Read()
        {
            if (!client.Client.Poll(timeout * 1000, SelectMode.SelectRead))
                return new byte[0];
            int n = stream.Read(buffer, 0, buffer.Length);
            if (n <= 0)
                throw new SocketException((int)SocketError.ConnectionReset);
            byte[] part = new byte[n];
            Array.Copy(buffer, part, n);
            return part;
        }

        protected override void _Discard()
        {
            while (client.Available > 0)
                stream.Read(buffer, 0, Math.Min(buffer.Length, client.Available));
        }
    }
}
