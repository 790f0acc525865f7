/*
 * Runs the host pipe protocol on a timer thread. On each tick, Handle moves any bytes waiting on
 * the inherited input handle into a 4096-byte ring buffer. A state machine held in status then
 * consumes frames across as many ticks as the bytes need. Each frame is a four-character command,
 * optionally followed by four-character decimal length fields and text of that many bytes.
 * Recognised commands switch the HMI device, create, open, save, save-as, compile or close the
 * project through InteractionFacade on a UI dispatcher, and results go back through Send. Started
 * and the two select helpers serve the start-up project and the mapping from HMI names to PLC
 * types.
 */
using SolmeLin.Device;
using SolmeLin.Shell;
using SolmeLin.Utility;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Threading;

namespace SolmeLin.Threads
{
    public class StdPipeManager : TimerThreadManager
    {
        /// <summary>
        /// These are the command words on the pipe. Handle matches incoming four-character words
        /// against the request codes, the success and failure codes are replies written by Send,
        /// and PLC_EXIT_CODE is written by StartPoint after it creates a new project. Any other
        /// four characters read in the Free state move the parser to Error.
        /// </summary>
        public const string PLC_ALTERPRJ_CODE = "SAM1";
        public const string PLC_NEW_CODE = "SAM7";
        public const string PLC_SAVE_CODE = "SAM2";
        public const string PLC_COMPILE_CODE = "SAM3";
        public const string PLC_COMPILE_SUCCESS = "SAM4";
        public const string PLC_COMPILE_FAILED = "SAM5";
        public const string PLC_ALTER_MODLE = "SAM6";
        public const string PLC_PRJ_EXIT = "SAM8";
        public const string PLC_SAVE_STATE = "SAM9";
        public const string PLC_SAVE_FAILED = "SAMA";
        public const string PLC_ALTERPRJ_NCODE = "SAMB";
        public const string PLC_SAVE_SUCCESS = "SAMC";
        public const string PLC_SAVEAS_CODE = "SAMD";
        public const string PLC_EXIT_CODE = "ENDSAM";
        
