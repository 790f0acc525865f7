using SolmeLin.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Splits data into at most 6 fragments of up to 32 bytes and sends them all to one register
    /// area in a single frame.
    /// </summary>
    public class WriteBytesCommand : ICommunicationCommand
    {
        private byte[] rcmd;

        public FGs_ERR_CODE ErrorCode { get; set; }

        public byte[] ResponseCommand
        {
            get { return rcmd; }
            set { rcmd = value; CheckResponseCommand(); }
        }

        public bool IsComplete { get; set; }

        public bool IsSuccess { get; set; }

        /// <summary>
        /// The reply is three bytes long and its third byte is the error code.
        /// </summary>
        public int ResponseLength { get { return 3; } }

        public byte FunctionCode { get; set; }

        private byte[] data;
        public byte[] Data { get { return data; } }
        private byte addrtype;
        public byte AddrType { get { return addrtype; } }
        private int datastart;
        public int DataStart { get { return datastart; } }
        private int datacount;
        public int DataCount { get { return datacount; } }

        private List<WriteBytesFragment> items;
        public IList<WriteBytesFragment> Items { get { return items; } }

        private byte[] cmd;

        public WriteBytesCommand(byte[] _data, ValueStore _vstore, int _datastart)
        {
            data = _data;
            datastart = _datastart;
            items = new List<WriteBytesFragment>();
            addrtype = CommandHelper.GetAddrType(_vstore.Base, (uint)_vstore.Offset).Value;
            // Six fragments of 32 bytes at most, so one command carries up to 192 bytes; the
            // caller goes on from DataStart + DataCount.
            for (int br = 0; br < 6; br++)
            {
                if (_datastart >= data.Length)
                    break;
                int sc = 32;
                sc = Math.Min(sc, data.Length - _datastart);
                // Rounds an odd tail up to a whole word, for example 5 bytes become 6.
                sc = (sc - 1 >> 1) + 1 << 1;
                // The length is given in words and the address moves by a word for every two
                // bytes; for example, starting 64 bytes in puts the fragment 32 words past the
                // offset.
                items.Add(new WriteBytesFragment(this, (byte)(sc >> 1), (ushort)(_vstore.Offset + (_datastart >> 1)), _datastart, sc));
                _datastart += sc;
            }
            // The bytes covered, including any pad byte, so this can go past the end of the data.
            datacount = _datastart - datastart;
            int cnt = 3;
            foreach (var item in items)
            {
                // Each fragment adds four header bytes: type, word length and a two-byte address.
                cnt += 4 + item.DataCount;
            }
            // Room for the CRC goes after the counted header and fragment bytes.
            cmd = new byte[cnt + 2];
            cmd[0] = CommunicationDataDefine.SLAVE_ADDRESS;
            cmd[1] = 0xFF;
            cmd[2] = (byte)items.Count();
            cnt = 3;
            foreach (var item in items)
            {
                cmd[cnt++] = addrtype;
                cmd[cnt++] = item.Length;
                cmd[cnt++] = (byte)((item.AddrStart >> 0) & 0xFF);
                cmd[cnt++] = (byte)((item.AddrStart >> 8) & 0xFF);
                for (int p = item.DataStart; p < item.DataStart + item.DataCount; p += 2)
                {
                    // Each word is sent high byte first; a missing last byte is sent as zero.
                    cmd[cnt++] = p + 1 < data.Length ? data[p + 1] : (byte)0;
                    cmd[cnt++] = data[p];
                }
            }
            // The CRC covers everything before it and fills the last two bytes.
            CRC16.WriteCRC(cmd, 0, cnt, cmd, cnt);
        }

        public byte[] GetCommand(bool isNetTransport = false)
        {
            return cmd;
        }
        private void CheckResponseCommand()
        {
            if (rcmd.Length < 3)
            {
                IsComplete = false;
                IsSuccess = false;
                return;
            }
            if (rcmd.Length == 3)
            {
                ErrorCode = CommandHelper.GetERRCODEType(rcmd[2]);
                IsComplete = true;
                IsSuccess = (ErrorCode == FGs_ERR_CODE.FGs_CARRY_OK);
                return;
            }
            if (rcmd.Length > 3)
            {
                IsComplete = true;
                IsSuccess = false;
                return;
            }
        }
    }
    /// <summary>
    /// Holds one slice of a WriteBytesCommand: its word length, start address and byte range in the
    /// parent's data.
    /// </summary>
    public class WriteBytesFragment
    {
        WriteBytesCommand parent;
        public WriteBytesCommand Parent { get { return parent; } }
        byte length;
        public byte Length { get { return length; } }
        ushort addrstart;
        public ushort AddrStart { get { return addrstart; } }
        int datastart;
        public int DataStart { get { return datastart; } }
        int datacount;
        public int DataCount { get { return datacount; } }
        public WriteBytesFragment(WriteBytesCommand _parent, byte _length, ushort _addrstart, int _datastart, int _datacount)
        {
            parent = _parent;
            length = _length;
            addrstart = _addrstart;
            datastart = _datastart;
            datacount = _datacount;
        }
    }
}
