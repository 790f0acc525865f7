// Stand-in for the device protocol library (Norrotor.Protocol): written from SolmeLin's callers.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace Norrotor.Protocol
{
    /// <summary>
    /// Serial link to the PLC. The static tables are what the settings store indexes into; set
    /// PortName, BaudRate, DataBits, StopBits, Parity and Timeout before Open.
    /// </summary>
    public class SerialTransportManager : TransportManager
    {
        #region Tables

        /// <summary>Serial ports present now, sorted by name.</summary>
        public static string[] PORTNAMES
        {
            get { return SerialPort.GetPortNames().Distinct().OrderBy(n => n.Length).ThenBy(n => n).ToArray(); }
        }

        public static readonly int[] BAUDRATES = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
        public static readonly int[] DATABITS = { 8, 7 };
        public static readonly int[] STOPBITS = { 1, 2 };
        /// <summary>Parity names, in the order of System.IO.Ports.Parity (None, Odd, Even).</summary>
        public static readonly string[] PARITYS = { "NONE", "ODD", "EVEN" };

        /// <summary>USB identity of each USB serial adapter present now.</summary>
        public static IEnumerable<SerialHardwareDescriptor> HwDescs
        {
            get { return SerialHardwareDescriptor.Scan(); }
        }

        #endregion

        private SerialPort port;
        private readonly byte[] buffer = new byte[4096];

        public string PortName { get; set; } = string.Empty;
        public int BaudRate { get; set; } = 9600;
        public int DataBits { get; set; } = 8;
        public int StopBits { get; set; } = 1;
        /// <summary>One of PARITYS.</summary>
        public string Parity { get; set; } = "NONE";

        public override bool IsOpened
        {
            get { return port != null && port.IsOpen; }
        }

        /// <summary>A port held by another program throws UnauthorizedAccessException, read as Occupied.</summary>
        protected override void _Connect()
        {
            int pi = Array.IndexOf(PARITYS, (Parity ?? "NONE").ToUpper());
            port = new SerialPort(PortName, BaudRate, (System.IO.Ports.Parity)Math.Max(pi, 0), DataBits,
                StopBits == 2 ? System.IO.Ports.StopBits.Two : System.IO.Ports.StopBits.One)
            {
                ReadTimeout = timeout,
                WriteTimeout = Math.Max(timeout, 1000)
            };
            port.Open();
        }

        protected override void _Disconnect()
        {
            var p = port;
            port = null;
            if (p != null && p.IsOpen) p.Close();
            p?.Dispose();
        }

        protected override void _Write(byte[] data)
        {
            port.Write(data, 0, data.Length);
        }

        protected override byte[] _Read()
        {
            port.ReadTimeout = timeout;
            int n;
            try { n = port.Read(buffer, 0, buffer.Length); }
            catch (TimeoutException) { return new byte[0]; }
            byte[] part = new byte[n];
            Array.Copy(buffer, part, n);
            return part;
        }

        protected override void _Discard()
        {
            port.DiscardInBuffer();
        }
    }
}
