/*
 * Builds a frame with function code 0x04 from the four fields of App.Version_Iap, written two
 * bytes each with the low byte first. Two zero bytes follow, and then the CRC. The version is read
 * once, when the command is constructed.
 */
using System.Linq;
using System.Text;
using SolmeLin.Utility;

namespace SolmeLin.Core.Communication
{
    public class SendAppVersionCommand : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public SendAppVersionCommand()
        {
            command = new byte[16];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // 16 body bytes plus 2 CRC bytes give 18.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = 0x04;
            // A value of 0x0102 is written as 0x02 at offset 6 and 0x01 at offset 7.
            command[6] = (byte)(App.Version_Iap.Ver_Main & 0xFF);            
            command[7] = (byte)((App.Version_Iap.Ver_Main >> 8) & 0xFF);
            command[8] = (byte)(App.Version_Iap.Ver_Sub & 0xFF);
            command[9] = (byte)((App.Version_Iap.Ver_Sub >> 8) & 0xFF);
            command[10] = (byte)(App.Version_Iap.Ver_Modify & 0xFF);
            command[11] = (byte)((App.Version_Iap.Ver_Modify >> 8) & 0xFF);
            command[12] = (byte)(App.Version_Iap.Ver_Temporary & 0xFF);
            command[13] = (byte)((App.Version_Iap.Ver_Temporary >> 8) & 0xFF);
            // Offsets 14 and 15 are set to zero explicitly.
            command[14] = 0x00;
            command[15] = 0x00;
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
