/*
 * Drives a separate LoadingWindow.exe process through two named pipes. Start launches the process
 * and two threads: Handle_I reads zero-terminated UTF-8 messages from the child, and Handle_O
 * writes queued Title/Message commands and periodic watchdog feeds to it. UpdateTitle and
 * UpdateMessage only enqueue under a lock on commands, so they can run before the pipe connects.
 * The shared isactive flag ends both loops, a thread that finds both per-thread flags cleared
 * kills the process, and Abort tears everything down directly.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows;
using SolmeLin.Utility;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Shell.Dialogs
{
    public class LoadingWindowHandle
    {
        #region Properties

        /// <summary>
        /// Raised on the UI dispatcher when the child sends "Close"; setting Cancel keeps the
        /// handle running, otherwise both pipe loops stop.
        /// </summary>
        public event CancelEventHandler Closing;

        #endregion

        #region Data Members

        /// <summary>
        /// Pending outgoing commands, filled by UpdateTitle/UpdateMessage and drained by Handle_O,
        /// always under a lock on this queue.
        /// </summary>
        private Queue<string> commands = new Queue<string>();
        /// <summary>
        /// Handle_I reads from OutputPipeName and Handle_O writes to InputPipeName.
        /// </summary>
        private static string OutputPipeName = "LoadingWindowOutputPipe";
        private static string InputPipeName = "LoadingWindowInputPipe";

        /// <summary>
        /// isactive is the shared run flag; isactive_i and isactive_o mark which pipe threads are
        /// still running.
        /// </summary>
        private bool isactive;
        private bool isactive_i;
        private bool isactive_o;

        private Process proc;
        private string message;

        private Thread thread_i, thread_o;

        private System.Threading.Timer wdt_timer;
        /// <summary>
        /// Set once per second by the timer and cleared by Handle_O when it sends a feed.
        /// </summary>
        private bool wdt_feeding;

        private NamedPipeServerStream pipe_i;
        private NamedPipeServerStream pipe_o;

        #endregion

        public LoadingWindowHandle(string _message)
        {
            proc = null;
            // The initial message is queued now and sent once the output pipe connects.
            UpdateMessage(message = _message);
            isactive = false;
        }

        [HandleProcessCorruptedStateExceptions]
        public void Start()
        {
            // All errors are swallowed, so Start never throws; the pipe threads start before the
            // process, so their servers are being created while it launches.
            try
            {
                isactive = true;
                proc = new Process();
                proc.StartInfo.FileName = Path.Combine(FileHelper.AppRootPath, "LoadingWindow.exe");

                thread_i = new Thread(Handle_I);
                thread_i.Start();
                thread_o = new Thread(Handle_O);
                thread_o.Start();

                // First tick after 1000 ms, then every 1000 ms.
                wdt_timer = new System.Threading.Timer(Handle_Wdt, null, 1000, 1000);
                wdt_feeding = false;

                proc.Start();
            }
            catch (Exception)
            {
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public void Abort()
        {
            // Clearing isactive first lets both pipe loops exit; the process, pipes and timer are
            // then released one by one, with each failure ignored.
            isactive = false;
            try
            {
                if (proc != null && !proc.HasExited)
                {
                    proc.Kill();
                }
            }
            catch (Exception)
            {
            }
            proc = null;
            if (pipe_i != null)
            {
                try
                {
                    pipe_i?.Close();
                }
                catch (Exception)
                {
                }
                pipe_i = null;
            }
            if (pipe_o != null)
            {
                try
                {
                    pipe_o?.Close();
                }
                catch (Exception)
                {
                }
                pipe_o = null;
            }
            if (wdt_timer != null)
            {
                try
                {
                    wdt_timer?.Dispose();
                }
                catch (Exception)
                {
                }
                wdt_timer = null;
            }
        }

        #region Handle
        [HandleProcessCorruptedStateExceptions]
        private void Handle_I()
        {
            if (!isactive) return;
            isactive_i = true;
            NamedPipeServerStream pipe = null;
            try
            {
                // Single-instance, message-mode server with 10,000-byte in and out buffers.
                pipe = new NamedPipeServerStream(OutputPipeName, PipeDirection.InOut, 1,
                    PipeTransmissionMode.Message, PipeOptions.WriteThrough | PipeOptions.Asynchronous, 10 * 1000, 10 * 1000);
                pipe_i = pipe;
                pipe.BeginWaitForConnection(PipeInput_WaitForConnection_CallBack, pipe);
                // Polls up to 80 times at 50 ms, about 4 s, for the child to connect; if it never
                // does, the read loop below is skipped.
                for (int i = 0; i < 8 * 10; i++)
                {
                    if (pipe.IsConnected) break;
                    Thread.Sleep(1 * 50);
                }

                List<byte> buffer = new List<byte>();
                while (pipe.IsConnected && isactive)
                {
                    try
                    {
                        // Bytes accumulate until a zero byte ends a message; only "Close" is acted
                        // on, and any other text is dropped.
                        byte bt = (byte)pipe.ReadByte();
                        if (bt == 0)
                        {
                            string str = Encoding.UTF8.GetString(buffer.ToArray());
                            buffer.Clear();
                            if (str == "Close")
                            {
                                var e = new CancelEventArgs(false);
                                // Invoke runs synchronously on the UI thread, so e.Cancel holds
                                // the handlers' decision once it returns.
                                Application.Current.Dispatcher.Invoke(new ThreadStart(() =>
                                {
                                    Closing?.Invoke(this, e);
                                }));
                                if (!e.Cancel)
                                {
                                    isactive = false;
                                }
                            }
                            continue;
                        }
                        buffer.Add(bt);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            // If the pipe was never created, pipe is null and the resulting exception is absorbed
            // here.
            try
            {
                pipe.Disconnect();
                pipe.Close();
            }
            catch (Exception)
            {
            }
            isactive_i = false;
            pipe_i = null;
            // A thread that finds both flags cleared kills the child if it is still running.
            if (!isactive_i && !isactive_o && proc != null)
            {
                try
                {
                    if (!proc.HasExited)
                    {
                        proc.Kill();
                    }
                }
                catch (Exception)
                {
                }
                proc = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void PipeInput_WaitForConnection_CallBack(IAsyncResult ar)
        {
            // Completes the asynchronous wait and ignores any exception; the pipe threads only
            // poll IsConnected.
            if (!ar.IsCompleted) return;
            if (!(ar.AsyncState is NamedPipeServerStream)) return;
            NamedPipeServerStream pipe = (NamedPipeServerStream)ar.AsyncState;
            try
            {
                pipe.EndWaitForConnection(ar);
            }
            catch (Exception)
            {
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void Handle_O()
        {
            if (!isactive) return;
            isactive_o = true;
            NamedPipeServerStream pipe = null;
            try
            {
                pipe = new NamedPipeServerStream(InputPipeName, PipeDirection.InOut, 1,
                    PipeTransmissionMode.Message, PipeOptions.WriteThrough | PipeOptions.Asynchronous, 10 * 1000, 10 * 1000);
                pipe_o = pipe;
                pipe.BeginWaitForConnection(PipeOutput_WaitForConnection_CallBack, pipe);
                for (int i = 0; i < 8 * 10; i++)
                {
                    if (pipe.IsConnected) break;
                    Thread.Sleep(1 * 50);
                }

                // Each 100 ms pass flushes the whole queue, then sends a watchdog feed if the
                // timer has flagged one.
                while (pipe.IsConnected && isactive)
                {
                    lock (commands)
                    {
                        try
                        {
                            // Writing while holding the lock blocks UpdateTitle/UpdateMessage
                            // until the flush ends; if a write throws, the dequeued command is
                            // lost and the rest stay queued.
                            while (commands.Count() > 0)
                            {
                                string str = commands.Dequeue();
                                var bytes = Encoding.UTF8.GetBytes(str);
                                pipe.Write(bytes, 0, bytes.Length);
                                pipe.WriteByte(0);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    try
                    {
                        if (wdt_feeding)
                        {
                            // The flag is cleared before writing, so a failed feed waits for the
                            // next timer tick.
                            wdt_feeding = false;
                            string str = "FeedWatchDog";
                            var bytes = Encoding.UTF8.GetBytes(str);
                            pipe.Write(bytes, 0, bytes.Length);
                            pipe.WriteByte(0);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    Thread.Sleep(1 * 100);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                pipe.Disconnect();
                pipe.Close();
            }
            catch (Exception)
            {
            }
            isactive_o = false;
            pipe_o = null;
            if (!isactive_i && !isactive_o && proc != null)
            {
                try
                {
                    if (!proc.HasExited)
                    {
                        proc.Kill();
                    }
                }
                catch (Exception)
                {
                }
                proc = null;
            }
        }

        private void Handle_Wdt(object state)
        {
            // Runs on a thread-pool thread and only raises the flag, never touching the pipe.
            wdt_feeding = true;
        }

        [HandleProcessCorruptedStateExceptions]
        private void PipeOutput_WaitForConnection_CallBack(IAsyncResult ar)
        {
            if (!ar.IsCompleted) return;
            if (!(ar.AsyncState is NamedPipeServerStream)) return;
            NamedPipeServerStream pipe = (NamedPipeServerStream)ar.AsyncState;
            try
            {
                pipe.EndWaitForConnection(ar);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        public void UpdateTitle(string title)
        {
            lock (commands)
            {
                // Commands are "Title:" or "Message:" plus the text, and they stay queued until
                // Handle_O is connected.
                commands.Enqueue("Title:" + title);
            }
        }

        public void UpdateMessage(string message)
        {
            lock (commands)
            {
                commands.Enqueue("Message:" + message);
            }
        }
    }
}
