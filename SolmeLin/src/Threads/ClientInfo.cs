/*
 * Holds the state of one connected client on a named pipe server: its application id, the pipe
 * stream, fixed 10000-byte input and output buffers, a writing flag and a queue of outgoing
 * messages. The class only initializes the flag and the queue; it never reads or changes them
 * itself.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;

namespace SolmeLin.Threads {
    /// <summary>
    /// 通讯交互信息——应用程序的连接信息
    /// </summary>
    public class ClientInfo : IDisposable {
        public ClientInfo(uint _appid, NamedPipeServerStream _stream) {
            appid = _appid;
            stream = _stream;
            bufin = new byte[10000];
            bufout = new byte[10000];
            writing = false;
            writequeue = new Queue<AppInteractionMessage>();
        }
        private uint appid;
        public uint AppID { get { return appid; } }
        private NamedPipeServerStream stream;
        public NamedPipeServerStream Stream { get { return stream; } }
        private byte[] bufin;
        public byte[] BufIn { get { return bufin; } }
        private byte[] bufout;
        public byte[] BufOut { get { return bufout; } }
        private bool writing;
        public bool Writing {
            get { return writing; }
            set { writing = value; }
        }
        private Queue<AppInteractionMessage> writequeue;
        public Queue<AppInteractionMessage> WriteQuene {
            get { return writequeue; }
        }

        private bool isdisposed;
        public bool IsDisposed { get { return isdisposed; } }
        /// <summary>
        /// Marks the object as disposed, then closes and drops the stream. A second call only sets
        /// the flag again, because the stream is already null. The buffers and the queue are left
        /// as they are.
        /// </summary>
        public void Dispose() {
            isdisposed = true;
            if (stream != null) {
                stream.Close();
                stream = null;
            }
        }
    }

}
