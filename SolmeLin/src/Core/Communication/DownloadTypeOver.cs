/*
 * Builds the frame that ends a download, using function code 0x21. The caller's download code and
 * the manager's two PLCTypeArray bytes follow the header, and a CRC is appended. The frame is
 * fixed once the constructor returns.
 */
using System.Linq;
using System.Text;
using SolmeLin.Utility;

namespace SolmeLin.Core.Communication
{
    public class DownloadTypeOver : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public DownloadTypeOver(byte downloadCode, CommunicationManager communManager)
        {
            command = new byte[9];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // 9 body bytes plus 2 CRC bytes give 11.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = 0x21;
            // The download code sits at offset 6, ahead of the PLC type bytes at offsets 7 and 8.
            command[6] = downloadCode;
            command[7] = communManager.PLCMessage.PLCTypeArray[0];
            command[8] = communManager.PLCMessage.PLCTypeArray[1];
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
