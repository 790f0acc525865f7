/*
 * Builds a frame that cancels forcing on one address, or on every address when isAll is true, and
 * appends a CRC16. The constructor does all of the building. Reply handling is passed to
 * CommandHelper.CheckRetData.
 */
using Norrotor.Protocol;
using SolmeLin.Core.Models;
using SolmeLin.Utility;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    public class ForceCancelCommand : ICommunicationCommand
    {
        private byte[] command;
        private byte[] _retData;

        public ForceCancelCommand(bool isAll,ValueStore vstore)
        {
            // The 9 bytes are the 3 flag bytes, a 2-byte length, the command type, the address
            // type and 2 address bytes, with the CRC added at the end.
            command = new byte[9];

            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];

            // The length field counts the whole frame including the 2 CRC bytes, so it is 11 here.
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = (byte)21;//命令类型
            command[6] = CommandHelper.GetAddrType(vstore.Base, (uint)vstore.Offset).Value;
            //这里不是取全局的上下限，原因是强制指令逻辑较为复杂。需要对地址和此地址的值同时操作。
            if (isAll)
            {
                // 0xFF 0xFF is placed where an address would go, and selects all addresses.
                command[7] = 0xFF;
                command[8] = 0xFF;
            }
            else
            {
                // Offset is converted as four bytes, but only the first two of them go into the
                // frame.
                tmp = ValueConverter.GetBytes((uint)vstore.Offset,true);
                command[7] = tmp[0];
                command[8] = tmp[1];
            }
            
            this.command = this.command.Concat<byte>(CRC16.GetCRC(command)).ToArray();
        }
        #region IBaseCommand Members

        public bool IsComplete { get; set; }

        public byte FunctionCode { get; set; }

        public bool IsSuccess { get; set; }

        public int ResponseLength { get; set; }

        public FGs_ERR_CODE ErrorCode { get; set; }

        public byte[] ResponseCommand { get { return _retData; } set { 
                _retData = value;
                CommandHelper.CheckRetData(this, _retData);
            }  }

        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
        #endregion
    }
}
