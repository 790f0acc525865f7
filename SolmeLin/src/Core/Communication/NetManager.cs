/*
 * Routes every transport call to whichever of its own TCP or UDP transport is currently selected
 * through the Protocol property, and starts with TCP selected. All operations forward to the
 * selected transport. When none is selected they return fixed fallbacks: -1 for the int methods,
 * false for IsOpened, 0 for Timeout and CALL_FAILED for Error. Changing Protocol only redirects
 * later calls and does not close the transport selected before. The child transports read their
 * settings through this object's Parent when they open.
 */
using Norrotor.Protocol;
using SolmeLin.Utility.Win32;
using System;
using Tftp.Net;

namespace SolmeLin.Core.Communication
{
    public class NetManager : ITransportManager
    {
        private CommunicationManager parent;
        private TcpManager mtcp;
        private UdpManager mudp;
        /// <summary>
        /// Holds mtcp, mudp or null; null means no transport is selected.
        /// </summary>
        private ITransportManager current;

        public NetManager(CommunicationManager _parent)
        {
            parent = _parent;
            mtcp = new TcpManager(this);
            mudp = new UdpManager(this);
            current = null;
            // This must come after both transports are built, because the setter stores the mtcp
            // reference itself.
            Protocol = NetProtocol.TCP;
        }

        public CommunicationManager Parent
        {
            get { return parent; }
        }

        public InteractionFacade IFParent
        {
            get { return (parent?.IFParent); }
        }

        public Win32Console Console
        {
            get { return (parent?.Console); }
        }

        public TcpManager MTcp
        {
            get { return mtcp; }
        }

        public UdpManager MUdp
        {
            get { return mudp; }
        }

        public ITransportManager Current
        {
            get { return current; }
        }

        public NetProtocol Protocol
        {
            get
            {
                // Compares references, so the getter reports which owned transport is selected, or
                // None when current is null.
                if (current == mtcp) return NetProtocol.TCP;
                else if (current == mudp) return NetProtocol.UDP;
                else return NetProtocol.None;
            }
            set
            {
                if (value == NetProtocol.TCP) current = mtcp;
                else if (value == NetProtocol.UDP) current = mudp;
                else current = null;
            }
        }

        public bool IsOpened
        {
            get { return (current?.IsOpened ?? false); }
        }

        public int Timeout
        {
            get { return (current?.Timeout ?? 0); }
            set
            {
                // With no selection the value is dropped, so it is not applied to a transport
                // selected later.
                if (current != null)
                    current.Timeout = value;
            }
        }

        public CommuicationError Error
        {
            // With no selection this reports CALL_FAILED instead of a transport's own error.
            get { return (current?.Error ?? CommuicationError.CALL_FAILED); }
            set { }
        }

        public int Open()
        {
            // A transport's own result is passed back unchanged; -1 means no transport was
            // selected.
            return (current?.Open() ?? -1);
        }

        public int Close()
        {
            return (current?.Close() ?? -1);
        }

        public int Send(IBaseCommand cmd)
        {
            return (current?.Send(cmd) ?? -1);
        }

        public int Send(IF0F1F2Command cmd)
        {
            return (current?.Send(cmd) ?? -1);
        }

        public int Receive(IBaseCommand cmd)
        {
            return (current?.Receive(cmd) ?? -1);
        }

        public int Receive(IF0F1F2Command cmd)
        {
            return (current?.Receive(cmd) ?? -1);
        }

        public ITftpTransfer Upload(string filepath)
        {
            return null;
        }

        public ITftpTransfer Download(string filepath)
        {
            return null;
        }
    }
}
