using SolmeLin.Utility;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Opens an FPGA transfer, sending the total length as four bytes.
    /// </summary>
    public class FPGAStartCommand : ICommunicationCommand
    {
        private byte[] _retData;

        public FPGAStartCommand(uint length)
        {
            command = new byte[10];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // The length field counts the ten header bytes plus the CRC, giving 12.
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = 0x86;
            // Only the first four bytes of the converted length are copied into the frame.
            tmp = ValueConverter.GetBytes(length, true);
            command[6] = tmp[0];
            command[7] = tmp[1];
            command[8] = tmp[2];
            command[9] = tmp[3];
            command = command.Concat(CRC16.GetCRC(command)).ToArray();
        }

        public bool IsComplete { get; set; }

        public byte FunctionCode { get; set; }

        public bool IsSuccess { get; set; }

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
