/*
 * Builds request frames for one device protocol and holds address records. Each command class
 * makes its frame once, in its constructor: three flag bytes from CommunicationDataDefine, a
 * two-byte length from ValueConverter, a function code, a payload, and a CRC16 over all the bytes
 * before it. GetCommand hands that stored frame to the caller. Setting ResponseCommand stores the
 * reply and runs CommandHelper.CheckRetData on this instance, so the reply is checked as soon as
 * it is assigned.
 */
using Norrotor.Protocol;
using SolmeLin.Core.Models;
using SolmeLin.Utility;
using System;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// One address entry. The two address bytes are kept apart, and DataAddr and Model link the
    /// entry to a data position and a monitor element.
    /// </summary>
    public class AddrSegment
    {
        public byte Type { get; set; }
        public byte Length { get; set; }
        public byte AddrLow { get; set; }
        public byte AddrHigh { get; set; }
        /// <summary>
        /// Puts the high byte above the low byte, so AddrHigh 0x12 with AddrLow 0x34 gives 0x1234.
        /// </summary>
        public ushort Addr { get { return (ushort)((AddrHigh << 8) | AddrLow); } }

        public int DataAddr { get; set; }
        public MonitorElement Model { get; set; }
    }

    /// <summary>
    /// Pairs a base address entry with an intra entry. Both have private setters, so the pair
    /// cannot change after it is built.
    /// </summary>
    public class IntraSegment
    {
        public AddrSegment Base { get; private set; }
        public AddrSegment Intra { get; private set; }
        public IntraSegment(AddrSegment _base, AddrSegment _intra)
        {
            Base = _base;
            Intra = _intra;
        }
    }

    public class PasswordCheckCommand : ICommunicationCommand
    {
        private byte[] _retData;
        private byte[] command;

        /// <summary>
        /// The frame is 7 header bytes, then the password bytes, then the CRC.
        /// </summary>
        public PasswordCheckCommand(byte funcCode, string password)
        {
            command = new byte[7];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // The length field is the header size plus password.Length plus 2. For "1234" that is
            // 7 + 4 + 2 = 13. The count is taken from the string's character count, not from the
            // converted bytes.
            byte[] dataByteArray = ValueConverter.GetBytes((ushort)(command.Length + password.Length + 2), true);
            command[3] = dataByteArray[0];
            command[4] = dataByteArray[1];
            command[5] = funcCode;
            command[6] = (byte)password.Length;
            // The password bytes go after the header, and the CRC on the next line is worked out
            // over header and password together.
            command = command.Concat(ValueConverter.GetBytes(password, true)).ToArray();
            // The CRC has to be added last, because it covers every byte that comes before it.
            command = command.Concat(CRC16.GetCRC(command)).ToArray();

        }
        public bool IsComplete { get; set; }
        public bool IsSuccess { get; set; }
        public int ResponseLength { get; set; }
        public byte FunctionCode { get; set; }
        public FGs_ERR_CODE ErrorCode { get; set; }
        public byte[] ResponseCommand
        {
            get
            {
                return _retData;
            }
            set
            {
                // The reply is stored before the check runs, so the getter already returns the new
                // data while CheckRetData works on this instance.
                _retData = value;
                CommandHelper.CheckRetData(this, _retData);
            }
        }
        /// <summary>
        /// isNetTransport is not used. Every call returns the same array that was built in the
        /// constructor.
        /// </summary>
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }

    public class UploadTypeData : ICommunicationCommand
    {
        private byte[] _retData;
        private byte[] command;

        public UploadTypeData(byte funcCode, int id)
        {
            // Eight header bytes: flags, length, function code, and a two-byte id.
            command = new byte[8];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // The length field is 8 + 2 = 10, whatever the id is.
            byte[] dataByteArray = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = dataByteArray[0];
            command[4] = dataByteArray[1];
            command[5] = funcCode;
            // The cast to ushort keeps only the low 16 bits, so an id of 70000 is sent as 4464.
            dataByteArray = ValueConverter.GetBytes((ushort)id, true);
            command[6] = dataByteArray[0];
            command[7] = dataByteArray[1];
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

        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }

    public class UploadTypeOver : ICommunicationCommand
    {
        private byte[] _retData;
        private byte[] command;
        /// <summary>
        /// Differs from UploadTypeStart only in the fixed byte at index 5, which is 0x41 here and
        /// 0x40 there.
        /// </summary>
        public UploadTypeOver(byte funcCode, CommunicationManager communManager)
        {
            command = new byte[9];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            // The length field is 9 + 2 = 11. The function code moves to index 6 because index 5
            // holds a fixed byte.
            byte[] dataByteArray = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = dataByteArray[0];
            command[4] = dataByteArray[1];
            command[5] = 0x41;
            command[6] = funcCode;
            // Needs communManager.PLCMessage.PLCTypeArray to hold at least two bytes when the
            // command is built. The two type bytes are copied at construction, so later changes to
            // them do not reach this frame.
            command[7] = communManager.PLCMessage.PLCTypeArray[0];
            command[8] = communManager.PLCMessage.PLCTypeArray[1];
            command = command.Concat(CRC16.GetCRC(command)).ToArray();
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
                CommandHelper.CheckRetData(this, _retData);
            }
        }

        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }

    public class UploadTypeStart : ICommunicationCommand
    {
        private byte[] _retData;
        private byte[] command;
        /// <summary>
        /// Built the same way as UploadTypeOver, with the fixed byte 0x40 at index 5 and the two
        /// PLC type bytes at indexes 7 and 8.
        /// </summary>
        public UploadTypeStart(byte funcCode, CommunicationManager communManager)
        {
            command = new byte[9];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            byte[] dataByteArray = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = dataByteArray[0];
            command[4] = dataByteArray[1];
            command[5] = 0x40;
            command[6] = funcCode;
            command[7] = communManager.PLCMessage.PLCTypeArray[0];
            command[8] = communManager.PLCMessage.PLCTypeArray[1];
            command = command.Concat(CRC16.GetCRC(command)).ToArray();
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
                CommandHelper.CheckRetData(this, _retData);
            }
        }
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
