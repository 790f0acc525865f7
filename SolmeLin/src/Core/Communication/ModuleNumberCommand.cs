using SolmeLin.Utility;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Asks how many expansion modules there are and keeps the count in Number.
    /// </summary>
    public class ModuleNumberCommand : ICommunicationCommand
    {
        public int Number { get; set; }

        private byte[] _retData;

        public ModuleNumberCommand()
        {
            command = new byte[6];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = 0x82;
            command = command.Concat(CRC16.GetCRC(command)).ToArray();
        }

        public bool IsComplete { get; set; }

        public byte FunctionCode { get; set; }

        public bool IsSuccess { get; set; }

        public int ResponseLength { get; set; }

        public FGs_ERR_CODE ErrorCode { get; set; }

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
                // The count is read from byte 7, and only when the reply is longer than 9 bytes;
                // otherwise Number keeps its old value.
                if (IsSuccess && _retData.Length > 9)
                    this.Number = _retData[7];
            }
        }

        private byte[] command;
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
