/*
 * Builds a frame with function code 0x11. It carries 12 fresh random bytes, the file length as
 * four bytes and the manager's two PLCTypeArray bytes, with a CRC appended. The random bytes are
 * kept only inside the frame, so a new instance always sends different bytes.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;


using SolmeLin.Utility;

namespace SolmeLin.Core.Communication
{
    public class IAPDESKEYCommand : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public IAPDESKEYCommand(int filelength, CommunicationManager communManager)
        {
            // A cryptographic generator fills the 12 bytes, so each constructed command differs.
            RandomNumberGenerator ran = RandomNumberGenerator.Create();
            byte[] keyData = new byte[12];
            ran.GetBytes(keyData);
            command = new byte[24];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // 24 body bytes plus 2 CRC bytes give 26.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = 0x11;
            for (int i = 0; i < 12; i++)
            {
                command[6 + i] = keyData[i];
            }
            // The file length occupies offsets 18 to 21, between the random bytes and the PLC type
            // bytes.
            lenData = ValueConverter.GetBytes((uint)filelength, true);
            for (int i = 0; i < lenData.Length; i++)
            {
                command[18 + i] = lenData[i];
            }
            command[22] = communManager.PLCMessage.PLCTypeArray[0];
            command[23] = communManager.PLCMessage.PLCTypeArray[1];
            command = command.Concat(CRC16.GetCRC(command)).ToArray();
        }


        public bool IsComplete { get; set; }
        public bool IsSuccess { get; set; }
        public byte FunctionCode { get; set; }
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
