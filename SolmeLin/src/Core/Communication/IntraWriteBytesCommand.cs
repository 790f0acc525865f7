using SolmeLin.Core.Models;
using System;
using System.Linq;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Writes up to 64 bytes into one register through an offset register, sending each 16-bit word
    /// high byte first.
    /// </summary>
    public class IntraWriteBytesCommand : ICommunicationCommand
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
        private int datastart;
        public int DataStart { get { return datastart; } }
        private int datacount;
        public int DataCount { get { return datacount; } }

        private byte[] cmd;

        public IntraWriteBytesCommand(byte[] _data, ValueStore _vstore, int _datastart)
        {
            data = _data;
            datastart = _datastart;
            // No more than 64 bytes are written per command; an odd count is rounded up to whole
            // words, for example 7 bytes become 8.
            datacount = Math.Min(data.Length - datastart, 64);
            // Rounds up to an even count: with 7, (6 >> 1) + 1 = 4, and 4 << 1 = 8.
            datacount = (datacount - 1 >> 1) + 1 << 1;
            // Eight header bytes, the data, then the two CRC bytes.
            cmd = new byte[10 + datacount];
            cmd[0] = CommunicationDataDefine.SLAVE_ADDRESS;
            cmd[1] = 0xFF;
            cmd[2] = 0x00;
            // Bytes 3 and 4 give the offset register; only the low byte of its offset is sent.
            cmd[3] = CommandHelper.GetAddrType(_vstore.Intra, (uint)_vstore.IntraOffset).Value;
            cmd[4] = (byte)_vstore.IntraOffset;
            // Bytes 5 to 7 give the target register, with its offset sent low byte first; the
            // address moves by a word for every two bytes from the data start.
            cmd[5] = CommandHelper.GetAddrType(_vstore.Base, (uint)_vstore.Offset).Value;
            cmd[6] = (byte)(((_vstore.Offset + (datastart >> 1)) >> 0) & 0xFF);
            cmd[7] = (byte)(((_vstore.Offset + (datastart >> 1)) >> 8) & 0xFF);

            int p = 8;
            for (int i = datastart; i < datastart + datacount; i += 2)
            {
                // Each word is sent high byte first; a missing last byte of odd-length data is
                // sent as zero.
                cmd[p++] = i + 1 < data.Length ? data[i + 1] : (byte)0;
                cmd[p++] = data[i];
            }
            CRC16.WriteCRC(cmd, 0, cmd.Length - 2, cmd, cmd.Length - 2);
        }

        public byte[] GetCommand(bool isNetTransport = false)
        {
            return cmd;
        }
        private void CheckResponseCommand()
        {
            // A reply shorter than three bytes is not yet complete.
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
            // Any reply longer than three bytes counts as a finished failure.
            if (rcmd.Length > 3)
            {
                IsComplete = true;
                IsSuccess = false;
                return;
            }
        }
    }
}
