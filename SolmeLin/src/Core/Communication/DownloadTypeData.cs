/*
 * Builds one data block of a download. The frame holds the header with a caller-chosen function
 * code, a two-byte block id, and the data bytes, with a CRC over everything appended. The length
 * field is computed before the data is appended, so it already includes data.Length.
 */
using System.Linq;
using System.Text;

using SolmeLin.Utility;

namespace SolmeLin.Core.Communication
{
    public class DownloadTypeData : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public DownloadTypeData(int id, byte[] data, byte funcCode)
        {
            command = new byte[8];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // Counts the 8 header bytes, the data and the CRC. For example, 100 data bytes give 8
            // + 100 + 2 = 110.
            byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + data.Length + 2), true);
            command[3] = lenData[0];
            command[4] = lenData[1];
            command[5] = funcCode;
            // The id is cast to ushort, so only its low 16 bits are sent; 70000 becomes 4464.
            lenData = ValueConverter.GetBytes((ushort)id, true);
            command[6] = lenData[0];
            command[7] = lenData[1];
            // The data must be appended before the CRC, because the CRC covers the header and the
            // data together.
            command = command.Concat(data).ToArray();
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
