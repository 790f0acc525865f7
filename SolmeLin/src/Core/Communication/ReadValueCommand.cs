using SolmeLin.Core.Models;
using System;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Reads the value of one store, code 0x0A: a bit (Flag bits for a bit group such as K4M0), or
    /// its one or two words (a word bit such as D10.5 reads its word), through its offset
    /// register when it is V/Z indexed. Frame: F0 F1 F2 | length u16 | 0x0A | address type |
    /// address u16 | count | offset register type (0 when not indexed) | its offset | CRC. The reply
    /// data from byte 7 holds one byte per bit (0 or 1) or two bytes per word, low byte first.
    /// </summary>
    public class ReadValueCommand : ICommunicationCommand
    {
        public const byte CODE = 0x0A;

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
        /// Nine frame bytes and the data.
        /// </summary>
        public int ResponseLength { get { return 9 + datacount; } }

        public byte FunctionCode { get; set; }

        /// <summary>Data bytes the reply carries: the count of bits, or two per word.</summary>
        private int datacount;

        /// <summary>The data of a successful reply.</summary>
        public byte[] Data
        {
            get
            {
                byte[] data = new byte[datacount];
                Array.Copy(rcmd, 7, data, 0, datacount);
                return data;
            }
        }

        private byte[] cmd;

        public ReadValueCommand(ValueStore _vstore)
        {
            cmd = new byte[14];
            CommunicationDataDefine.CMD_COMMU_FLAGS.CopyTo(cmd, 0);
            cmd[3] = (byte)cmd.Length;
            cmd[5] = CODE;
            // A bit reads its bit area (T and C as contacts), a word its register area (T and C as
            // current values); the address is sent low byte first.
            cmd[6] = (_vstore.IsBit ? CommandHelper.GetBitWordAddrType(_vstore.Base, (uint)_vstore.Offset)
                : CommandHelper.GetAddrType(_vstore.Base, (uint)_vstore.Offset)).Value;
            cmd[7] = (byte)(_vstore.Offset & 0xFF);
            cmd[8] = (byte)((_vstore.Offset >> 8) & 0xFF);
            cmd[9] = (byte)(_vstore.IsBit ? _vstore.BitCount : _vstore.WordCount);
            datacount = _vstore.IsBit ? _vstore.BitCount : _vstore.WordCount * 2;
            // As in the indexed write, only the low byte of the offset register's number is sent.
            if (_vstore.IsIntra)
            {
                cmd[10] = CommandHelper.GetAddrType(_vstore.Intra, (uint)_vstore.IntraOffset).Value;
                cmd[11] = (byte)_vstore.IntraOffset;
            }
            CRC16.WriteCRC(cmd, 0, cmd.Length - 2, cmd, cmd.Length - 2);
        }

        public byte[] GetCommand(bool isNetTransport = false)
        {
            return cmd;
        }

        /// <summary>
        /// A reply of the program's OK form counts as a success only when it carries the data asked for.
        /// </summary>
        private void CheckResponseCommand()
        {
            CommandHelper.CheckRetData(this, rcmd);
            if (IsSuccess && (rcmd[3] | rcmd[4] << 8) != ResponseLength)
            {
                IsSuccess = false;
                ErrorCode = FGs_ERR_CODE.FGs_LENGTH_ERR;
            }
        }
    }
}
