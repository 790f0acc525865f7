/*
 * Builds the shortest frame in this group, with no payload: flag bytes, length, function code 0x01
 * and a CRC. It needs no manager, so it can be built before any PLC data is known. A reply set on
 * ResponseCommand is checked through CommandHelper.CheckRetData.
 */
using System.Linq;
using System.Text;
using SolmeLin.Utility;

namespace SolmeLin.Core.Communication
{
    public class CommunicationTestCommand : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public CommunicationTestCommand()
        {
            command = new byte[6];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // 6 header bytes plus 2 CRC bytes give a length of 8.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = 0x01;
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
        /// <summary>
        /// The frame is built once, so repeated sends reuse the same bytes.
        /// </summary>
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
