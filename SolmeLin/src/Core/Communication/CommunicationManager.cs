using SolmeLin.Utility.Win32;
using Norrotor.Protocol;
using SolmeLin.Core.Models;
using SolmeLin.Global;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Utility;
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// None is the last member, so default(CommunicationType) is Download, not None.
    /// </summary>
    public enum CommunicationType
    {
        Download,
        Upload,
        Monitor,
        ExpansionCheck,
        None
    }

    public enum RunStatus
    {
        Run, Stop, Iap
    }

    /// <summary>
    /// Serial232 is value 0 and the default; Unknown is last.
    /// </summary>
    public enum PLCPortType
    {
        Serial232, Serial485, USB, Serial485_2, Unknown
    }

    public delegate ProgressScheduleDialog ReturnDialogMethod();

    /// <summary>
    /// Talks to the PLC: picks the link the parameters name (serial, TCP/UDP, or USB when a
    /// device is bound), opens it on demand, sends each command and collects its reply.
    /// The InteractionFacade holds one as MNGComu.
    /// </summary>
    public partial class CommunicationManager : ICloneable
    {
        private InteractionFacade ifparent;
        private CommunicationParams paracom;
        private SerialPortManager mngport;
        private NetManager mngnet;
        private USBManager mngusb;
        private PLCMessage plcmessage;
        private bool ismultimode;
        /// <summary>One command on the link at a time.</summary>
        private readonly object sync = new object();

        public CommunicationManager(InteractionFacade _ifparent)
        {
            ifparent = _ifparent;
            paracom = new CommunicationParams(this);
            mngport = new SerialPortManager(this);
            mngnet = new NetManager(this);
            mngusb = new USBManager(this);
        }

        #region Properties

        public InteractionFacade IFParent { get { return ifparent; } }

        /// <summary>
        /// The communication log the facade has open (null when closed); the transports write to
        /// it without going through the facade.
        /// </summary>
        public Win32Console Console { get; set; }

        public CommunicationParams PARACom { get { return paracom; } }

        public SerialPortManager MNGPort { get { return mngport; } }

        public NetManager MNGNet { get { return mngnet; } }

        public USBManager MNGUSB { get { return mngusb; } }

        /// <summary>
        /// The link in use: USB when a device is bound to MNGUSB, else the port type's link.
        /// </summary>
        public ITransportManager MNGCurrent
        {
            get
            {
                if (mngusb.USBRegistry != null) return mngusb;
                return paracom.PortType == PortTypes.ENET ? (ITransportManager)mngnet : mngport;
            }
        }

        /// <summary>Identity of the connected PLC, from the last communication test.</summary>
        public PLCMessage PLCMessage
        {
            get { return plcmessage; }
            set { plcmessage = value; }
        }

        /// <summary>Whether other attached USB devices take part (IAP download to several PLCs).</summary>
        public bool IsMultiMode
        {
            get { return ismultimode; }
            set { ismultimode = value; }
        }

        /// <summary>Data bytes per download package (the parameters' DownPackNum, 1024 by default).</summary>
        public int DOWN_MAX_DATALEN
        {
            get { return paracom.DownPackNum > 0 ? paracom.DownPackNum : 1024; }
        }

        #endregion

        #region Link

        /// <summary>
        /// Opens the current link with the present parameters; true when it is open.
        /// </summary>
        public bool Open()
        {
            var current = MNGCurrent;
            if (current == mngport) mngport.LoadParams(paracom);
            return current.Open() == 0 && current.IsOpened;
        }

        /// <summary>
        /// Closes every link (after a job, or to cut one short).
        /// </summary>
        public void AbortAll()
        {
            lock (sync)
            {
                if (mngport.IsOpened) mngport.Close();
                mngnet.MTcp.Close();
                mngnet.MUdp.Close();
                if (mngusb.IsOpened) mngusb.Close();
                mngnet.MTcp.IsOpenAsIap = false;
            }
        }

        /// <summary>
        /// Opens the link and asks the PLC for its identity; with autocheck on a serial link whose
        /// parameters say IsAutoCheck, every baud rate is tried and the one that answers is kept.
        /// </summary>
        public bool Link(bool autocheck = false)
        {
            if (Open() && IdentifyPLC()) return true;
            if (!autocheck || !paracom.IsAutoCheck || MNGCurrent != mngport
                || mngport.Error == CommuicationError.Occupied)
                return false;
            for (int i = 0; i < SerialTransportManager.BAUDRATES.Length; i++)
            {
                if (i == paracom.BaudRateIndex) continue;
                mngport.BaudRate = SerialTransportManager.BAUDRATES[i];
                if (mngport.Open() == 0 && IdentifyPLC())
                {
                    paracom.BaudRateIndex = i;
                    return true;
                }
            }
            mngport.LoadParams(paracom);
            return false;
        }

        /// <summary>
        /// Checks the link in the background and calls back with the result (on the worker
        /// thread); the owner shows the wait cursor meanwhile. The link stays open for the
        /// callback: callers end with AbortAll.
        /// </summary>
        public void CheckLink(Action<bool> callback, Window owner, bool autocheck = false)
        {
            owner?.Dispatcher.Invoke(new Action(() => owner.Cursor = Cursors.Wait));
            Task.Factory.StartNew(() =>
            {
                bool result = false;
                try { result = Link(autocheck); }
                catch (Exception) { }
                owner?.Dispatcher.BeginInvoke(new Action(() => owner.Cursor = null));
                callback(result);
            });
        }

        #endregion

        #region Commands

        /// <summary>
        /// Sends the command and collects its reply until it is complete, up to tries times.
        /// delayMs waits between sending and reading (the PLC is erasing, ...); relink reopens the
        /// link after a failed try. True when a complete, successful reply came back.
        /// </summary>
        public bool CommunicationHandle(ICommunicationCommand cmd, bool relink = false, int delayMs = 0, int tries = 3)
        {
            return Handle(cur => cur.Send(cmd), cur => cur.Receive(cmd), () => cmd.IsComplete && cmd.IsSuccess, relink, delayMs, tries);
        }

        /// <summary>
        /// The same for the F0F1F2 frame classes (reply read back with RecvRead*).
        /// </summary>
        public bool CommunicationHandle(IF0F1F2Command cmd, bool relink = false, int delayMs = 0, int tries = 3)
        {
            return Handle(cur => cur.Send(cmd), cur => cur.Receive(cmd), () => cmd.IsComplete && cmd.IsSuccess, relink, delayMs, tries);
        }

        private bool Handle(Func<ITransportManager, int> send, Func<ITransportManager, int> receive, Func<bool> success,
            bool relink, int delayMs, int tries)
        {
            lock (sync)
            {
                for (int t = 0; t < Math.Max(tries, 1); t++)
                {
                    var current = MNGCurrent;
                    if ((!current.IsOpened || (relink && t > 0)) && !Open())
                        continue;
                    if (send(current) < 0)
                        continue;
                    if (delayMs > 0) Thread.Sleep(delayMs);
                    if (receive(current) >= 0 && success())
                        return true;
                }
                return false;
            }
        }

        #endregion

        /// <summary>
        /// A manager with a copy of the parameters and the PLC identity, for a parallel link.
        /// </summary>
        public object Clone()
        {
            var clone = new CommunicationManager(ifparent);
            clone.paracom.Load(paracom);
            clone.ismultimode = ismultimode;
            clone.Console = Console;
            clone.mngusb.USBRegistry = mngusb.USBRegistry;
            if (plcmessage != null)
            {
                clone.plcmessage = new PLCMessage(new CommunicationTestCommand());
                clone.plcmessage.Load(plcmessage);
            }
            return clone;
        }
    }
}
