// Stand-in for the device protocol library (Norrotor.Protocol): written from SolmeLin's callers.
using System;
using System.Collections.Generic;
using Tftp.Net;

namespace Norrotor.Protocol
{
    /// <summary>
    /// Send/receive logic shared by the TCP, UDP and serial transports. A subclass supplies the raw
    /// medium (_Connect, _Disconnect, _Write, _Read, _Discard); the protected _After*Handle hooks
    /// may be overridden to log, and must call the base to keep Error and the return values.
    /// </summary>
    public abstract class TransportManager : ITransportManager
    {
        #region Properties

        protected CommuicationError error = CommuicationError.None;
        protected int timeout = 200;

        public abstract bool IsOpened { get; }

        public int Timeout
        {
            get { return timeout; }
            set { timeout = (value > 0 ? value : 200); }
        }

        public CommuicationError Error
        {
            get { return error; }
            set { error = value; }
        }

        /// <summary>Passed to IBaseCommand.GetCommand.</summary>
        protected virtual bool IsNetTransport { get { return false; } }

        #endregion

        #region Medium

        protected abstract void _Connect();
        protected abstract void _Disconnect();
        protected abstract void _Write(byte[] data);
        /// <summary>Bytes that arrived within Timeout ms; empty when none did.</summary>
        protected abstract byte[] _Read();
        /// <summary>Drops stale input left from an earlier reply.</summary>
        protected abstract void _Discard();

        #endregion

        #region Open / Close

        /// <summary>Reopens the link (closing it first when open); 0 on success, -1 on failure.</summary>
        public virtual int Open()
        {
            if (IsOpened) Close();
            try
            {
                _Connect();
                error = CommuicationError.Success;
                return 0;
            }
            catch (Exception e)
            {
                try { _Disconnect(); } catch (Exception) { }
                _AfterOpenExceptionHandle(e);
                return -1;
            }
        }

        public virtual int Close()
        {
            try
            {
                _Disconnect();
                return 0;
            }
            catch (Exception e)
            {
                _AfterCloseExceptionHandle(e);
                return -1;
            }
        }

        #endregion

        #region Send / Receive

        public int Send(IBaseCommand cmd)
        {
            return _Send(cmd.GetCommand(IsNetTransport), cmd);
        }

        public int Send(IF0F1F2Command cmd)
        {
            return _Send(cmd.SendData, null);
        }

        private int _Send(byte[] data, IBaseCommand cmd)
        {
            if (!IsOpened)
            {
                error = CommuicationError.CALL_FAILED;
                return -1;
            }
            try
            {
                _Discard();
                _Write(data);
                error = CommuicationError.Success;
                _AfterSendFinishHandle(data, cmd);
                return data.Length;
            }
            catch (Exception e)
            {
                return _AfterSendExceptionHandle(e, cmd);
            }
        }

        /// <summary>
        /// Starts from an empty reply; each time bytes arrive the whole reply so far is assigned to
        /// cmd.ResponseCommand, until cmd.IsComplete or no byte comes within Timeout ms.
        /// Error: Success (complete and IsSuccess), Fail_Operation (complete, not IsSuccess) or
        /// Fail_Comunication (incomplete).
        /// </summary>
        public int Receive(IBaseCommand cmd)
        {
            if (!IsOpened)
            {
                error = CommuicationError.CALL_FAILED;
                return -1;
            }
            var reply = new List<byte>();
            try
            {
                bool complete = false;
                while (!complete)
                {
                    byte[] part = _Read();
                    if (part.Length == 0) break;
                    reply.AddRange(part);
                    cmd.ResponseCommand = reply.ToArray();
                    complete = cmd.IsComplete;
                }
                error = !complete ? CommuicationError.Fail_Comunication
                    : (cmd.IsSuccess ? CommuicationError.Success : CommuicationError.Fail_Operation);
                _AfterReceiveFinishHandle(reply.ToArray(), cmd);
                return reply.Count;
            }
            catch (Exception e)
            {
                return _AfterReceiveExceptionHandle(e, cmd);
            }
        }

        /// <summary>
        /// Clears cmd's receive buffer, then appends arriving bytes until cmd.IsComplete or no
        /// byte comes within Timeout ms. A command that expects no reply is complete at once.
        /// </summary>
        public int Receive(IF0F1F2Command cmd)
        {
            if (!IsOpened)
            {
                error = CommuicationError.CALL_FAILED;
                return -1;
            }
            var reply = new List<byte>();
            try
            {
                cmd.RecvClear();
                while (!cmd.IsComplete)
                {
                    byte[] part = _Read();
                    if (part.Length == 0) break;
                    reply.AddRange(part);
                    cmd.RecvAppend(part, 0, part.Length);
                }
                if (!cmd.IsComplete)
                    error = CommuicationError.Fail_Comunication;
                else if (reply.Count == 0)
                    error = CommuicationError.Success;
                else
                    error = cmd.IsSuccess ? CommuicationError.Success : CommuicationError.Fail_Operation;
                _AfterReceiveFinishHandle(reply.ToArray(), null);
                return reply.Count;
            }
            catch (Exception e)
            {
                return _AfterReceiveExceptionHandle(e, null);
            }
        }

        /// <summary>The frame transports have no file channel.</summary>
        public virtual ITftpTransfer Upload(string filepath)
        {
            error = CommuicationError.CALL_FAILED;
            return null;
        }

        public virtual ITftpTransfer Download(string filepath)
        {
            error = CommuicationError.CALL_FAILED;
            return null;
        }

        #endregion

        #region Hooks

        /// <summary>A port held by another program reads as Occupied, any other failure as Fail_Comunication.</summary>
        protected virtual void _AfterOpenExceptionHandle(Exception e)
        {
            error = (e is UnauthorizedAccessException) ? CommuicationError.Occupied : CommuicationError.Fail_Comunication;
        }

        protected virtual void _AfterCloseExceptionHandle(Exception e)
        {
            error = CommuicationError.Fail_Comunication;
        }

        /// <summary>command is null for IF0F1F2Command sends.</summary>
        protected virtual void _AfterSendFinishHandle(byte[] data, IBaseCommand command)
        {
        }

        /// <summary>data is the whole reply received; command is null for IF0F1F2Command receives.</summary>
        protected virtual void _AfterReceiveFinishHandle(byte[] data, IBaseCommand command)
        {
        }

        /// <summary>The value returned is Send's result.</summary>
        protected virtual int _AfterSendExceptionHandle(Exception e, IBaseCommand command)
        {
            error = CommuicationError.Fail_Comunication;
            return -1;
        }

        /// <summary>The value returned is Receive's result.</summary>
        protected virtual int _AfterReceiveExceptionHandle(Exception e, IBaseCommand command)
        {
            error = CommuicationError.Fail_Comunication;
            return -1;
        }

        #endregion
    }
}
