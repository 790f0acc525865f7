/*
 * Builds one frame that carries a numbered block of binary data. The frame is an 8-byte header
 * holding the block id, then the data after CommandHelper.Encrypt has been run on it, then a CRC16
 * over both. Replies are passed to CommandHelper.CheckRetData.
 */
using Norrotor.Protocol;
using SolmeLin.Utility;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    public class TransportBinCommand : ICommunicationCommand
    {
        private byte[] _retData;

        public TransportBinCommand(int id, byte[] data)
        {
            command = new byte[8];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // The length covers the header, data and CRC. For example, 256 data bytes give 8 + 256
            // + 2 = 266, which is also the final frame size.
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + data.Length+2), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = (byte)(0x12);
            // The id is cast to ushort, so only its low 16 bits are sent.
            tmp = ValueConverter.GetBytes((ushort)id, true);
            command[6] = tmp[0];
            command[7] = tmp[1];

            // The return value is not used. Whatever data holds after this call is what gets
            // appended and CRC-checked.
            CommandHelper.Encrypt(id,data);
            command = command.Concat<byte>(data).ToArray();
            command = this.command.Concat<byte>(CRC16.GetCRC(command)).ToArray();
        }
        #region IBaseCommand Members

        public bool IsComplete { get; set; }

        public byte FunctionCode { get; set; }

        public bool IsSuccess { get; set; }

        public int ResponseLength { get; set; }

        public FGs_ERR_CODE ErrorCode { get; set; }

        public byte[] ResponseCommand { get { return _retData; } set { 
                _retData = value;
                CommandHelper.CheckRetData(this, _retData);
            }  }

        private byte[] command;
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
        #endregion
    }
}
