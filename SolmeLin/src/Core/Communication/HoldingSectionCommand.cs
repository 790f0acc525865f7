using SolmeLin.Utility;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Sends a caller-built data block under function 0x08.
    /// </summary>
    public class HoldingSectionCommand : ICommunicationCommand
    {
        private byte[] _retData;
        private byte[] command;

        public HoldingSectionCommand(byte[] data)
        {
            command = new byte[6];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // The length field covers the header, the CRC and the data block.
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + 2 + data.Length), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = 0x08;
            command = command.Concat(data).ToArray();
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

        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
