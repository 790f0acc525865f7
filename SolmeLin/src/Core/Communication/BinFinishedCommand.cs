/*
 * Builds a fixed ten-byte frame once, in the constructor: flag bytes, a length of 10, function
 * code 0x13, the two PLCTypeArray bytes from the manager, and a CRC. Assigning ResponseCommand
 * stores the reply and runs CommandHelper.CheckRetData on it with this command.
 */
using System.Linq;
using System.Text;
using SolmeLin.Utility;

namespace SolmeLin.Core.Communication
{
    public class BinFinishedCommand : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public bool IsComplete { get; set; }
        public bool IsSuccess { get; set; }
        public byte FunctionCode { get; set; }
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
        public FGs_ERR_CODE ErrorCode { get; set; }

        public BinFinishedCommand(CommunicationManager communManager)
        {
            command = new byte[8];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // 8 body bytes plus the 2 CRC bytes appended below give 10.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = 0x13;
            command[6] = communManager.PLCMessage.PLCTypeArray[0];
            command[7] = communManager.PLCMessage.PLCTypeArray[1];
            command = command.Concat(CRC16.GetCRC(command)).ToArray();
        }

        /// <summary>
        /// Every call returns the same array instance that the constructor built.
        /// </summary>
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
