/*
 * Builds one write frame that puts raw data bytes at a bit or word address given by a ValueStore,
 * and reads the device's reply to that write. The constructor fills the header fields from the
 * ValueStore first, then GenerateCommand lays them out, adds the data and appends a two-byte
 * CRC16. GetCommand hands back that finished frame. Assigning ResponseCommand runs CheckRetData,
 * which sets IsComplete, IsSuccess and ErrorCode from the reply.
 */
using Norrotor.Protocol;
using SolmeLin.Core.Models;
using SolmeLin.Utility;
using System;
using System.Linq;
using System.Text;


namespace SolmeLin.Core.Communication
{
    class BitWordWriteCommand : ICommunicationCommand
    {
        /// <summary>
        /// Frame byte 0; it starts at the shared slave address and nothing in this class changes
        /// it.
        /// </summary>
        private byte slaveNum = CommunicationDataDefine.SLAVE_ADDRESS;

        private const byte commandType = 0xFF;
        private byte addrTypeNum;
        private byte addrType1;
        private byte length1;
        private byte startLowAddr1;
        private byte startHighAddr1;
        /// <summary>
        /// Frame byte 7; it holds the low 8 bits of ValueStore.Flag.
        /// </summary>
        private byte wordlength;

        private byte[] data1;
        
        private byte[] command;

        /// <summary>
        /// The order matters: data1 must be stored and the header fields filled before
        /// GenerateCommand reads them to size and fill the frame.
        /// </summary>
        public BitWordWriteCommand(byte[] data,ValueStore vstore)
        {
            this.data1 = data;
            this.InitializeCommandByElement(vstore);
            this.GenerateCommand();
        }

        private void InitializeCommandByElement(ValueStore vstore)
        {
            this.addrTypeNum = 1;
            this.addrType1 = CommandHelper.GetBitWordAddrType(vstore.Base, (uint)vstore.Offset).Value;
            // Bit-like types (Coil, Contact, IO, LinkB) get length 1 and register-like types get
            // 2. Any type not listed also falls back to 1.
            switch (vstore.Type)
            {
                case SolmeLin.Core.Models.ValueModel.Types.Coil:
                case SolmeLin.Core.Models.ValueModel.Types.Contact:
                case SolmeLin.Core.Models.ValueModel.Types.IO:
                case SolmeLin.Core.Models.ValueModel.Types.LinkB:
                    this.length1 = 1;
                    break;
                case SolmeLin.Core.Models.ValueModel.Types.Analog:
                case SolmeLin.Core.Models.ValueModel.Types.Constant:
                case SolmeLin.Core.Models.ValueModel.Types.BitEnable:
                case SolmeLin.Core.Models.ValueModel.Types.BitReg:
                case SolmeLin.Core.Models.ValueModel.Types.LinkReg:
                    this.length1 = 2;
                    break;
                default:
                    this.length1 = 1;
                    break;
            }
            // The byte cast keeps only the low 8 bits of Flag, so 300 would become 44.
            this.wordlength = (byte)vstore.Flag;

            // The ushort cast keeps the low 16 bits of Offset. Element 1 of the converted pair
            // goes to the low-address slot and element 0 to the high-address slot.
            byte[] tmpArr1 = ValueConverter.GetBytes((ushort)vstore.Offset, false);
            this.startLowAddr1 = tmpArr1[1];
            this.startHighAddr1 = tmpArr1[0];
        }

        private void GenerateCommand()
        {
            int data1Length = this.data1.Count();
            // A frame has 9 header bytes, the data, then 2 CRC bytes. For example, 4 data bytes
            // give a 15-byte frame whose first 13 bytes are CRC-checked.
            this.command = new byte[11 + data1Length];
            byte[] commandCRC16 = new byte[this.command.Length - 2];
            for (int i = 0; i < commandCRC16.Length; i++)
            {
                if (i == 0)
                {
                    commandCRC16[i] = this.slaveNum;
                }
                else if (i == 1)
                {
                    commandCRC16[i] = BitWordWriteCommand.commandType;
                }
                else if (i == 2)
                {
                    commandCRC16[i] = this.addrTypeNum;
                }
                else if (i == 3)
                {
                    commandCRC16[i] = this.addrType1;
                }
                else if (i == 4)
                {
                    commandCRC16[i] = this.length1;
                }
                else if (i == 5)
                {
                    commandCRC16[i] = this.startLowAddr1;
                }
                else if (i == 6)
                {
                    commandCRC16[i] = this.startHighAddr1;
                }
                else if (i == 7)
                {
                    commandCRC16[i] = this.wordlength;
                }
                else if (i == 8)
                {
                    // Byte 8 is always zero and separates the header from the data.
                    commandCRC16[i] = 0x00;
                }
                else if (i < (9 + data1Length))
                {
                    commandCRC16[i] = data1[i - 9];
                }
            }

            // The CRC covers every byte except the last two. Its first two returned bytes fill
            // those two slots.
            byte[] crcByteArr = CRC16.GetCRC(commandCRC16);
            for(int i = 0;i < commandCRC16.Length;i++)
            {
                this.command[i] = commandCRC16[i];
            }
            this.command[this.command.Length - 2] = crcByteArr[0];
            this.command[this.command.Length - 1] = crcByteArr[1];
        }
        /// <summary>
        /// isNetTransport is ignored. Each call returns the same array instance, so changes a
        /// caller makes to it change the stored frame.
        /// </summary>
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return this.command;
        }
        #region IBaseCommand Members

        public byte FunctionCode { get; set; }

        #region ICommunicationCommand Members

        private byte[] _retData;
        public byte[] ResponseCommand
        {
            get
            {
                return this._retData;
            }
            set
            {
                this._retData = value;
                this.CheckRetData();
            }
        }

        /// <summary>
        /// A reply is always expected to be 3 bytes long. Assignments to this property are
        /// discarded.
        /// </summary>
        public int ResponseLength
        {
            get
            {
                return 0x03;
            }
            set
            {
            }
        }

        public SolmeLin.Core.Communication.FGs_ERR_CODE ErrorCode { get; set; }

        #endregion

        public bool IsComplete { get; set; }

        public bool IsSuccess { get; set; }

        #endregion

        #region 接收命令
        /// <summary>
        /// A reply shorter than 3 bytes is treated as still incomplete. Exactly 3 bytes is
        /// complete, with byte 2 mapped to the error code and success only for FGs_CARRY_OK.
        /// Anything longer is complete but counted as failed, and ErrorCode keeps its previous
        /// value.
        /// </summary>
        private void CheckRetData()
        {
            if (this.ResponseCommand.Length < 0x03)
            {
                this.IsComplete = false;
                this.IsSuccess = false;
            }
            else if (this.ResponseCommand.Length == 0x03)
            {
                this.ErrorCode = CommandHelper.GetERRCODEType(this.ResponseCommand[2]);
                this.IsComplete = true;
                this.IsSuccess = this.ErrorCode == FGs_ERR_CODE.FGs_CARRY_OK;
            }
            else if (this.ResponseCommand.Length > 0x03)
            {
                this.IsComplete = true;
                this.IsSuccess = false;
            }
        }
        #endregion
    }
}
