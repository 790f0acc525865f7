/*
 * Builds the run or stop request for the controller. The constructor only records the choice, and
 * GetCommand assembles the flag bytes, the length, the code and a CRC over them. Setting
 * ResponseCommand passes the reply to CommandHelper.CheckRetData.
 */
using Norrotor.Protocol;
using SolmeLin.Utility;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Run/stop request, code 0x02 for run and 0x03 for stop, with no payload.
    /// </summary>
    public class SwitchPLCStatusCommand : ICommunicationCommand
    {
        private bool isRun = false;
        private byte[] _retData;
        /// <summary>
        /// The default is false, so a command built with no argument sends stop, code 0x03.
        /// </summary>
        public SwitchPLCStatusCommand(bool isRun=false){
            this.isRun = isRun;
        }
        #region IBaseCommand
        public bool IsComplete { get; set; }

        public bool IsSuccess { get; set; }

        public byte FunctionCode { get; set; }

        public int ResponseLength { get; set; }

        public FGs_ERR_CODE ErrorCode { get; set; }

        public byte[] ResponseCommand { get{ return _retData; } set { 
                _retData = value;
                // The check runs again on each assignment of a reply.
                CommandHelper.CheckRetData(this,_retData);
            }  }

        /// <summary>
        /// The frame is rebuilt on every call and isNetTransport is ignored. The length field is 6
        /// + 2 = 8.
        /// </summary>
        public byte[] GetCommand(bool isNetTransport = false)
        {
            byte[] command = new byte[6];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = this.isRun ? (byte)0x02 : (byte)0x03;
            // The CRC covers bytes 0–5 and is appended after them, so it ends the frame.
            command = command.Concat<byte>(CRC16.GetCRC(command)).ToArray();
            return command;
        }
        #endregion
    }
}
