using SolmeLin.Utility;
using System;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Reads the icon; the extension form is a single 0xF9 byte sent with no CRC.
    /// </summary>
    public class UploadIconCommand : ICommunicationCommand
    {
        private byte[] _retData;
        public bool IsExtension { get; set; }
        public UploadIconCommand(bool isExtension = false)
        {
            this.IsExtension = isExtension;
            if (!this.IsExtension)
            {
                command = new byte[6];
                command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
                command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
                command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
                byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
                command[3] = tmp[0];
                command[4] = tmp[1];
                command[5] = 0x81;
                command = command.Concat(CRC16.GetCRC(command)).ToArray();
            }
            else
            {
                command = new byte[1];
                command[0] = 0xF9;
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
                    // A shorter reply is still arriving, an exact 23 bytes is success, and
                    // anything longer is a failure.
                    if (_retData.Length < 23)//小于23长
                    {
                        IsComplete = false;
                        IsSuccess = false;
                        return;
                    }
                    if (_retData.Length == 23)//等于23长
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

        /// <summary>
        /// Returns null unless the last reply succeeded.
        /// </summary>
        public char[] GetIcon()
        {
            if (IsSuccess)
            {
                char[] retArray;
                if (IsExtension)
                {
                    // The extension reply holds 21 chars from byte 2 on, so bytes 2 to 22 of the
                    // 23.
                    retArray = new char[21];
                    for (int Index = 0; Index < retArray.Length; Index++)
                    {
                        retArray[Index] = (char)_retData[2 + Index];
                    }
                }
                else
                {
                    // The plain reply holds 18 chars from byte 7 on, widened byte by byte.
                    retArray = new char[18];
                    for (int Index = 0; Index < retArray.Length; Index++)
                    {
                        retArray[Index] = (char)_retData[7 + Index];
                    }
                }
                return retArray;
            }
            return null;
        }
    }
}
