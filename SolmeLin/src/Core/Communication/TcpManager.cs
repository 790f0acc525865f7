/*
 * A TCP transport that reloads its IP, port and timeout from the owning communication manager's
 * settings on every Open and echoes traffic and failures to the console. Send and receive
 * exception hooks log the message and then return whatever the base handler decides. The finish
 * hooks run the base handler first and then log the raw bytes sent or received. Open and close
 * exception hooks log the message and the stack trace after the base handler. When Console is
 * null, every write is skipped.
 */
using Norrotor.Protocol;
using SolmeLin.Utility.Win32;
using System;

namespace SolmeLin.Core.Communication
{
    public class TcpManager : TcpTransportManager
    {
        private NetManager parent;
        private bool isopenasiap;

        public NetManager Parent
        {
            get { return parent; }
        }

        public Win32Console Console
        {
            get { return (parent?.Console); }
        }

        public bool IsOpenAsIap
        {
            get { return isopenasiap; }
            set { isopenasiap = value; }
        }

        /// <summary>
        /// The parent is not checked here, but Open dereferences parent.Parent, so it needs a
        /// NetManager with a CommunicationManager.
        /// </summary>
        public TcpManager(NetManager _parent)
        {
            parent = _parent;
        }

        public override int Open()
        {
            var cp = parent.Parent.PARACom;
            IP = cp.IPAddress;
            // While IsOpenAsIap is true, the port is fixed at 9999 and the configured PortNumber
            // is ignored; the IP and timeout still come from the settings.
            Port = (IsOpenAsIap ? 9999 : cp.PortNumber);
            Timeout = cp.Timeout;
            // The values are set before base.Open so the connection uses them; settings changed
            // later only apply at the next Open.
            return base.Open();
        }

        protected override int _AfterReceiveExceptionHandle(System.Exception e, IBaseCommand command)
        {
            Console?.WriteDate(string.Format(e.Message));
            return base._AfterReceiveExceptionHandle(e, command);
        }

        protected override int _AfterSendExceptionHandle(System.Exception e, IBaseCommand command)
        {
            Console?.WriteDate(string.Format(e.Message));
            return base._AfterSendExceptionHandle(e, command);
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
            Console?.WriteDate(e.StackTrace);
        }

        protected override void _AfterCloseExceptionHandle(System.Exception e)
        {
            base._AfterCloseExceptionHandle(e);
            Console?.WriteDate(e.Message);
            Console?.WriteDate(e.StackTrace);
        }
    }
}
