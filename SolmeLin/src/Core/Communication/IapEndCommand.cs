/*
 * Builds a frame with function code 0x17 from a two-byte id and a four-byte code. The second
 * constructor also appends two caller-supplied bytes before the frame's own CRC. Both constructors
 * lay out the first 12 bytes the same way, so only the length field and the extra bytes differ.
 */
using System.Linq;
using System.Text;


using SolmeLin.Utility;

namespace SolmeLin.Core.Communication
{
    public class IapEndCommand : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public IapEndCommand(int id,uint code)
        {
            command = new byte[12];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // 12 body bytes plus 2 CRC bytes give 14.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = 0x17;
            // Only the low 16 bits of id are sent, at offsets 6 and 7.
            lenData = ValueConverter.GetBytes((ushort)id, true);
            command[6] = lenData[0];
            command[7] = lenData[1];
            // The code fills offsets 8 to 11.
            lenData = ValueConverter.GetBytes(code, true);
            for (int i = 0; i < lenData.Length; i++)
            {
                command[8 + i] = lenData[i];
            }
            command = command.Concat(CRC16.GetCRC(command)).ToArray();
        }

        /// <summary>
        /// This constructor appends crc[0] and crc[1] at offsets 12 and 13, so crc needs at least
        /// two elements.
        /// </summary>
        public IapEndCommand(int id, uint code,byte[] crc)
        {
            command = new byte[14];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // 14 body bytes plus 2 CRC bytes give 16, two more than the first constructor.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = 0x17;
            lenData = ValueConverter.GetBytes((ushort)id, true);
            command[6] = lenData[0];
            command[7] = lenData[1];
            lenData = ValueConverter.GetBytes(code, true);
            for (int i = 0; i < lenData.Length; i++)
            {
                command[8 + i] = lenData[i];
            }
            command[12] = crc[0];
            command[13] = crc[1];
            // The frame CRC also covers the two supplied bytes.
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
