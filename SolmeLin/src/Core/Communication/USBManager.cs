using System;
using System.Collections.Generic;
using System.Linq;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using Norrotor.Protocol;
using SolmeLin.Core.Communication.SamDrawUsb;
using SolmeLin.Utility.Win32;
using Tftp.Net;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// USB link to the PLC through the downT.dll bridge (SamDrawUsbDevice). The frames are the
    /// same F0F1F2 frames as on the other links.
    /// </summary>
    public class USBManager : ITransportManager
    {
        private CommunicationManager parent;
        private SamDrawUsbDevice device;
        private UsbRegistry usbregistry;
        /// <summary>Opened through this manager (the bridge is only asked while it is).</summary>
        private bool isopened;
        private int timeout = 200;
        private CommuicationError error = CommuicationError.None;
        private readonly byte[] buffer = new byte[1024];

        public USBManager(CommunicationManager _parent)
        {
            parent = _parent;
            device = new SamDrawUsbDevice();
        }

        public CommunicationManager Parent { get { return parent; } }

        public Win32Console Console { get { return parent?.Console; } }

        /// <summary>
        /// The USB device this link stands for; a cloned manager is bound to one of OtherDevices.
        /// </summary>
        public UsbRegistry USBRegistry
        {
            get { return usbregistry; }
            set { usbregistry = value; }
        }

        /// <summary>
        /// In multi mode, the other attached devices of the same kind (same VID and PID) as
        /// USBRegistry; empty otherwise.
        /// </summary>
        public IEnumerable<UsbRegistry> OtherDevices
        {
            get
            {
                // With no bound device, no parent or no multi mode, there is nothing to list.
                if (usbregistry == null || parent == null || !parent.IsMultiMode)
                    return Enumerable.Empty<UsbRegistry>();
                // The bound device is excluded by SymbolicName. ToList takes one snapshot, so
                // AllDevices is not queried again on each enumeration.
                return UsbDevice.AllDevices.Where(d => d.Vid == usbregistry.Vid && d.Pid == usbregistry.Pid
                    && d.SymbolicName != usbregistry.SymbolicName).ToList();
            }
        }

        /// <summary>
        /// Both must hold: opened through this manager and still connected. A device that dropped
        /// reads as closed.
        /// </summary>
        public bool IsOpened { get { return isopened && device.IsConnected; } }

        public int Timeout
        {
            get { return timeout; }
            // Zero or negative values fall back to the default 200.
            set { timeout = value > 0 ? value : 200; }
        }

        public CommuicationError Error
        {
            get { return error; }
            set { error = value; }
        }

        public int Open()
        {
            int ret = device.Open();
            // Only a return of 0 counts as open. Any other code leaves the link closed and Error
            // at Fail_Comunication.
            isopened = ret == 0;
            error = ret == 0 ? CommuicationError.Success : CommuicationError.Fail_Comunication;
            return ret;
        }

        public int Close()
        {
            // Without an Open of our own, nothing is asked of the bridge and 0 is returned. So
            // each Open is matched by at most one bridge Close.
            if (!isopened) return 0;
            // The flag is cleared first, so IsOpened is false even if the bridge Close fails.
            isopened = false;
            return device.Close();
        }

        public int Send(IBaseCommand cmd)
        {
            return Write(cmd.GetCommand(false));
        }

        public int Send(IF0F1F2Command cmd)
        {
            return Write(cmd.SendData);
        }

        private int Write(byte[] data)
        {
            if (!IsOpened)
            {
                error = CommuicationError.CALL_FAILED;
                return -1;
            }
            // This returns -1 on failure and otherwise data.Length, not the bridge's count. Only
            // successful writes are echoed to the console.
            int ret = device.Write(data, data.Length);
            error = ret < 0 ? CommuicationError.Fail_Comunication : CommuicationError.Success;
            if (ret >= 0) Console?.WriteCommOut(data);
            return ret < 0 ? -1 : data.Length;
        }

        /// <summary>
        /// Next piece of the reply, or an empty array when nothing came within Timeout.
        /// </summary>
        private byte[] ReadPart()
        {
            int n = device.Read(buffer, buffer.Length, timeout);
            // A timeout and a bridge error both give an empty piece, and the receive loops take
            // that as the end of the reply.
            if (n <= 0) return new byte[0];
            // Math.Min keeps the copy inside the buffer even if the bridge reports more than it
            // holds.
            byte[] part = new byte[Math.Min(n, buffer.Length)];
            // The piece is copied out because the shared buffer is overwritten by the next read.
            Array.Copy(buffer, part, part.Length);
            return part;
        }

        public int Receive(IBaseCommand cmd)
        {
            if (!IsOpened)
            {
                error = CommuicationError.CALL_FAILED;
                return -1;
            }
            var reply = new List<byte>();
            bool complete = false;
            while (!complete)
            {
                byte[] part = ReadPart();
                if (part.Length == 0) break;
                reply.AddRange(part);
                // This command is handed the whole reply so far on every round, not just the new
                // piece.
                cmd.ResponseCommand = reply.ToArray();
                complete = cmd.IsComplete;
            }
            // An incomplete reply is Fail_Comunication, and a complete but unsuccessful one is
            // Fail_Operation. The byte count is returned either way, so callers must check Error.
            error = !complete ? CommuicationError.Fail_Comunication
                : (cmd.IsSuccess ? CommuicationError.Success : CommuicationError.Fail_Operation);
            // Partial and empty replies are echoed too.
            Console?.WriteCommIn(reply.ToArray());
            return reply.Count;
        }

        public int Receive(IF0F1F2Command cmd)
        {
            if (!IsOpened)
            {
                error = CommuicationError.CALL_FAILED;
                return -1;
            }
            var reply = new List<byte>();
            // This clears leftovers from a previous exchange. If the command already counts as
            // complete, no read is made.
            cmd.RecvClear();
            while (!cmd.IsComplete)
            {
                byte[] part = ReadPart();
                if (part.Length == 0) break;
                reply.AddRange(part);
                // Unlike the IBaseCommand path, only the new piece is appended here.
                cmd.RecvAppend(part, 0, part.Length);
            }
            error = !cmd.IsComplete ? CommuicationError.Fail_Comunication
                : (reply.Count == 0 || cmd.IsSuccess ? CommuicationError.Success : CommuicationError.Fail_Operation);
            Console?.WriteCommIn(reply.ToArray());
            return reply.Count;
        }

        /// <summary>The USB bridge has no file channel.</summary>
        public ITftpTransfer Upload(string filepath)
        {
            // Both file calls return null with Error CALL_FAILED.
            error = CommuicationError.CALL_FAILED;
            return null;
        }

        public ITftpTransfer Download(string filepath)
        {
            error = CommuicationError.CALL_FAILED;
            return null;
        }
    }
}
