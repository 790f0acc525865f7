using SolmeLin.Utility;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Ends an FPGA transfer: the header and CRC only, eight bytes in all.
    /// </summary>
    public class FPGAFinishCommand : ICommunicationCommand
    {
        private byte[] _retData;

        public FPGAFinishCommand()
        {
            command = new byte[6];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // The length field counts the six header bytes plus the CRC, giving 8.
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = 0x88;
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
