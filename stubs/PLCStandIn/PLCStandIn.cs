// Stand-in for the PLC itself (the device SolmeLin programs). It listens on 127.0.0.1 (TCP and UDP on
// one port, plus TCP on the IAP port), parses each frame, checks its CRC and answers from its own state.
//
// Frames (all multi-byte values low byte first, CRC = Modbus CRC-16 low byte first over all bytes before it):
//   request   F0 F1 F2 | len u16 (whole frame) | code | payload | CRC
//   OK reply  F0 F1 F2 | len u16 | 60 | code | data... | CRC          (9 bytes when there is no data)
//   exception F0 F1 F2 | 07 00 | error | code                         (7 bytes, no CRC)
//   writes    SLAVE FF ... | CRC        reply: SLAVE FF result         (3 bytes, no CRC)
//             no length field: [2] = 0 intra write (8 header bytes, up to 64 data bytes: the frame is the
//             longest that has arrived with a matching CRC, as the program sends one frame per reply);
//             [2] = 1 on a bit area (X Y M S T C SM) bit/word write (9 header bytes + [4] data bytes);
//             [2] = n fragments, each 4 header bytes + 2 * its word count
//   module bar code: F9 -> F9 20 + 21 bytes;  FA + 18 bytes + CRC -> FA 20 (or 22 on a bad CRC)
// Result/error codes: see ERR_* (the program's FGs_ERR_CODE).  Data packages of IAP (0x12) and FPGA
// (0x87) arrive scrambled by the program's CommandHelper.Encrypt(id, data) and are kept unscrambled.
// Reply data per code (from [7]):
//   0A read (area, address u16, count, offset register area or 0, its offset): one byte per bit (bit areas
//      X Y M S T C SM), two per word low byte first
//   01 test: PLC type u16, run state (0 stop, 1 run, 2 IAP), 18-byte bar code, rest zero (47 bytes in all)
//   0x16/0x17/0x12/0x87 data frames: echo of the frame id u16;  0x20/0x21/0x41: echo of the file code
//   0x40 upload begin: file code, file size u32;  upload data frame id n (from 0): id u16 + bytes [n*UPLOAD_PACKAGE, +UPLOAD_PACKAGE)
//   0x81 bar code: 18 bytes;  0x82 module count: 1 byte;  0x85 module info: id, type, 18-byte name, version u16
//   0x8A version: main, sub, modify, temporary u16;  0x8C hard-fault log: records of 26 ints (the first = 104)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn
{
    public class PLCStandIn
    {
        #region Codes

        public const byte ERR_OK = 0x20;        // done (also the bar-code ack)
        public const byte ERR_CRC = 0x21;       // frame CRC or data check failed
        public const byte ERR_STATE = 0x22;     // unknown code, frame out of order, wrong PLC type (also the bar-code refusal)
        public const byte ERR_RANGE = 0x23;     // address beyond the register memory
        public const byte ERR_LENGTH = 0x24;    // malformed frame
        public const byte ERR_PASSWORD = 0x25;  // wrong password
        public const byte ERR_RUNNING = 0x26;   // not allowed while running
        public const byte ERR_BEYOND = 0x27;    // data larger than the PLC holds
        public const int UPLOAD_PACKAGE = 1024; // data bytes per upload data frame
        public const int MAX_FILE = 1 << 20;

        #endregion

        #region State (public so a caller can set up or inspect the device)

        public int Port { get; private set; }
        public int IapPort { get; private set; }
        public ushort PLCType { get; set; } = 1;
        /// <summary>0 stop, 1 run, 2 IAP.</summary>
        public byte RunState { get; private set; }
        public string UploadPassword { get; set; } = "";
        public string DownloadPassword { get; set; } = "";
        public string MonitorPassword { get; set; } = "";
        /// <summary>Files kept by download (code -> bytes); upload sends them back.</summary>
        public readonly Dictionary<byte, byte[]> Files = new Dictionary<byte, byte[]>();
        /// <summary>Register memory: address type -> 65536 words.</summary>
        public readonly Dictionary<byte, ushort[]> Memory = new Dictionary<byte, ushort[]>();
        public readonly HashSet<KeyValuePair<byte, ushort>> Forced = new HashSet<KeyValuePair<byte, ushort>>();
        public byte[] HoldingRanges { get; private set; } = new byte[0];
        public ushort[] RTC { get; private set; } = new ushort[8];
        public byte[] BarCode { get; private set; } = new byte[18];
        public byte[] ExBarCode { get; private set; } = new byte[0];
        public byte[] SerialParams { get; private set; } = new byte[4];
        public byte[] AppVersion { get; private set; } = new byte[10];
        public ushort[] Version { get; set; } = { 1, 0, 0, 0 };
        /// <summary>Firmware kept by IAP (as received) with the key of 0x11, and the FPGA image.</summary>
        public byte[] Firmware { get; private set; } = new byte[0];
        public byte[] FirmwareKey { get; private set; } = new byte[12];
        public uint FirmwareCode { get; private set; }
        public byte[] FPGA { get; private set; } = new byte[0];
        /// <summary>Expansion modules: type code, 18-byte name (bar code), version; index = module id.</summary>
        public readonly List<Tuple<byte, byte[], ushort>> Modules = new List<Tuple<byte, byte[], ushort>>();
        public readonly List<int[]> HardFaults = new List<int[]>();
        public Action<string> Log { get; set; }

        // transfers in progress
        private byte downCode, upCode;
        private List<byte> downBuffer, binBuffer, fpgaBuffer;
        private int downSize, binSize, fpgaSize, lastId;
        private byte[] upFile;

        #endregion

        private readonly Dictionary<byte, Func<byte[], byte[]>> handlers;
        private readonly object sync = new object();
        private byte current;
        private TcpListener tcp, tcpIap;
        private UdpClient udp;
        private volatile bool running;
        private readonly List<TcpClient> clients = new List<TcpClient>();

        public PLCStandIn(int port, int iapPort = 9999, ushort plcType = 1)
        {
            Port = port;
            IapPort = iapPort;
            PLCType = plcType;
            var now = DateTime.Now;
            // One fault record logged at "boot", so the log reads back something from the start.
            HardFaults.Add(new int[] { 104, 0x0E0F0E0F, 0, 0, 0, 0, 0, 0x08000101, 0x08000200, 0x01000000, 0, 0, 0, 0, 0,
                0x20001000, -7, PLCType, Version[0], Version[1], Version[2], now.Year, now.Month, now.Day, now.Hour, now.Minute });
            handlers = new Dictionary<byte, Func<byte[], byte[]>>
            {
                [0x01] = f => Ok(f, Concat(U16(PLCType), new[] { RunState }, BarCode, new byte[38 - 3 - 18])),
                [0x02] = f => { RunState = 1; return Ok(f); },
                [0x03] = f => { RunState = 0; return Ok(f); },
                [0x04] = f => { AppVersion = Sub(f, 6, f.Length - 8); return Ok(f); },
                [0x05] = f => Password(f, UploadPassword),
                [0x06] = f => Password(f, DownloadPassword),
                [0x07] = f => Password(f, MonitorPassword),
                [0x08] = f => { HoldingRanges = Sub(f, 6, f.Length - 8); return Ok(f); },
                [0x09] = f => { SerialParams = Sub(f, 6, 4); return Ok(f); },
                [0x0A] = f => Read(f),
                [0x10] = f => CheckType(f, 6) ?? Do(f, () => RunState = 2),
                [0x11] = f => CheckType(f, 22) ?? Do(f, () => { FirmwareKey = Sub(f, 6, 12); binSize = I32(f, 18); binBuffer = new List<byte>(); lastId = -1; }),
                [0x12] = f => Package(f, binBuffer, ref binSize, 6, 8, true),
                [0x13] = f => CheckType(f, 6) ?? FinishBin(f),
                [0x14] = f => CheckType(f, 6) ?? Do(f, () => RunState = 0),
                [0x15] = f => ForceCancel(f),
                [0x16] = f => { binSize = I32(f, 8); binBuffer = new List<byte>(); lastId = -1; return Ok(f, Sub(f, 6, 2)); },
                [0x17] = f => EndBin(f),
                [0x18] = f => CheckType(f, 6) ?? Do(f, FactoryReset),
                [0x20] = f => DownloadBegin(f),
                [0x21] = f => DownloadEnd(f),
                [0x2B] = f => CrcCheck(f),
                [0x40] = f => UploadBegin(f),
                [0x41] = f => upFile == null || f[6] != upCode ? Exc(ERR_STATE) : Do(f, () => upFile = null, new[] { upCode }),
                [0x80] = f => { BarCode = Sub(f, 6, 18); return Ok(f); },
                [0x81] = f => Ok(f, BarCode),
                [0x82] = f => Ok(f, new[] { (byte)Modules.Count }),
                [0x85] = f => f[6] >= Modules.Count ? Exc(ERR_RANGE)
                    : Ok(f, Concat(new[] { f[6], Modules[f[6]].Item1 }, Modules[f[6]].Item2, U16(Modules[f[6]].Item3))),
                [0x86] = f => { fpgaSize = I32(f, 6); fpgaBuffer = new List<byte>(); lastId = -1; return Ok(f); },
                [0x87] = f => Package(f, fpgaBuffer, ref fpgaSize, 6, 8, true),
                [0x88] = f => fpgaBuffer == null || fpgaBuffer.Count != fpgaSize ? Exc(ERR_STATE) : Do(f, () => { FPGA = fpgaBuffer.ToArray(); fpgaBuffer = null; }),
                [0x89] = f => { for (int i = 0; i < 8; i++) RTC[i] = (ushort)(f[6 + 2 * i] | f[7 + 2 * i] << 8); return Ok(f); },
                [0x8A] = f => Ok(f, Version.SelectMany(U16).ToArray()),
                [0x8C] = f => Ok(f, HardFaults.SelectMany(r => r.SelectMany(v => BitConverter.GetBytes(v))).ToArray()),
                [0x8D] = f => { ExBarCode = Sub(f, 6, f.Length - 8); return Ok(f); },
                [0x8E] = f => Ok(f, ExBarCode),
                [0x90] = f => { SerialParams = Sub(f, 6, 4); return null; },
            };
        }

        #region Listening

        public PLCStandIn Start()
        {
            running = true;
            tcp = new TcpListener(IPAddress.Loopback, Port);
            tcp.Start();
            Port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port));
            Spawn(() => AcceptLoop(tcp));
            Spawn(UdpLoop);
            if (IapPort > 0)
            {
                tcpIap = new TcpListener(IPAddress.Loopback, IapPort);
                tcpIap.Start();
                Spawn(() => AcceptLoop(tcpIap));
            }
            return this;
        }

        public void Stop()
        {
            running = false;
            tcp?.Stop();
            tcpIap?.Stop();
            udp?.Close();
            lock (clients)
            {
                foreach (var c in clients) c.Close();
                clients.Clear();
            }
        }

        private static void Spawn(ThreadStart body)
        {
            new Thread(body) { IsBackground = true }.Start();
        }

        private void AcceptLoop(TcpListener listener)
        {
            while (running)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                lock (clients) clients.Add(client);
                Spawn(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var pending = new List<byte>();
                var buf = new byte[4096];
                try
                {
                    int n;
                    while (running && (n = stream.Read(buf, 0, buf.Length)) > 0)
                    {
                        pending.AddRange(buf.Take(n));
                        foreach (var reply in Drain(pending))
                            stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (Exception) { }
            }
            lock (clients) clients.Remove(client);
        }

        private void UdpLoop()
        {
            while (running)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var pending = udp.Receive(ref from).ToList();
                    foreach (var reply in Drain(pending))
                        udp.Send(reply, reply.Length, from);
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { return; }
            }
        }

        /// <summary>Cuts every complete frame off the front of pending and answers it.</summary>
        private List<byte[]> Drain(List<byte> pending)
        {
            var replies = new List<byte[]>();
            while (pending.Count > 0)
            {
                int len = FrameLength(pending);
                if (len == 0) break;
                if (len < 0) { pending.RemoveAt(0); continue; }
                byte[] frame = pending.Take(len).ToArray();
                pending.RemoveRange(0, len);
                byte[] reply;
                lock (sync)
                {
                    try { reply = Answer(frame); }
                    catch (Exception) { reply = Exc(ERR_LENGTH, frame.Length > 5 ? frame[5] : (byte)0); }
                }
                Log?.Invoke(string.Format("<< {0}\n>> {1}", Hex(frame), reply == null ? "-" : Hex(reply)));
                if (reply != null) replies.Add(reply);
            }
            return replies;
        }

        #endregion

        #region Framing

        /// <summary>Length of the frame at the front: 0 = need more bytes, -1 = not a frame start.</summary>
        private static int FrameLength(List<byte> b)
        {
            switch (b[0])
            {
                case 0xF0:
                    if (b.Count < 5) return 0;
                    if (b[1] != 0xF1 || b[2] != 0xF2) return -1;
                    int len = b[3] | b[4] << 8;
                    if (len < 8) return -1;
                    return b.Count >= len ? len : 0;
                case 0xF9: return 1;
                case 0xFA: return b.Count >= 21 ? 21 : 0;
            }
            if (b.Count < 2) return 0;
            if (b[1] != 0xFF) return -1;
            if (b.Count < 5) return 0;
            int p = 3;
            if (b[2] == 0)
            {
                var a = b.ToArray();
                for (int l = Math.Min(a.Length, 74) & ~1; l >= 12; l -= 2)
                    if (CrcOk(a, l)) return l;
                return a.Length > 74 ? -1 : 0;
            }
            if (b[2] == 1 && IsBitArea(b[3])) p = 9 + b[4];
            else
                for (int i = 0; i < b[2]; i++, p += 4 + 2 * b[p + 1])
                    if (b.Count < p + 2) return 0;
            return b.Count >= p + 2 ? p + 2 : 0;
        }

        /// <summary>The bit areas X Y M S T C SM; a single group on one is the bit/word write.</summary>
        private static bool IsBitArea(byte type)
        {
            return type <= 0x06 || type == 0x0F;
        }

        private static bool CrcOk(byte[] f, int len)
        {
            ushort c = Crc(f, len - 2);
            return f[len - 2] == (byte)c && f[len - 1] == (byte)(c >> 8);
        }

        public static ushort Crc(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        #endregion

        #region Answering

        /// <summary>The reply to one whole frame, or null for frames that get none.</summary>
        public byte[] Answer(byte[] f)
        {
            if (f[0] == 0xF9)
                return Concat(new byte[] { 0xF9, ERR_OK }, ExBarCode.Concat(new byte[21]).Take(21).ToArray());
            if (f[0] == 0xFA)
            {
                if (!CrcOk(f, f.Length)) return new[] { ERR_STATE };
                ExBarCode = Sub(f, 1, 18);
                return new byte[] { 0xFA, ERR_OK };
            }
            if (f[0] != 0xF0)
            {
                if (!CrcOk(f, f.Length)) return new[] { f[0], (byte)0xFF, ERR_CRC };
                try { return new[] { f[0], (byte)0xFF, Write(f) }; }
                catch (IndexOutOfRangeException) { return new[] { f[0], (byte)0xFF, ERR_LENGTH }; }
            }
            current = f[5];
            if (!CrcOk(f, f.Length)) return Exc(ERR_CRC);
            Func<byte[], byte[]> h;
            // A download data frame carries the file code given by its begin frame as function code.
            if (downBuffer != null && f[5] == downCode) return Package(f, downBuffer, ref downSize, 6, 8);
            if (upFile != null && f[5] == upCode) return UploadPackage(f);
            if (!handlers.TryGetValue(f[5], out h)) return Exc(ERR_STATE, f[5]);
            try { return h(f); }
            catch (IndexOutOfRangeException) { return Exc(ERR_LENGTH); }
            catch (ArgumentException) { return Exc(ERR_LENGTH); }
        }

        private byte[] Password(byte[] f, string expected)
        {
            string got = Encoding.ASCII.GetString(f, 7, Math.Min(f[6], f.Length - 9));
            return expected.Length == 0 || got == expected ? Ok(f) : Exc(ERR_PASSWORD);
        }

        private byte[] CheckType(byte[] f, int at)
        {
            return (f[at] | f[at + 1] << 8) == PLCType ? null : Exc(ERR_STATE);
        }

        /// <summary>A data frame: id u16 at idAt, data from dataAt; ids count up by one from the first; a repeated id replaces its data.</summary>
        private byte[] Package(byte[] f, List<byte> buffer, ref int size, int idAt, int dataAt, bool scrambled = false)
        {
            if (buffer == null) return Exc(ERR_STATE);
            int id = f[idAt] | f[idAt + 1] << 8;
            byte[] data = Sub(f, dataAt, f.Length - 2 - dataAt);
            if (scrambled) Unscramble(id, data);
            if (id == lastId && buffer.Count >= lastLen) buffer.RemoveRange(buffer.Count - lastLen, lastLen);
            else if (lastId >= 0 && id != lastId + 1) return Exc(ERR_STATE);
            if (buffer.Count + data.Length > Math.Max(size, 0)) return Exc(ERR_BEYOND);
            buffer.AddRange(data);
            lastId = id;
            lastLen = data.Length;
            return Ok(f, U16((ushort)id));
        }
        private int lastLen;

        private byte[] EndBin(byte[] f)
        {
            if (binBuffer == null || binBuffer.Count != binSize) return Exc(ERR_STATE);
            FirmwareCode = (uint)I32(f, 8);
            // The long form carries the CRC of the image: check it against what arrived.
            if (f.Length >= 16 && Crc(binBuffer.ToArray(), binBuffer.Count) != (ushort)(f[12] | f[13] << 8)) return Exc(ERR_CRC);
            return Ok(f, Sub(f, 6, 2));
        }

        private byte[] FinishBin(byte[] f)
        {
            if (binBuffer == null || binBuffer.Count != binSize) return Exc(ERR_STATE);
            Firmware = binBuffer.ToArray();
            binBuffer = null;
            RunState = 0;
            return Ok(f);
        }

        private byte[] DownloadBegin(byte[] f)
        {
            if (CheckType(f, 11) != null) return Exc(ERR_STATE);
            if (handlers.ContainsKey(f[6])) return Exc(ERR_STATE);
            if (RunState == 1) return Exc(ERR_RUNNING);
            int size = I32(f, 7);
            if (size < 0 || size > MAX_FILE) return Exc(ERR_BEYOND);
            downCode = f[6];
            downSize = size;
            downBuffer = new List<byte>(size);
            lastId = -1;
            return Ok(f, new[] { downCode });
        }

        private byte[] DownloadEnd(byte[] f)
        {
            if (downBuffer == null || f[6] != downCode || downBuffer.Count != downSize) return Exc(ERR_STATE);
            Files[downCode] = downBuffer.ToArray();
            downBuffer = null;
            return Ok(f, new[] { downCode });
        }

        /// <summary>OK when the PLC already holds this file: same size, CRC and first 4 bytes.</summary>
        private byte[] CrcCheck(byte[] f)
        {
            byte[] file;
            if (!Files.TryGetValue(f[6], out file)) return Exc(ERR_CRC);
            ushort crc = Crc(file, file.Length);
            bool same = file.Length == I32(f, 7) && f[11] == (byte)crc && f[12] == (byte)(crc >> 8)
                && file.Length >= 4 && file.Take(4).SequenceEqual(Sub(f, 13, 4));
            return same ? Ok(f) : Exc(ERR_CRC);
        }

        private byte[] UploadBegin(byte[] f)
        {
            if (CheckType(f, 7) != null) return Exc(ERR_STATE);
            if (!Files.TryGetValue(f[6], out upFile)) return Exc(ERR_STATE);
            upCode = f[6];
            return Ok(f, Concat(new[] { upCode }, BitConverter.GetBytes(upFile.Length)));
        }

        private byte[] UploadPackage(byte[] f)
        {
            int id = f[6] | f[7] << 8;
            int start = id * UPLOAD_PACKAGE;
            if (start > upFile.Length) return Exc(ERR_RANGE);
            return Ok(f, Concat(U16((ushort)id), Sub(upFile, start, Math.Min(UPLOAD_PACKAGE, upFile.Length - start))));
        }

        private byte[] ForceCancel(byte[] f)
        {
            ushort offset = (ushort)(f[7] | f[8] << 8);
            if (offset == 0xFFFF) Forced.RemoveWhere(k => k.Key == f[6]);
            else Forced.Remove(new KeyValuePair<byte, ushort>(f[6], offset));
            return Ok(f);
        }

        /// <summary>
        /// SLAVE FF frames (framed by FrameLength): [2]=0: intra write (offset reg type, offset, base type,
        /// offset u16, words); [2]=1 on a bit area: bit/word write (type, length 1 bit / 2 word, address u16,
        /// flag, 0, data); [2]=n: n fragments (type, word count, address u16, words). Words come high byte
        /// first. Returns the result code.
        /// </summary>
        private byte Write(byte[] f)
        {
            int end = f.Length - 2;
            if (f[2] == 0)
            {
                int baseAddr = f[6] | f[7] << 8;
                int index = baseAddr + (short)Word(f[3])[f[4]];
                return Store(f[5], index, f, 8, (end - 8) / 2);
            }
            if (f[2] == 1 && IsBitArea(f[3]))
            {
                int at = f[5] | f[6] << 8;
                if (f[4] == 1) { Word(f[3])[at] = f[9]; return ERR_OK; }
                return Store(f[3], at, f, 9, f[4] / 2);
            }
            for (int i = 0, p = 3; i < f[2]; i++, p += 4 + 2 * f[p + 1])
            {
                byte r = Store(f[p], f[p + 2] | f[p + 3] << 8, f, p + 4, f[p + 1]);
                if (r != ERR_OK) return r;
            }
            return ERR_OK;
        }

        /// <summary>Reads count bits or words from the address, moved by the offset register when one is given.</summary>
        private byte[] Read(byte[] f)
        {
            int at = (f[7] | f[8] << 8) + (f[10] != 0 ? (short)Word(f[10])[f[11]] : 0), count = f[9];
            if (at < 0 || at + count > 0x10000) return Exc(ERR_RANGE);
            var mem = Word(f[6]);
            bool bit = IsBitArea(f[6]);
            return Ok(f, Enumerable.Range(at, count).SelectMany(i => bit ? new[] { (byte)(mem[i] != 0 ? 1 : 0) } : U16(mem[i])).ToArray());
        }

        private byte Store(byte type, int index, byte[] f, int at, int words)
        {
            if (index < 0 || index + words > 0x10000 || at + 2 * words > f.Length - 2) return ERR_RANGE;
            var mem = Word(type);
            for (int i = 0; i < words; i++)
                mem[index + i] = (ushort)(f[at + 2 * i] << 8 | f[at + 2 * i + 1]);
            return ERR_OK;
        }

        /// <summary>Plugs in an expansion module; its id is its position.</summary>
        public void AddModule(byte type, string name, ushort version)
        {
            lock (sync) Modules.Add(Tuple.Create(type, Encoding.ASCII.GetBytes(name.PadRight(18, '\0').Substring(0, 18)), version));
        }

        /// <summary>Register memory of one address type (created on first use).</summary>
        public ushort[] Word(byte type)
        {
            ushort[] m;
            if (!Memory.TryGetValue(type, out m)) Memory[type] = m = new ushort[0x10000];
            return m;
        }

        private void FactoryReset()
        {
            Files.Clear(); Memory.Clear(); Forced.Clear();
            UploadPassword = DownloadPassword = MonitorPassword = "";
            HoldingRanges = new byte[0];
            RunState = 0;
        }

        #endregion

        #region Helpers

        /// <summary>The program's package transform (CommandHelper.Encrypt): XOR with a keystream seeded by the id.</summary>
        public static void Unscramble(int id, byte[] data)
        {
            uint seed = unchecked((uint)id * 2654435761u) ^ 0x5A3C96E1u;
            for (int i = 0; i < data.Length; i++)
            {
                seed = unchecked(seed * 1103515245u + 12345u);
                data[i] ^= (byte)(seed >> 16);
            }
        }

        private byte[] Do(byte[] f, Action act, byte[] data = null)
        {
            act();
            return Ok(f, data);
        }

        /// <summary>F0 F1 F2 | len | 60 | code | data | CRC.</summary>
        public static byte[] Ok(byte[] request, byte[] data = null)
        {
            data = data ?? new byte[0];
            return Seal(Concat(new byte[] { 0xF0, 0xF1, 0xF2, 0, 0, 0x60, request[5] }, data, new byte[2]));
        }

        /// <summary>F0 F1 F2 | 07 00 | error | code (no CRC).</summary>
        private byte[] Exc(byte error)
        {
            return Exc(error, current);
        }

        public static byte[] Exc(byte error, byte code)
        {
            return new byte[] { 0xF0, 0xF1, 0xF2, 7, 0, error, code };
        }

        private static byte[] Seal(byte[] frame)
        {
            frame[3] = (byte)frame.Length;
            frame[4] = (byte)(frame.Length >> 8);
            ushort c = Crc(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)c;
            frame[frame.Length - 1] = (byte)(c >> 8);
            return frame;
        }

        private static byte[] Concat(params byte[][] parts) { return parts.SelectMany(p => p).ToArray(); }
        private static byte[] Sub(byte[] a, int at, int n) { var r = new byte[Math.Max(n, 0)]; Array.Copy(a, at, r, 0, r.Length); return r; }
        private static byte[] U16(ushort v) { return new[] { (byte)v, (byte)(v >> 8) }; }
        private static int I32(byte[] f, int at) { return BitConverter.ToInt32(f, at); }
        private static string Hex(byte[] a) { return BitConverter.ToString(a).Replace('-', ' '); }

        #endregion
    }
}
