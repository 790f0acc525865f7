using Norrotor.Protocol;
using SolmeLin.Core.Models;
using SolmeLin.Utility.Win32;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Serial link to the PLC, set from the communication parameters before each open.
    /// </summary>
    public partial class SerialPortManager : SerialTransportManager
    {
        private CommunicationManager parent;

        public SerialPortManager(CommunicationManager _parent)
        {
            parent = _parent;
        }

        public CommunicationManager Parent { get { return parent; } }

        public Win32Console Console { get { return parent?.Console; } }

        /// <summary>
        /// Takes port name, baud rate, data bits, stop bits, parity and timeout from the given
        /// parameters; an open port is reopened with them.
        /// </summary>
        public void LoadParams(CommunicationParams para)
        {
            PortName = para.PortName;
            BaudRate = para.BaudRate;
            DataBits = para.DataBits;
            StopBits = para.StopBits;
            Parity = para.Parity;
            Timeout = para.Timeout;
            if (IsOpened) Open();
        }

        protected override void _AfterSendFinishHandle(byte[] data, IBaseCommand command)
        {
            base._AfterSendFinishHandle(data, command);
            Console?.WriteCommOut(data);
        }

        protected override void _AfterReceiveFinishHandle(byte[] data, IBaseCommand command)
        {
            base._AfterReceiveFinishHandle(data, command);
            Console?.WriteCommIn(data);
        }

        protected override void _AfterOpenExceptionHandle(System.Exception e)
        {
            base._AfterOpenExceptionHandle(e);
            Console?.WriteDate(e.Message);
        }
    }
}
