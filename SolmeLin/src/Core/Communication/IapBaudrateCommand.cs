/*
 * Builds a frame with function code 0x09. It carries four serial-setting indexes, one byte each,
 * in the order baud rate, stop bits, data bits and check code, followed by a CRC. The frame is
 * fixed once the constructor finishes.
 */
using System.Linq;
using System.Text;

using SolmeLin.Utility;


namespace SolmeLin.Core.Communication
{
    public class IapBaudrateCommand : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public IapBaudrateCommand(int baudrateindex,int stopbitindex,int databitindex,int checkcodeindex)
        {
            command = new byte[10];
            command[0] =  CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // 10 body bytes plus 2 CRC bytes give 12.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = 0x09;
            // Each index is cast to byte, so only its low eight bits are sent; 256 would go out as
            // 0.
            command[6] = (byte)baudrateindex;
            command[7] = (byte)stopbitindex;
            command[8] = (byte)databitindex;
            command[9] = (byte)checkcodeindex;
            command = command.Concat(CRC16.GetCRC(command)).ToArray();
        }


        public bool IsComplete { get; set; }

        public byte FunctionCode { get; set; }

        public bool IsSuccess { get; set; }
        public FGs_ERR_CODE ErrorCode { get; set; }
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


        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
