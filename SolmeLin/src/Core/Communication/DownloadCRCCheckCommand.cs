/*
 * Builds a frame that describes a file's content by its type, size, CRC and first four bytes. It
 * lets the receiver compare the file with what it holds. The frame is built once in the
 * constructor, with a CRC over the whole frame appended at the end. Replies go through
 * ResponseCommand to CommandHelper.CheckRetData.
 */
using System;
using System.Linq;
using System.Text;

using SolmeLin.Utility;


namespace SolmeLin.Core.Communication
{
    public class DownloadCRCCheckCommand : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public DownloadCRCCheckCommand(byte filetype, byte[] files)
        {
            try
            {
                // 0x11 is 17 body bytes. Bytes 0-5 are the header, 6 is the file type, 7-10 the
                // file size, 11-12 the file CRC and 13-16 the first file bytes.
                command = new byte[0x11];
                command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
                command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
                command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
                // 17 body bytes plus 2 CRC bytes give 19.
                byte[] lenData = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
                command[3] = lenData[0];
                command[4] = lenData[1];
                command[5] = 0x2B;
                command[6] = filetype;
                // The size field is four bytes, so offsets after it are computed from
                // lenData.Length.
                lenData = ValueConverter.GetBytes((uint)files.Length, true);
                for (int i = 0; i < lenData.Length; i++)
                {
                    command[7 + i] = lenData[i];
                }
                // This CRC covers the file content only, not the frame; the frame's own CRC is
                // appended last.
                var crc = CRC16.GetCRC(files);
                for (int i = 0; i < crc.Length; i++)
                {
                    command[7 + lenData.Length + i] = crc[i];
                }
                for (int i = 0; i < 4 && i < files.Length; i++)
                {
                    // A file shorter than four bytes leaves the rest of the field zero.
                    command[7 + lenData.Length + crc.Length + i] = files[i];
                }
                command = command.Concat(CRC16.GetCRC(command)).ToArray();
            }
            catch (Exception)
            {
            }
        }

        public bool IsComplete { get; set; }

        public bool IsSuccess { get; set; }

        public byte FunctionCode { get; set; }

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


        public FGs_ERR_CODE ErrorCode { get; set; }

        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
