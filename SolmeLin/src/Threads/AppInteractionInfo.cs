/*
 * Defines the records exchanged as messages and a tagged binary codec for them. AppInteractionInfo
 * and its nested COMInfo hold an application's id, version, project name, ladder mode and two
 * serial ports; they are read-only after construction. AppInteractionMessage pairs an application
 * id and a message type with an argument list. WriteData emits the id and the type as tagged
 * DWORDs, then each argument as a one-byte type tag and its payload, then a closing TYPE_NULL
 * byte; ReadData walks the same layout back through _ReadData. Multi-byte numbers are
 * little-endian and lengths are tagged DWORDs, so the writer and the reader must change together.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Threads {
    /// <summary>
    /// 通讯交互信息——应用程序的基本信息
    /// </summary>
    public class AppInteractionInfo {
        /// <summary>
        /// Stores every argument as given; the reserved array and the COMInfo objects are kept by
        /// reference, not copied.
        /// </summary>
        public AppInteractionInfo(
            uint _appid, Version _version, string _projname, LadderModes _laddermode, 
            COMInfo _com232, COMInfo _com485, byte[] _reserved) {
            appid = _appid;
            version = _version;
            projname = _projname;
            laddermode = _laddermode;
            com232 = _com232;
            com485 = _com485;
            reserved = _reserved;
        }
        private uint appid;
        public uint AppID { get { return appid; } }
        private Version version;
        public Version Version { get { return version; } }
        private string projname;
        public string ProjName { get { return projname; } }
        private LadderModes laddermode;
        public LadderModes LadderMode { get { return laddermode; } }
        /// <summary>
        /// WriteData sends this as a length-prefixed byte block and reads its Length, so it has to
        /// be non-null when the info is encoded.
        /// </summary>
        private byte[] reserved;
        public byte[] Reserved { get { return reserved; } }
        private COMInfo com232;
        public COMInfo COM232 { get { return com232; } }
        private COMInfo com485;
        public COMInfo COM485 { get { return com485; } }
        /// <summary>
        /// 仿真串口的编号（COMInfo.COMID）
        /// </summary>
        public enum COMType {
            SERIAL_232 = 0,
            SERIAL_485 = 1,
        }
        /// <summary>
        /// Describes one serial port: its role (Type), its protocol use (Usage), the port name, and
        /// line settings held as int indices rather than raw values, plus a timeout.
        /// </summary>
        public class COMInfo {
            public enum Types {
                Null,
                Free,
                Simulate_Inner, 
                Simulate_Outer, 
                Simulate_Net, 
                Monitor,
                Monitor_Net,
            }
            public enum Usages{
                Null,
                Modbus_Master,
                Modbus_Slave,
                FreePort,
                Monitor,
            }
            public COMInfo(int _comid, Types _type, Usages _usage, string _spname,
                int _baudid, int _dbitid, int _sbitid, int _ccodid, int _timeout) {
                comid = _comid;
                type = _type;
                usage = _usage;
                spname = _spname;
                baudid = _baudid;
                dbitid = _dbitid;
                sbitid = _sbitid;
                ccodid = _ccodid;
                timeout = _timeout;
            }
            private int comid;
            public int COMID { get { return comid; } }
            private Types type;
            public Types Type { get { return type; } }
            private Usages usage;
            public Usages Usage { get { return usage; } }
            private int baudid;
            public int BaudIndex { get { return baudid; } }
            private int dbitid;
            public int DataBitIndex { get { return dbitid; } }
            private int sbitid;
            public int StopBitIndex { get { return sbitid; } }
            private int ccodid;
            public int CheckCodeIndex { get { return ccodid; } }
            private int timeout;
            public int Timeout { get { return timeout; } }
            private string spname;
            public string SerialPortName { get { return spname; } }
            /// <summary>
            /// Master and Slave become the two Modbus usages and FreePort stays FreePort; any other
            /// port type gives Usages.Null, and Monitor is never produced here.
            /// </summary>
            public static Usages Convert(CommunicationInterfaceParams.ComTypes comtype) {
                switch (comtype) {
                case CommunicationInterfaceParams.ComTypes.Master:
                    return Usages.Modbus_Master;
                case CommunicationInterfaceParams.ComTypes.Slave:
                    return Usages.Modbus_Slave;
                case CommunicationInterfaceParams.ComTypes.FreePort:
                    return Usages.FreePort;
                default:
                    return Usages.Null;
                }
            }
        }
    }

    /// <summary>
    /// 信息传送远程规约
    /// </summary>
    public class AppInteractionMessage {
        /// <summary>
        /// These numbers are written as a DWORD in every message header, so an existing value
        /// cannot change without breaking the other side; the Simu_ messages sit in the 0x01xx
        /// block.
        /// </summary>
        public enum Types {
            Null                = 0x0000,
            PostAppIDSummaries  = 0x0001,
            CloseApp            = 0x0002,
            PostAppInfos        = 0x0003,
            RequireAppInfos     = 0x0004,
            SendAppInfo         = 0x0005,
            CommandCloseApp     = 0x0006,
            Simu_RequireCOM     = 0x0101,
            Simu_CloseCOM       = 0x0102,
            Simu_WriteCOM       = 0x0103,
            Simu_ReadCOM        = 0x0104,
            Simu_WriteModbus    = 0x0105,
            Simu_ReturnModbus   = 0x0106,
            Simu_RequireX       = 0x0107,
            Simu_RequireY       = 0x0108,
            Simu_ReadX          = 0x0109,
            Simu_WriteY         = 0x010A,
            Simu_WritePulse     = 0x010B,
        }

        /// <summary>
        /// One-byte tags that come before every encoded value. _ReadData switches on them, so each
        /// tag needs a matching case there with the same payload layout. 0x00 also marks the end of
        /// the argument list.
        /// </summary>
        private const byte TYPE_NULL        = 0x00;
        private const byte TYPE_BYTE        = 0x01;
        private const byte TYPE_WORD        = 0x02;
        private const byte TYPE_DWORD       = 0x03;
        private const byte TYPE_STRING      = 0x04;
        private const byte TYPE_BYTES       = 0x05;
        private const byte TYPE_DWORDS      = 0x06;
        
        /// <summary>
        /// Composite tags: their payload is a run of tagged values, except for the raw SlaveID and
        /// HandleCode bytes of the Modbus items and tables.
        /// </summary>
        private const byte TYPE_APPINFO     = 0x10;
        private const byte TYPE_COMINFO     = 0x11;
        private const byte TYPE_M1TABLE     = 0x12;
        private const byte TYPE_M1ITEM      = 0x13;
        private const byte TYPE_M2TABLE     = 0x14;
        private const byte TYPE_M2ITEM      = 0x15;

        /// <summary>
        /// Version payloads are written only from the AppInteractionInfo writer; the object
        /// dispatcher has no Version branch.
        /// </summary>
        private const byte TYPE_VERSION     = 0x20;

        /// <summary>
        /// 构造通讯信息头
        /// </summary>
        /// <param name="_appid">应用程序的ID，仅当类型为PostAppIDSummaries时不匹配</param>
        /// <param name="_type">交互的信息类型</param>
        /// <param name="_args">交互的信息，注意其中每一项都可以是一个集合</param>
        public AppInteractionMessage(uint _appid, Types _type, params object[] _args) {
            appid = _appid;
            type = _type;
            args = _args.ToArray();
        }

        /// <summary>
        /// 构造通讯信息头
        /// </summary>
        /// <param name="_appid">应用程序的ID，仅当类型为PostAppIDSummaries时不匹配</param>
        /// <param name="_type">交互的信息类型</param>
        /// <param name="_args">交互的信息，注意其中每一项都可以是一个集合</param>
        public AppInteractionMessage(uint _appid, Types _type, System.Collections.IEnumerable _args) {
            appid = _appid;
            type = _type;
            // A string is an IEnumerable of char, so without this check Cast<object> would split
            // "abc" into three char arguments, and the encoder has no branch for char.
            if (_args is string) {
                args = new object[] { (string)_args };
            } else {
                args = _args.Cast<object>().ToArray();
            }
            
        }

        private uint appid;
        public uint AppID { get { return appid; } }

        private Types type;
        public Types Type { get { return type; } }

        private object[] args;
        public object[] Args { get { return args; } }

        /// <summary>
        /// Encodes the whole message into data from index 0 and leaves the byte count in wlen.
        /// There is no bounds check: a buffer that is too small throws IndexOutOfRangeException
        /// partway through. Example: app id 1 with CloseApp and no args gives 03 01 00 00 00 03 02
        /// 00 00 00 00, eleven bytes.
        /// </summary>
        public void WriteData(byte[] data, ref int wlen) {
            wlen = 0;
            // The uint id and the enum type both go through the int overload, so they travel as
            // signed DWORDs and the reader casts them back.
            WriteData(data, ref wlen, (int)appid);
            WriteData(data, ref wlen, (int)type);
            foreach (object arg in args) {
                WriteData(data, ref wlen, arg);
            }
            // This trailing TYPE_NULL byte tells ReadData where the arguments end; the (object)
            // cast selects the dispatcher overload, which writes only the tag.
            WriteData(data, ref wlen, (object)null);
        }

        /// <summary>
        /// Routes a boxed value to its typed writer by runtime type. Unsigned values are
        /// reinterpreted as signed values of the same width, so _ReadData returns a ushort as a
        /// short and a uint as an int. Values of a type with no branch here write no bytes.
        /// </summary>
        void WriteData(byte[] data, ref int wlen, object obj) {
            if (obj == null) {
                data[wlen++] = TYPE_NULL;
            } else if (obj is byte) {
                WriteData(data, ref wlen, (byte)obj);
            } else if (obj is short) {
                WriteData(data, ref wlen, (short)obj);
            } else if (obj is ushort) {
                WriteData(data, ref wlen, (short)(ushort)obj);
            } else if (obj is int) {
                WriteData(data, ref wlen, (int)obj);
            } else if (obj is uint) {
                WriteData(data, ref wlen, (int)(uint)obj);
            } else if (obj is string) {
                WriteData(data, ref wlen, (string)obj);
            } else if (obj is byte[]) {
                WriteData(data, ref wlen, (byte[])obj);
            } else if (obj is uint[]) {
                WriteData(data, ref wlen, (uint[])obj);
            } else if (obj is AppInteractionInfo) {
                WriteData(data, ref wlen, (AppInteractionInfo)obj);
            } else if (obj is AppInteractionInfo.COMInfo) {
                WriteData(data, ref wlen, (AppInteractionInfo.COMInfo)obj);
            } else if (obj is ModbusInteractionTable) {
                WriteData(data, ref wlen, (ModbusInteractionTable)obj);
            } else if (obj is ModbusReturnTable) {
                WriteData(data, ref wlen, (ModbusReturnTable)obj);
            } else if (obj is System.Collections.IEnumerable) {
                foreach (object tarobj in (System.Collections.IEnumerable)obj) {
                    WriteData(data, ref wlen, tarobj);
                }
            }
        }
        void WriteData(byte[] data, ref int wlen, byte b) {
            data[wlen++] = TYPE_BYTE;
            data[wlen++] = b;
        }
        /// <summary>
        /// Writes the tag and then the low byte first; 0x1234 becomes 02 34 12.
        /// </summary>
        void WriteData(byte[] data, ref int wlen, short num) {
            data[wlen++] = TYPE_WORD;
            for (int i = 0; i < 2; i++) {
                data[wlen++] = (byte)(num & 0xff);
                num >>= 8;
            }
        }
        /// <summary>
        /// Writes four bytes the same way; -1 becomes 03 FF FF FF FF, since each step keeps only
        /// the low byte.
        /// </summary>
        void WriteData(byte[] data, ref int wlen, int num) {
            data[wlen++] = TYPE_DWORD;
            for (int i = 0; i < 4; i++) {
                data[wlen++] = (byte)(num & 0xff);
                num >>= 8;
            }
        }
        /// <summary>
        /// The length is the UTF-8 byte count, not the character count, and is written as a tagged
        /// DWORD; "ab" becomes 04 03 02 00 00 00 61 62.
        /// </summary>
        void WriteData(byte[] data, ref int wlen, string s) {
            data[wlen++] = TYPE_STRING;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
            WriteData(data, ref wlen, bytes.Length);
            System.Array.Copy(bytes, 0, data, wlen, bytes.Length);
            wlen += bytes.Length;
        }
        /// <summary>
        /// Writes the tag, a tagged DWORD length and the raw bytes; an empty array gives just the
        /// tag and a zero length.
        /// </summary>
        void WriteData(byte[] data, ref int wlen, byte[] bytes) {
            data[wlen++] = TYPE_BYTES;
            WriteData(data, ref wlen, bytes.Length);
            for (int i = 0; i < bytes.Length; i++) {
                data[wlen++] = bytes[i];
            }
        }
        /// <summary>
        /// Each element takes four little-endian bytes with no tag of its own, which is why
        /// _ReadLength checks this count against the remaining bytes divided by 4.
        /// </summary>
        void WriteData(byte[] data, ref int wlen, uint[] uints) {
            data[wlen++] = TYPE_DWORDS;
            WriteData(data, ref wlen, uints.Length);
            for (int i = 0; i < uints.Length; i++) {
                uint tuint = uints[i];
                for (int j = 0; j < 4; j++) {
                    data[wlen++] = (byte)(tuint & 0xff);
                    tuint >>= 8;
                }
            }
        }

        void WriteData(byte[] data, ref int wlen, Version version) {
            data[wlen++] = TYPE_VERSION;
            WriteData(data, ref wlen, version.Ver_Main);
            WriteData(data, ref wlen, version.Ver_Sub);
            WriteData(data, ref wlen, version.Ver_Modify);
        }
        /// <summary>
        /// The field order here is AppID, Version, ladder mode, project name, 232 port, 485 port,
        /// reserved. This differs from the constructor's parameter order, and the TYPE_APPINFO
        /// reader follows this order. AppID is a uint, so it goes through the object dispatcher and
        /// is sent as a DWORD.
        /// </summary>
        void WriteData(byte[] data, ref int wlen, AppInteractionInfo ainfo) {
            data[wlen++] = TYPE_APPINFO;
            WriteData(data, ref wlen, ainfo.AppID);
            WriteData(data, ref wlen, ainfo.Version);
            WriteData(data, ref wlen, (int)ainfo.LadderMode);
            WriteData(data, ref wlen, ainfo.ProjName);
            WriteData(data, ref wlen, ainfo.COM232);
            WriteData(data, ref wlen, ainfo.COM485);
            WriteData(data, ref wlen, ainfo.Reserved);
        }
        /// <summary>
        /// Writes the port fields as tagged values in the order the TYPE_COMINFO reader expects:
        /// id, type, usage, name, then the four indices and the timeout. The enums are sent as
        /// DWORDs.
        /// </summary>
        void WriteData(byte[] data, ref int wlen, AppInteractionInfo.COMInfo cinfo) {
            data[wlen++] = TYPE_COMINFO;
            WriteData(data, ref wlen, cinfo.COMID);
            WriteData(data, ref wlen, (int)cinfo.Type);
            WriteData(data, ref wlen, (int)cinfo.Usage);
            WriteData(data, ref wlen, cinfo.SerialPortName);
            WriteData(data, ref wlen, cinfo.BaudIndex);
            WriteData(data, ref wlen, cinfo.DataBitIndex);
            WriteData(data, ref wlen, cinfo.StopBitIndex);
            WriteData(data, ref wlen, cinfo.CheckCodeIndex);
            WriteData(data, ref wlen, cinfo.Timeout);
        }
        void WriteData(byte[] data, ref int wlen, ModbusInteractionTable mitable) {
            data[wlen++] = TYPE_M1TABLE;
            WriteData(data, ref wlen, mitable.Items.Length);
            for (int i = 0; i < mitable.Items.Length; i++) {
                WriteData(data, ref wlen, mitable.Items[i]);
            }
        }
        /// <summary>
        /// SlaveID and HandleCode are written as bare bytes without TYPE_BYTE tags, so the reader
        /// takes them by position right after the item tag.
        /// </summary>
        void WriteData(byte[] data, ref int wlen, ModbusInteractionItem miitem) {
            data[wlen++] = TYPE_M1ITEM;
            data[wlen++] = miitem.SlaveID;
            data[wlen++] = miitem.HandleCode;
            WriteData(data, ref wlen, miitem.SlaveAddress);
            WriteData(data, ref wlen, miitem.SlaveLength);
            WriteData(data, ref wlen, miitem.MasterAddress);
            WriteData(data, ref wlen, miitem.Datas);
        }
        /// <summary>
        /// The slave id byte is untagged and comes before the tagged item count.
        /// </summary>
        void WriteData(byte[] data, ref int wlen, ModbusReturnTable mrtable) {
            data[wlen++] = TYPE_M2TABLE;
            data[wlen++] = mrtable.SlaveID;
            WriteData(data, ref wlen, mrtable.Items.Length);
            for (int i = 0; i < mrtable.Items.Length; i++) {
                WriteData(data, ref wlen, mrtable.Items[i]);
            }
        }
        /// <summary>
        /// Only the handle code is a bare byte; the address and length are tagged DWORDs, and Datas
        /// is a byte block.
        /// </summary>
        void WriteData(byte[] data, ref int wlen, ModbusReturnItem mritem) {
            data[wlen++] = TYPE_M2ITEM;
            data[wlen++] = mritem.HandleCode;
            WriteData(data, ref wlen, mritem.MasterAddress);
            WriteData(data, ref wlen, mritem.MasterLength);
            WriteData(data, ref wlen, mritem.Datas);
        }

        /// <summary>
        /// Decodes one message. On entry, rlen is the number of bytes received; on return, it is
        /// the number consumed, up to and including the closing TYPE_NULL. If the first byte is
        /// TYPE_NULL, the result is a Null message with rlen 0. With rlen 0 on entry the array
        /// becomes empty and data[0] throws. Array.Resize replaces only this method's local
        /// reference, so the caller's buffer keeps its size and contents.
        /// </summary>
        public static AppInteractionMessage ReadData(byte[] data, ref int rlen) {
            int ttrlen = rlen;
            rlen = 0;
            // 只读收到的字节：长度检查（_ReadLength）以收到的字节数为界，不读缓冲区中以前留下的字节
            System.Array.Resize(ref data, ttrlen);
            if (data[0] == TYPE_NULL) {
                return new AppInteractionMessage(0, Types.Null);
            }
            // The header fields come back as boxed ints; any other tag in these positions makes
            // the unboxing cast throw instead of returning a message.
            uint appid = (uint)(int)_ReadData(data, ref rlen);
            Types type = (Types)(int)_ReadData(data, ref rlen);
            List<object> ltargs = new List<object>();
            // Collects arguments until the TYPE_NULL terminator, an unknown tag (which also
            // returns null) or the end of the received bytes.
            while (rlen < ttrlen) {
                object tobj = _ReadData(data, ref rlen);
                if (tobj == null) {
                    break;
                }
                ltargs.Add(tobj);
            }
            return new AppInteractionMessage(appid, type, ltargs);
        }
        /// <summary>
        /// Reads a tagged DWORD count and rejects it if it is negative or larger than the bytes
        /// left can hold at unitsize bytes per item. With 10 bytes left and unitsize 4, the largest
        /// accepted count is 2. The tables pass 1, so for them the bound only guarantees one byte
        /// per item.
        /// </summary>
        static int _ReadLength(byte[] data, ref int rlen, int unitsize) {
            int tlen = (int)_ReadData(data, ref rlen);
            if (tlen < 0 || tlen > (data.Length - rlen) / unitsize) {
                throw new System.IO.InvalidDataException();
            }
            return tlen;
        }
        /// <summary>
        /// Reads one tagged value at rlen and advances rlen past it; composite tags call this again
        /// for each field. Reading past the received bytes throws IndexOutOfRangeException.
        /// </summary>
        static object _ReadData(byte[] data, ref int rlen) {
            switch (data[rlen++]) {
            case TYPE_NULL:                 
                return null;
            case TYPE_BYTE:
                return data[rlen++];
            case TYPE_WORD: {
                ushort word = 0;
                // Walks the two bytes from the higher index down, shifting left each time, which
                // rebuilds the little-endian value: bytes 34 12 give 0x1234.
                for (int i = rlen + 1; i >= rlen; i--) {
                    word <<= 8;
                    word |= data[i];
                }
                rlen += 2;
                return (short)word;
            }
            case TYPE_DWORD: {
                uint dword = 0;
                for (int i = rlen + 3; i >= rlen; i--) {
                    dword <<= 8;
                    dword |= data[i];
                }
                rlen += 4;
                // The uint is reinterpreted as signed, so FF FF FF FF returns -1.
                return (int)dword;
            }
            case TYPE_STRING: {
                int tlen = _ReadLength(data, ref rlen, 1);
                string s = System.Text.Encoding.UTF8.GetString(data, rlen, tlen);
                rlen += tlen;
                return s;
            }
            case TYPE_BYTES: {
                int tlen = _ReadLength(data, ref rlen, 1);
                byte[] bytes = new byte[tlen];
                for (int i = 0; i < tlen; i++) {
                    bytes[i] = data[rlen++];
                }
                return bytes;
            }
            case TYPE_DWORDS: {
                int tlen = _ReadLength(data, ref rlen, 4);
                uint[] uints = new uint[tlen];
                for (int i = 0; i < tlen; i++) {
                    uints[i] = 0;
                    for (int j = rlen + 3; j >= rlen; j--) {
                        uints[i] <<= 8;
                        uints[i] |= data[j];
                    }
                    rlen += 4;
                }
                return uints;
            }
            case TYPE_APPINFO: {
                // Reads the fields in the order WriteData(AppInteractionInfo) writes them, then
                // passes them in the constructor's own order. Each cast assumes the expected tag,
                // and a mismatch throws.
                uint tappid = (uint)(int)_ReadData(data, ref rlen);
                Version version = (Version)_ReadData(data, ref rlen);
                LadderModes laddermode = (LadderModes)(int)_ReadData(data, ref rlen);
                string projname = (string)_ReadData(data, ref rlen);
                AppInteractionInfo.COMInfo com232 = (AppInteractionInfo.COMInfo)_ReadData(data, ref rlen);
                AppInteractionInfo.COMInfo com485 = (AppInteractionInfo.COMInfo)_ReadData(data, ref rlen);
                byte[] reserved = (byte[])_ReadData(data, ref rlen);
                return new AppInteractionInfo(
                        tappid, version, projname, laddermode, com232, com485, reserved);
            }
            case TYPE_COMINFO: {
                int tcomid = (int)_ReadData(data, ref rlen);
                AppInteractionInfo.COMInfo.Types type = (AppInteractionInfo.COMInfo.Types)(int)_ReadData(data, ref rlen);
                AppInteractionInfo.COMInfo.Usages usage = (AppInteractionInfo.COMInfo.Usages)(int)_ReadData(data, ref rlen);
                string spname = (string)_ReadData(data, ref rlen);
                int baudid = (int)_ReadData(data, ref rlen);
                int dbitid = (int)_ReadData(data, ref rlen);
                int sbitid = (int)_ReadData(data, ref rlen);
                int ccodid = (int)_ReadData(data, ref rlen);
                int timeout = (int)_ReadData(data, ref rlen);
                return new AppInteractionInfo.COMInfo(tcomid, type, usage, spname, baudid, dbitid, sbitid, ccodid, timeout);
            }
            case TYPE_M1TABLE: {
                int tlen = _ReadLength(data, ref rlen, 1);
                ModbusInteractionItem[] items = new ModbusInteractionItem[tlen];
                for (int i = 0; i < tlen; i++) {
                    items[i] = (ModbusInteractionItem)_ReadData(data, ref rlen);
                }
                return new ModbusInteractionTable(items);
            }
            case TYPE_M1ITEM: {
                // The two leading bytes are untagged, matching the writer.
                byte tsid = data[rlen++];
                byte thandle = data[rlen++];
                int tsaddr = (int)_ReadData(data, ref rlen);
                int tslen = (int)_ReadData(data, ref rlen);
                int tmaddr = (int)_ReadData(data, ref rlen);
                byte[] tdatas = (byte[])_ReadData(data, ref rlen);
                return new ModbusInteractionItem(tsid, thandle, tsaddr, tslen, tmaddr, tdatas);
            }
            case TYPE_M2TABLE: {
                byte tsid = data[rlen++];
                int tlen = _ReadLength(data, ref rlen, 1);
                ModbusReturnItem[] items = new ModbusReturnItem[tlen];
                for (int i = 0; i < tlen; i++) {
                    items[i] = (ModbusReturnItem)_ReadData(data, ref rlen);
                }
                return new ModbusReturnTable(tsid, items);
            }
            case TYPE_M2ITEM: {
                byte thandle = data[rlen++];
                int tmaddr = (int)_ReadData(data, ref rlen);
                int tmlen = (int)_ReadData(data, ref rlen);
                byte[] tdatas = (byte[])_ReadData(data, ref rlen);
                return new ModbusReturnItem(thandle, tmaddr, tmlen, tdatas);
            }
            case TYPE_VERSION: {
                int main = (int)_ReadData(data, ref rlen);
                int sub = (int)_ReadData(data, ref rlen);
                int modify = (int)_ReadData(data, ref rlen);
                return new Version() { Ver_Main = main, Ver_Sub = sub, Ver_Modify = modify };
            }
            // An unknown tag consumes only its own byte and returns null, which ReadData treats
            // the same as the terminator.
            default:
                return null;
            }
        }
    }

    /// <summary>
    /// Carries a decoded message to event handlers along with an app id. The id defaults to 0 and
    /// is stored apart from Message.AppID.
    /// </summary>
    public class AppInteractionEventArgs : System.EventArgs {
        public AppInteractionEventArgs(AppInteractionMessage _message, uint _appid = 0) {
            appid = _appid;
            message = _message;
        }
        private uint appid;
        public uint AppID { get { return appid; } }
        private AppInteractionMessage message;
        public AppInteractionMessage Message { get { return message; } }
    }
}
