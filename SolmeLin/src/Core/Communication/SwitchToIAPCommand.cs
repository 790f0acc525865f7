/*
 * Builds a fixed frame asking the device to switch to IAP mode, tagged with the two PLC type bytes
 * taken from the CommunicationManager. The constructor does all of the building and appends a
 * CRC16. Replies are passed to CommandHelper.CheckRetData.
 */
using Norrotor.Protocol;
using SolmeLin.Utility;
using System.Linq;
using System.Text;


namespace SolmeLin.Core.Communication
{
    public class SwitchToIAPCommand : ICommunicationCommand
    {
        private byte[] _retData;

        public SwitchToIAPCommand(CommunicationManager communManager)
        {
            command = new byte[8];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // The length counts the 8 body bytes plus 2 CRC bytes, so it is 10, which is the final
            // frame size.
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = (byte)(0x10);
            // Only the first two bytes of PLCTypeArray are sent.
            command[6] = communManager.PLCMessage.PLCTypeArray[0];
            command[7] = communManager.PLCMessage.PLCTypeArray[1];
            
            this.command = this.command.Concat<byte>(CRC16.GetCRC(command)).ToArray();
        }
        #region IBaseCommand Members

        public bool IsComplete { get; set; }

        public byte FunctionCode { get; set; }

        public bool IsSuccess { get; set; }

        public FGs_ERR_CODE ErrorCode { get; set; }

        public int ResponseLength { get; set; }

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
