using SolmeLin.Utility;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Sends one FPGA data package with its id, encrypting the data first.
    /// </summary>
    public class FPGADataCommand : ICommunicationCommand
    {
        private byte[] _retData;

        public FPGADataCommand(int id, byte[] data)
        {
            command = new byte[8];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // The length covers the eight header bytes, the data and the CRC.
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + data.Length + 2), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = 0x87;
            // The id is cut down to 16 bits for the frame, while the full int goes to Encrypt.
            tmp = ValueConverter.GetBytes((ushort)id, true);
            command[6] = tmp[0];
            command[7] = tmp[1];
            // Encrypts the caller's array in place before it is appended.
            CommandHelper.Encrypt(id, data);
            command = command.Concat(data).ToArray();
            command = command.Concat(CRC16.GetCRC(command)).ToArray();
        }

        public bool IsComplete { get; set; }

        public bool IsSuccess { get; set; }

        public byte FunctionCode { get; set; }

        public FGs_ERR_CODE ErrorCode { get; set; }

        public int ResponseLength { get; set; }

        public byte[] ResponseCommand
        {
            get
            {
                return _retData;
            }
            set
            {
                _retData = value;
                CommandHelper.CheckRetData(this, _retData);
            }
        }

        private byte[] command;
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
