using SolmeLin.Utility;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Builds an icon write frame; the extension form uses a one-byte lead and its own reply check.
    /// </summary>
    public class DownloadIconCommand : ICommunicationCommand
    {
        private byte[] _retData;
        public bool IsExtension { get; set; }//是否是扩展ICON数据
        public DownloadIconCommand(byte[] icon, bool isExtension = false)
        {
            this.IsExtension = isExtension;
            if (!isExtension)
            {
                command = new byte[6];
                command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
                command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
                command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
                // The length field covers the six header bytes, the icon and the two CRC bytes, so
                // an 18-byte icon gives 26.
                byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + icon.Length + 2), true);
                command[3] = tmp[0];
                command[4] = tmp[1];
                command[5] = 0x80;//sub func code
                command = command.Concat(icon).ToArray();
                // The CRC is worked out over everything before it and appended last.
                command = command.Concat(CRC16.GetCRC(command)).ToArray();
            }
            else
            {
                // The extension frame is the lead byte, the icon and the CRC, with no length
                // field.
                command = new byte[1];
                command[0] = 0xFA;
                command = command.Concat(icon).ToArray();
                command = command.Concat(CRC16.GetCRC(command)).ToArray();
            }
        }

        public bool IsComplete { get; set; }

        public byte FunctionCode { get; set; }

        public bool IsSuccess { get; set; }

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
                if (IsExtension)
                {
                    // Nothing received yet means still waiting.
                    if (_retData.Length == 0)
                    {
                        IsComplete = false;
                        IsSuccess = false;
                        return;
                    }
                    // A single 0x22 byte is a finished refusal.
                    if (_retData.Length == 1 && _retData[0] == 0x22)
                    {
                        IsComplete = true;
                        IsSuccess = false;
                        return;
                    }
                    // Only the exact two-byte reply 0xFA 0x20 counts as success; any other reply
                    // ends the command as a failure.
                    if (_retData.Length == 2 && _retData[0] == 0xFA && _retData[1] == 0x20)
                    {
                        IsComplete = true;
                        IsSuccess = true;
                        return;
                    }
                    IsComplete = true;
                    IsSuccess = false;
                    return;
                }
                CommandHelper.CheckRetData(this, _retData);
            }
        }

        private byte[] command;
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
