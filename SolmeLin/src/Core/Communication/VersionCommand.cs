/*
 * Builds a fixed 8-byte frame with command type 0x8a, which asks the device for its version, and
 * sends no payload. The constructor fills the header and appends a CRC16. Replies are passed to
 * CommandHelper.CheckRetData.
 */
using Norrotor.Protocol;
using SolmeLin.Utility;
using System.Linq;
using System.Text;


namespace SolmeLin.Core.Communication
{
    public class VersionCommand:ICommunicationCommand
    {
        private byte[] _retData;

        public VersionCommand()
        {
            command = new byte[6];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // This is 6 body bytes plus 2 CRC bytes, so the length is 8.
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = (byte)(0x8a);
            
            this.command = this.command.Concat<byte>(CRC16.GetCRC(command)).ToArray();
        }

        #region IBaseCommand Members

        public bool IsComplete { get; set; }

        public byte FunctionCode { get; set; }

        public bool IsSuccess { get; set; }

        public FGs_ERR_CODE ErrorCode { get; set; }

        public int ResponseLength{ get; set; }

        public byte[] ResponseCommand { get { return _retData; } set { 
                _retData = value;
                CommandHelper.CheckRetData(this, _retData);
            }  }

        private byte[] command;
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
        #endregion
    }
}