        /// <summary>
        /// Called with a null buffer and size 0, PeekNamedPipe reads nothing and only reports
        /// lpTotalBytesAvail. Handle uses that to call ReadFile only when data is waiting, so the
        /// timer thread does not sit in a blocking read.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern int PeekNamedPipe(IntPtr hFile, byte[] lpBuffer, int nBufferSize, ref int lpBytesRead, ref int lpTotalBytesAvail, ref int lpBytesLeftThisMessage);
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern int ReadFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, IntPtr lpOverlapped);
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern int WriteFile(IntPtr hFile, string lpBuffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWrite, IntPtr lpOverlapped);
        private InteractionFacade ifparent;
        public InteractionFacade IFParent
        {
            get
            {
                return ifparent;
            }
        }
        /// <summary>
        /// buff receives each pipe read and also serves Read as scratch space for wrapped frames.
        /// The two uses do not overlap, because Handle copies buff into the ring before it starts
        /// parsing.
        /// </summary>
        private byte[] buff;
        /// <summary>
        /// recvcmds is the ring buffer: recvid is the next byte to read and recvend the next free
        /// slot, and equal indices mean the ring is empty.
        /// </summary>
        private byte[] recvcmds;
        private int recvid;
        private int recvend;
        /// <summary>
        /// status survives between ticks, so a frame whose bytes arrive over several reads resumes
        /// in the state where it stopped.
        /// </summary>
        private StdPipeStatus status;
        /// <summary>
        /// openpath carries the project path read in Open2 until the device name is read in Open4,
        /// possibly on a later tick.
        /// </summary>
        private string openpath;
        /// <summary>
        /// wordsize holds the last parsed length field and sets how many bytes the next text read
        /// consumes.
        /// </summary>
        private int wordsize;
        public StdPipeManager(InteractionFacade _ifparent):base("管道通信",false,true)
        {
            ifparent = _ifparent;
            buff = new byte[1024];
            recvcmds = new byte[4096];
            recvid = 0;
            recvend = 0;
            status = StdPipeStatus.Free;
            TimeSpan = 50;
        }
        /// <summary>
        /// Returns the next unread byte without consuming it, or null when the ring is empty. Save1
        /// uses it to look ahead for a digit.
        /// </summary>
        protected byte? Seek()
        {
            // Counts the bytes available. With recvid 4094 and recvend 2 the data wraps around the
            // end, and size is 4096 - 4094 + 2 = 4.
            int size = recvend >= recvid ? recvend - recvid : recvcmds.Length - recvid + recvend;
            if (size <= 0)
            {
                return null;
            }
            return recvcmds[recvid];
        }
        /// <summary>
        /// Consumes exactly sz bytes and decodes them. If fewer than sz are buffered it returns
        /// null and consumes nothing, which is how each state waits for the rest of its frame. sz
        /// counts bytes, so a UTF-8 result can be shorter than sz characters.
        /// </summary>
        protected unsafe string Read(int sz)
        {
            int size = recvend >= recvid ? recvend - recvid : recvcmds.Length - recvid + recvend;
            string rstr = null;
            if(sz < 0 || sz > size)
            {
                return null;
            }
            // A frame that runs past the end of the array is first joined into one contiguous
            // buffer: the shared buff if sz is at most 1024, a new array otherwise. Example: with
            // recvid 4094 and sz 4, bytes 4094-4095 go to wbuff[0..1], recvid becomes 4094 + 4 -
            // 4096 = 2, and recvcmds[0..1] go to wbuff[2..3].
            if(recvid + sz > recvcmds.Length)
            {
                //应回绕处理
                byte[] wbuff = sz > buff.Length ? new byte[sz] : buff;
                Array.Copy(recvcmds, recvid, wbuff, 0, recvcmds.Length - recvid);
                recvid += sz ;
                recvid -= recvcmds.Length;
                Array.Copy(recvcmds, 0, wbuff, sz - recvid, recvid);
                fixed(byte* b = &wbuff[0])
                {
                    // Text is decoded as UTF-8 when the host is SKTOOL and with Encoding.Default
                    // otherwise. This relies on SamDrawStartInfo being set, which Handle checks
                    // before it calls Read.
                    if (App.SamDrawStartInfo.IsSKTOOL)
                    {
                        rstr = new string((sbyte*)b, 0, sz, Encoding.UTF8);
                    }
                    else
                    {
                        rstr = new string((sbyte*)b, 0, sz, Encoding.Default);
                    }
                }
            }
            else
            {
                fixed (byte* b = &recvcmds[recvid])
                {
                    if (App.SamDrawStartInfo.IsSKTOOL)
                    {
                        rstr = new string((sbyte*)b, 0, sz, Encoding.UTF8);
                    }
                    else
                    {
                        rstr = new string((sbyte*)b, 0, sz, Encoding.Default);
                    }
                }
                // In the contiguous case the index wraps to 0 when a frame ends exactly at the end
                // of the array, as with recvid 4092 and sz 4.
                recvid += sz;
                if (recvid >= recvcmds.Length)
                {
                    recvid -= recvcmds.Length;
                }
            }
            return rstr;
        }
        /// <summary>
        /// Parses a length field such as 0012 into wordsize 12 and accepts only 0 through 4095, so
        /// the following Read never asks for more bytes than the ring can hold. When TryParse fails
        /// it leaves wordsize at 0, and the caller moves to Error.
        /// </summary>
        private bool ParseWordSize(string word)
        {
            return int.TryParse(word, out wordsize) && wordsize >= 0 && wordsize < recvcmds.Length;
        }
        protected override void Handle()
        {
            // On a plain launch SamDrawStartInfo is null and the pipe is never touched.
            if (App.SamDrawStartInfo != null)
            {
                var hipipe = App.SamDrawStartInfo.HIPipe;
                var hopipe = App.SamDrawStartInfo.HOPipe;
                int rc = 0, ta = 0, lTMA = 0;
                string word = null;
                StdPipeStatus last = status;
                // At most 1024 bytes move per tick, and anything more stays in the pipe for the
                // next tick. Each byte is stored at recvend, which wraps to 0 after 4095.
                if (PeekNamedPipe(hipipe, null, 0, ref rc, ref ta, ref lTMA) != 0 && ta > 0)
                {
                    ReadFile(hipipe, buff, buff.Length, ref rc, IntPtr.Zero);
                    for (int i = 0; i < rc; i++)
                    {
                        recvcmds[recvend] = buff[i];
                        recvend = recvend + 1 >= recvcmds.Length ? 0 : recvend + 1;
                    }
                }
                // The loop repeats while a pass changes status, so a command together with its
                // already-buffered length and text fields is handled in one tick. It stops when a
                // state lacks bytes, because Read returns null and status stays put. It also stops
                // after a command handled directly in Free, and in Error, which has no case here
                // and so never changes.
                do
                {
                    // Without an InteractionFacade no bytes are consumed; they stay buffered.
                    if (ifparent == null)
                    {
                        break;
                    }
                    last = status;
                    switch (status)
                    {
                        case StdPipeStatus.Free:
                            // Free reads the next four bytes as a command word, and with fewer
                            // buffered it waits for a later tick.
                            word = Read(4);
                            if (word != null)
                            {
                                TempDebugger.WriteLineWithDate(word);
                                switch (word)
                                {
                                    case PLC_ALTER_MODLE:
                                        status = StdPipeStatus.SwitchHMI1;
                                        break;
                                    case PLC_SAVE_CODE:
                                        status = StdPipeStatus.Save1;
                                        break;
                                    case PLC_NEW_CODE:
                                        status = StdPipeStatus.Create1;
                                        break;
                                    case PLC_COMPILE_CODE:             
                                        // Compile has no payload. The reply tells success or
                                        // failure.
                                        ifparent.WNDMain.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                                        {
                                            // Invoke blocks until the UI thread has compiled and
                                            // sent the reply. For an SFC project, MonitorProject
                                            // is called before CompileToSamDraw.
                                            if(ifparent.VMDProj?.LadderMode == Shell.Models.LadderModes.SFC)
                                            {
                                                ifparent.MonitorProject();
                                            }
                                            if (ifparent.CompileToSamDraw())
                                            {
                                                Send(PLC_COMPILE_SUCCESS);
                                            }
                                            else
                                            {
                                                Send(PLC_COMPILE_FAILED);
                                            }
                                        }));
                                        break;
                                    case PLC_PRJ_EXIT:
                                        // Exit calls CastSave, skipped when MDProj is null, then
                                        // closes the main window; status stays Free.
                                        ifparent.WNDMain.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                                        {
                                            ifparent?.MDProj?.CastSave();
                                            ifparent.WNDMain.Close();
                                        }));
                                        break;
                                    case PLC_SAVEAS_CODE:
                                        status = StdPipeStatus.SaveAs1;
                                        break;
                                    // Both open codes start the same frame: a length, the project
                                    // path, a second length, then the HMI device name.
                                    case PLC_ALTERPRJ_CODE:
                                    case PLC_ALTERPRJ_NCODE:
                                        status = StdPipeStatus.Open1;
                                        break;
                                    default:
                                        status = StdPipeStatus.Error;
                                        break;
                                }
                                
                            }
                            break;
                        case StdPipeStatus.SwitchHMI1:
                            // Example frame: SAM6 0007 EAH043A sets wordsize 7, and SwitchHMI2
                            // then reads the seven-byte device name.
                            word = Read(4);
                            if (word != null)
                            {
                                if (ParseWordSize(word))
                                    status = StdPipeStatus.SwitchHMI2;
                                else
                                    status = StdPipeStatus.Error;
                                TempDebugger.WriteLine(string.Format("SwitchHMI wordsize={0}", wordsize));
                            }
                            break;
                        case StdPipeStatus.SwitchHMI2:
                            word = Read(wordsize);
                            if (word != null)
                            {
                                TempDebugger.WriteLine(string.Format("SwitchHMI word={0}", word));
                                // This action goes through the application dispatcher rather than
                                // WNDMain's. It stores the name back into the start info, selects
                                // the PLC type for it, and gives the selected device to the open
                                // project when there is one.
                                System.Windows.Application.Current.Dispatcher.Invoke(new ThreadStart(() =>
                                {
                                    App.SamDrawStartInfo.HMIDeviceName = word;
                                    SelectHMIDevice(word);
                                    if (ifparent.MDProj != null)
                                        ifparent.MDProj.PARAProj.NewDevice = ifparent.MDProj.Device = DeviceManager.GetPLCDeviceManager().SelectDevice;
                                }));
                                status = StdPipeStatus.Free;
                            }
                            break;
                        // Create frame: SAM7, a length, then the project name. For SAM7 0004 Demo,
                        // a project Demo is created at LadderPath\Demo.ssr.
                        case StdPipeStatus.Create1:
                            word = Read(4);
                            if (word != null)
                            {
                                if (ParseWordSize(word))
                                    status = StdPipeStatus.Create2;
                                else
                                    status = StdPipeStatus.Error;
                            }
                            break;
                        case StdPipeStatus.Create2:
                            word = Read(wordsize);
                            if (word != null)
                            {
                                string name = word;
                                string path = string.Format("{0}\\{1}.ssr", App.SamDrawStartInfo.LadderPath, name);
                                ifparent.WNDMain.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                                {
                                    ifparent.CreateProject(name, path, null);
                                }));
                                status = StdPipeStatus.Free;
                            }
                            break;
                        case StdPipeStatus.Open1:
                            word = Read(4);
                            if (word != null)
                            {
                                if (ParseWordSize(word))
                                    status = StdPipeStatus.Open2;
                                else
                                    status = StdPipeStatus.Error;
                            }
                            break;
                        case StdPipeStatus.Open2:
                            word = Read(wordsize);
                            if (word != null)
                            {
                                openpath = word;
                                status = StdPipeStatus.Open3;
                            }
                            break;
                        case StdPipeStatus.Open3:
                            word = Read(4);
                            if (word != null)
                            {
                                if (ParseWordSize(word))
                                    status = StdPipeStatus.Open4;
                                else
                                    status = StdPipeStatus.Error;
                            }
                            break;
                        case StdPipeStatus.Open4:
                            word = Read(wordsize);
                            if (word != null)
                            {
                                ifparent.WNDMain.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                                {
                                    // The project is loaded first so that MDProj exists when its
                                    // device is assigned.
                                    ifparent.LoadProject(openpath, false);
                                    SelectOpenDevice(word);
                                }));
                                status = StdPipeStatus.Free;
                            }
                            break;
                        case StdPipeStatus.Save1:
                            // Save1 decides the frame form by peeking. A digit next means a length
                            // and a name follow and are read as in save-as. Anything else,
                            // including an empty ring where Seek gives null and the lifted
                            // comparison is false, means a plain save answered at once with
                            // PLC_SAVE_SUCCESS or PLC_SAVE_FAILED, and the byte peeked at is left
                            // unread.
                            byte? last1 = Seek();
                            if (last1 >= '0' && last1 <= '9')
                            {
                                word = Read(4);
                                if (word != null)
                                {
                                    if (ParseWordSize(word))
                                    {
                                        status = StdPipeStatus.Save2;
                                    }
                                    else
                                    {
                                        status = StdPipeStatus.Error;
                                    }
                                }
                            }
                            else
                            {
                                ifparent.WNDMain.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                                {
                                    Send(ifparent.SaveProjectWithoutSktoolNotice() ? PLC_SAVE_SUCCESS : PLC_SAVE_FAILED);
                                }));
                                status = StdPipeStatus.Free;
                            }
                            break;
                        // Save-as frame: SAMD, a length, then the name, saved as in SAM2 with a name.
                        case StdPipeStatus.SaveAs1:
                            word = Read(4);
                            if (word != null)
                            {
                                if (ParseWordSize(word))
                                    status = StdPipeStatus.Save2;
                                else
                                    status = StdPipeStatus.Error;
                            }
                            break;
                        // The name read here becomes LadderPath\name.ssr, and SaveAsProject runs
                        // on the UI thread before the parser returns to Free.
                        case StdPipeStatus.Save2:
                            word = Read(wordsize);
                            if (word != null)
                            {
                                string name = word;
                                string path = string.Format("{0}\\{1}.ssr", App.SamDrawStartInfo.LadderPath, name);
                                ifparent.WNDMain.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                                {
                                    Send(ifparent.SaveAsProject(path, false, false) ? PLC_SAVE_SUCCESS : PLC_SAVE_FAILED);
                                }));
                                status = StdPipeStatus.Free;
                            }
                            break;
                    }
                } while (status != last);
            }
        }
        /// <summary>
        /// After the project named at start is loaded: its PLC follows the HMI device name of the
        /// start arguments as in the open frame; ROpenRCompile then compiles it and ROpenRSave saves
        /// it, and the host is answered as for its own compile and save.
        /// </summary>
        public void Started()
        {
            // Codes other than the two below only get this device selection.
            SelectOpenDevice(App.SamDrawStartInfo.HMIDeviceName);
            switch (App.SamDrawStartInfo.Code)
            {
                case SamDrawCode.ROpenRCompile:
                    ifparent.MonitorProject();
                    Send(ifparent.CompileToSamDraw() ? PLC_COMPILE_SUCCESS : PLC_COMPILE_FAILED);
                    break;
                case SamDrawCode.ROpenRSave:
                    Send(ifparent.SaveProjectWithoutSktoolNotice() ? PLC_SAVE_SUCCESS : PLC_SAVE_FAILED);
                    break;
            }
        }
        /// <summary>
        /// Selects the PLC for the HMI device named when a project is opened and gives it to the open
        /// project. Here only the four basic EAH names are mapped, the same for every host.
        /// </summary>
        private void SelectOpenDevice(string word)
        {
            switch (word)
            {
                case "EAH043A":
                    DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC043_16M4AI);
                    break;
                case "EAH050C":
                    DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC050_32MAI);
                    break;
                case "EAH070B":
                    DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC070_24MAI);
                    break;
                case "EAH070C":
                    DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC070_32MAA);
                    break;
            }
            // The device is assigned even when the name matched no case, so the project then takes
            // whichever PLC was selected before.
            if (ifparent.MDProj != null)
                ifparent.MDProj.PARAProj.NewDevice = ifparent.MDProj.Device = DeviceManager.GetPLCDeviceManager().SelectDevice;
        }
        /// <summary>
        /// Selects the PLC that goes with the HMI device the host names. The same name can map to a
        /// different PLC type depending on whether the host is SKTOOL; names that match no case leave
        /// the selected device unchanged.
        /// </summary>
        private void SelectHMIDevice(string word)
        {
            // Example: EAH043A selects GC043S_16M4AA for an SKTOOL host but GC043_16M4AI
            // otherwise. The SKH names are mapped only in the SKTOOL branch, and EAH070D only in
            // the other one. The caller, not this method, assigns the result to MDProj.
            if (App.SamDrawStartInfo.IsSKTOOL)
            {
                switch (word)
                {
                    case "EAH043A":
                    case "SKH043A":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC043S_16M4AA);
                        break;
                    case "EAH050C":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC050_32MAI);
                        break;
                    case "SKH070B":
                    case "SKH070C":
                    case "EAH070B":
                    case "EAH070C":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC070S_32MAA);
                        break;
                    case "EAH070BV25":
                    case "EAH070CV25":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC070S_32MAA_V2_5);
                        break;
                }
            }
            else
            {
                switch (word)
                {
                    case "EAH043A":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC043_16M4AI);
                        break;
                    case "EAH050C":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC050_32MAI);
                        break;
                    case "EAH070B":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC070_24MAI);
                        break;
                    case "EAH070C":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC070_32MAA);
                        break;
                    case "EAH070D":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC070_24MAA);
                        break;
                    case "EAH043AV25":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC043_16M4AI_V2_5);
                        break;
                    case "EAH050CV25":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC050_32MAI_V2_5);
                        break;
                    case "EAH070AV25":
                    case "EAH070BV25":
                    case "EAH070CV25":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC070_32MAA_V2_5);
                        break;
                    case "EAH070DV25":
                        DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(PLCType.GC070_24MAA_V2_5);
                        break;
                }
            }
        }
        /// <summary>
        /// The command goes out unframed, with no length or terminator. cmd.Length is used as the
        /// byte count, which matches the ANSI bytes of these ASCII codes; SAM4, for example, is
        /// four bytes. The debug line is written every time, but nothing is sent on a plain launch.
        /// </summary>
        public void Send(string cmd)
        {
            TempDebugger.WriteLineWithDate(string.Format("Pipe send {0}", cmd));
            if (App.SamDrawStartInfo != null)
            {
                int wb = 0;
                WriteFile(App.SamDrawStartInfo.HOPipe, cmd, cmd.Length, ref wb, IntPtr.Zero);
            }
        }
    }
}
