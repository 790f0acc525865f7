using SolmeLin.Core.Models;
using SolmeLin.Utility;
using System;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Reads the identity of one expansion module and parses it into ModuleInfo when the reply
    /// succeeds.
    /// </summary>
    public class ModuleMessageCommand : ICommunicationCommand
    {
        public ModuleInfo ModuleInfo { get; set; }

        private byte[] _retData;

        public ModuleMessageCommand(int ID)
        {
            command = new byte[7];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = 0x85;
            // Only the low byte of the id is sent.
            command[6] = (byte)(ID);
            command = command.Concat(CRC16.GetCRC(command)).ToArray();
        }

        public bool IsComplete { get; set; }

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
                // Parsing reads up to byte 28, so a successful reply must hold at least 29 bytes.
                if (IsSuccess)
                {
                    int ID = _retData[7];
                    ExpansionModuleType type = ModuleHepler.GetTypeByCode(_retData[8]);
                    char[] sign = new char[18];
                    for (int i = 0; i < sign.Length; i++)
                    {
                        // The 18 name bytes are widened to chars one by one with no text decoding.
                        sign[i] = (char)_retData[9 + i];
                    }
                    // The version is built from bytes 27 and 28.
                    ModuleInfo = new ModuleInfo(ID, sign, type, new SolmeLin.Utility.Version() { Ver_Main = ValueConverter.GetValueByBytes(new byte[] { _retData[27], _retData[28] }) });
                }
            }
        }

        public byte FunctionCode { get; set; }

        private byte[] command;
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }
}
