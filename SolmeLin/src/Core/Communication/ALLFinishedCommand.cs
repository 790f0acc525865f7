/*
 * Builds one fixed frame in the constructor and keeps it for sending. The frame holds the three
 * flag bytes, a two-byte length, function code 0x14 and the two bytes of the manager's
 * PLCMessage.PLCTypeArray, followed by a CRC over those eight bytes. A reply comes back through
 * ResponseCommand, whose setter stores it and then passes it with this command to
 * CommandHelper.CheckRetData.
 */
using System.Linq;
using System.Text;
using SolmeLin.Utility;

namespace SolmeLin.Core.Communication
{
    public class ALLFinishedCommand : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public FGs_ERR_CODE ErrorCode { get; set; }
        public bool IsComplete { get; set; }
        public bool IsSuccess { get; set; }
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
        public byte FunctionCode { get; set; }

        public ALLFinishedCommand(CommunicationManager communManager)
        {
            command = new byte[8];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // The length counts the whole frame including its trailing CRC: 8 body bytes plus 2
            // gives 10.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = 0x14;
            command[6] = communManager.PLCMessage.PLCTypeArray[0];
            command[7] = communManager.PLCMessage.PLCTypeArray[1];
            // The CRC is taken over bytes 0 to 7, so every body byte must be set before this step.
            command = command.Concat(CRC16.GetCRC(command)).ToArray();
        }

        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
