/*
 * Builds a frame with function code 0x16 that carries a two-byte id and a four-byte size, followed
 * by a CRC over the whole frame. It is built once, and GetCommand returns the same array each
 * time.
 */
using System.Linq;
using System.Text;

using SolmeLin.Utility;


namespace SolmeLin.Core.Communication
{
    public class IapStartCommand : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public IapStartCommand(int id, uint size)
        {
            command = new byte[12];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // 12 body bytes plus 2 CRC bytes give 14.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = 0x16;
            // The id is cast to ushort, so values above 65535 keep only their low 16 bits.
            lenData = ValueConverter.GetBytes((ushort)id, true);
            command[6] = lenData[0];
            command[7] = lenData[1];
            // The size fills offsets 8 to 11.
            lenData = ValueConverter.GetBytes(size, true);
            for (int i = 0; i < lenData.Length; i++)
            {
                command[8 + i] = lenData[i];
            }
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
