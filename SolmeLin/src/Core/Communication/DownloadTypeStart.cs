/*
 * Builds the frame that opens a download, using function code 0x20. After the header come the
 * caller's download code, the total data length as four bytes and the manager's two PLCTypeArray
 * bytes, with a CRC at the end. The frame is built once and returned unchanged by GetCommand.
 */
using System.Linq;
using System.Text;
using SolmeLin.Utility;

namespace SolmeLin.Core.Communication
{
    public class DownloadTypeStart : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public DownloadTypeStart(byte downloadCode, int dataLength, CommunicationManager communManager)
        {
            command = new byte[13];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // 13 body bytes plus 2 CRC bytes give 15.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = 0x20;
            command[6] = downloadCode;
            // The int length is cast to uint and written as four bytes at offsets 7 to 10.
            lenData = ValueConverter.GetBytes((uint)dataLength, true);
            for (int i = 0; i < lenData.Length; i++)
            {
                command[7 + i] = lenData[i];
            }
            // The PLC type bytes go at fixed offsets 11 and 12, right after the four length bytes.
            command[11] = communManager.PLCMessage.PLCTypeArray[0];
            command[12] = communManager.PLCMessage.PLCTypeArray[1];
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
            }
        }

        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
