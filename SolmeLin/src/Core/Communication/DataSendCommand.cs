/*
 * Wraps a byte array supplied by the caller as a command. No flags, length or CRC are added, so
 * the caller's array is what gets sent.
 */
namespace SolmeLin.Core.Communication
{
    public class DataSendCommand : ICommunicationCommand, Norrotor.Protocol.IBaseCommand
    {
        private byte[] _retData = null;
        private byte[] command;

        public FGs_ERR_CODE ErrorCode { get; set; }

        public bool IsComplete { get; set; }

        public bool IsSuccess { get; set; }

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
        public byte FunctionCode { get; set; }

        public DataSendCommand(byte[] data)
        {
            // Keeps the reference rather than a copy, so any later change to data changes what
            // GetCommand returns.
            command = data;
        }

        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
    }




}
