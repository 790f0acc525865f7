using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Norrotor.Protocol;
using SolmeLin.Core.Models;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// The jobs the program runs on the PLC, each a sequence of commands on the current link.
    /// The link is opened on demand; callers end with AbortAll.
    /// </summary>
    public partial class CommunicationManager
    {
        #region Identity and state

        /// <summary>
        /// Communication test: reads the PLC's identity into PLCMessage.
        /// </summary>
        public bool IdentifyPLC()
        {
            var cmd = new CommunicationTestCommand();
            if (!CommunicationHandle(cmd)) return false;
            if (plcmessage == null) plcmessage = new PLCMessage(cmd);
            else plcmessage.Load(new PLCMessage(cmd));
            return true;
        }

        /// <summary>
        /// Run (true) or stop (false) the PLC's program.
        /// </summary>
        public bool SwitchRunStatus(bool isrun)
        {
            return CommunicationHandle(new SwitchPLCStatusCommand(isrun));
        }

        /// <summary>
        /// Checks a password with the PLC; funccode is one of CommunicationDataDefine.PASSWORD_*.
        /// A wrong password gives false with ErrorCode FGs_PASSWORD_ERR on the returned command.
        /// </summary>
        public bool CheckPassword(byte funccode, string password, out FGs_ERR_CODE errcode)
        {
            var cmd = new PasswordCheckCommand(funccode, password ?? string.Empty);
            bool ret = CommunicationHandle(cmd);
            errcode = cmd.ErrorCode;
            return ret;
        }

        /// <summary>
        /// Factory reset (code 0x18); the PLC is identified first when it has not been.
        /// </summary>
        public bool FactoryReset()
        {
            if (plcmessage == null && !IdentifyPLC()) return false;
            return CommunicationHandle(new PLCResetCommand(this));
        }

        #endregion

        #region Download / Upload

        /// <summary>
        /// Downloads the given files (FILE_EXE: compiled program, FILE_PROJECT: project file; a
        /// null file is skipped): the PLC is stopped, each file the PLC does not already hold
        /// (CRC check) goes as begin, data packages of DOWN_MAX_DATALEN bytes, end; then the
        /// finish frame. Afterwards the clock is written and the PLC started when the
        /// parameters ask for it. progress gets the bytes sent so far and the total.
        /// </summary>
        public CommuicationError Download(byte[] exe, byte[] pro, Action<long, long> progress = null)
        {
            if (plcmessage == null && !IdentifyPLC()) return CommuicationError.Fail_Comunication;
            if (!SwitchRunStatus(false)) return CommuicationError.Fail_Comunication;
            var files = new List<KeyValuePair<byte, byte[]>>();
            if (exe != null) files.Add(new KeyValuePair<byte, byte[]>(CommunicationDataDefine.FILE_EXE, exe));
            if (pro != null) files.Add(new KeyValuePair<byte, byte[]>(CommunicationDataDefine.FILE_PROJECT, pro));
            long total = files.Sum(f => (long)f.Value.Length), sent = 0;
            foreach (var file in files)
            {
                // The PLC answers OK only when it already holds this very file.
                if (!CommunicationHandle(new DownloadCRCCheckCommand(file.Key, file.Value), false, 0, 1))
                {
                    var error = DownloadFile(file.Key, file.Value, n => progress?.Invoke(sent + n, total));
                    if (error != CommuicationError.Success) return error;
                }
                sent += file.Value.Length;
                progress?.Invoke(sent, total);
            }
            if (!CommunicationHandle(new ALLFinishedCommand(this))) return CommuicationError.Fail_Operation;
            if (paracom.IsWriteRealTime) WriteRealTime();
            if (paracom.IsStopToRun) SwitchRunStatus(true);
            return CommuicationError.Success;
        }

        private CommuicationError DownloadFile(byte code, byte[] data, Action<long> progress)
        {
            ICommunicationCommand cmd = new DownloadTypeStart(code, data.Length, this);
            if (!CommunicationHandle(cmd)) return Failure(cmd);
            int size = DOWN_MAX_DATALEN;
            for (int id = 0; id * size < data.Length; id++)
            {
                byte[] package = data.Skip(id * size).Take(size).ToArray();
                cmd = new DownloadTypeData(id, package, code);
                if (!CommunicationHandle(cmd)) return Failure(cmd);
                progress?.Invoke((long)id * size + package.Length);
            }
            cmd = new DownloadTypeOver(code, this);
            return CommunicationHandle(cmd) ? CommuicationError.Success : Failure(cmd);
        }

        /// <summary>
        /// What a failed command means for the job: beyond capacity, refused, or no answer.
        /// </summary>
        private static CommuicationError Failure(ICommunicationCommand cmd)
        {
            if (!cmd.IsComplete) return CommuicationError.Fail_Comunication;
            return cmd.ErrorCode == FGs_ERR_CODE.FGs_BEYOND_ERR ? CommuicationError.Fail_Beyond : CommuicationError.Fail_Operation;
        }

        /// <summary>
        /// Uploads the file the PLC holds under code (FILE_PROJECT, FILE_EXE): begin (the reply
        /// gives the size), data packages by id until the size is reached, end. Null on failure.
        /// </summary>
        public byte[] Upload(byte code)
        {
            if (plcmessage == null && !IdentifyPLC()) return null;
            ICommunicationCommand cmd = new UploadTypeStart(code, this);
            if (!CommunicationHandle(cmd)) return null;
            // Reply data: file code, size u32.
            int size = BitConverter.ToInt32(cmd.ResponseCommand, 8);
            var data = new List<byte>(size);
            for (int id = 0; data.Count < size; id++)
            {
                cmd = new UploadTypeData(code, id);
                if (!CommunicationHandle(cmd)) return null;
                // Reply data: package id u16, then the bytes.
                byte[] reply = cmd.ResponseCommand;
                int len = reply[3] | (reply[4] << 8);
                if (len - 2 <= 9) return null;
                data.AddRange(reply.Skip(9).Take(len - 2 - 9));
            }
            if (!CommunicationHandle(new UploadTypeOver(code, this))) return null;
            return data.Take(size).ToArray();
        }

        /// <summary>
        /// Firmware update (IAP): the PLC is switched to its boot loader (0x10) and the link
        /// reopened, over TCP on the IAP port 9999; there the key frame (0x11: key, image size,
        /// PLC type), the image in packages of DOWN_MAX_DATALEN bytes (0x12, scrambled with their
        /// id) and the finish frame (0x13) go out. The link is closed afterwards.
        /// </summary>
        public CommuicationError IapDownload(byte[] bin)
        {
            if (plcmessage == null && !IdentifyPLC()) return CommuicationError.Fail_Comunication;
            ICommunicationCommand cmd = new SwitchToIAPCommand(this);
            if (!CommunicationHandle(cmd)) return Failure(cmd);
            AbortAll();
            mngnet.MTcp.IsOpenAsIap = true;
            try
            {
                cmd = new IAPDESKEYCommand(bin.Length, this);
                if (!CommunicationHandle(cmd, true)) return Failure(cmd);
                int size = DOWN_MAX_DATALEN;
                for (int id = 0; id * size < bin.Length; id++)
                {
                    cmd = new TransportBinCommand(id, bin.Skip(id * size).Take(size).ToArray());
                    if (!CommunicationHandle(cmd, true)) return Failure(cmd);
                }
                cmd = new BinFinishedCommand(this);
                return CommunicationHandle(cmd, true) ? CommuicationError.Success : Failure(cmd);
            }
            finally { AbortAll(); }
        }

        #endregion

        #region Registers

        /// <summary>
        /// Holding ranges of the project (start and length of M, D, S, CV, 32-bit CV low/high,
        /// u16 each, then whether they are kept at power-up) sent with code 0x08.
        /// </summary>
        public bool WriteHoldingSection(HoldingSectionParams para)
        {
            var data = new List<byte>();
            foreach (int v in new[] { para.MStartAddr, para.MLength, para.DStartAddr, para.DLength, para.SStartAddr, para.SLength,
                para.CVStartAddr, para.CVLength, para.CV32LStartAddr, para.CV32LLength, para.CV32HStartAddr, para.CV32HLength })
            {
                data.Add((byte)v);
                data.Add((byte)(v >> 8));
            }
            data.Add((byte)(para.NotClear ? 1 : 0));
            return CommunicationHandle(new HoldingSectionCommand(data.ToArray()));
        }

        /// <summary>
        /// Writes a value into the PLC from the given register on (data low byte first): a bit in
        /// the single bit/word frame, words in byte frames of at most 192 bytes, through the
        /// offset register when the register is V/Z indexed.
        /// </summary>
        public bool WriteValue(ValueStore vstore, byte[] data)
        {
            bool isbit = vstore.Type == ValueModel.Types.Bit || ValueModel.IOBases.Contains(vstore.Base)
                || vstore.Base == ValueModel.Bases.M || vstore.Base == ValueModel.Bases.S || vstore.Base == ValueModel.Bases.SM;
            if (isbit && !vstore.IsIntra)
            {
                byte[] state = { (byte)(data.Length > 0 && data[0] != 0 ? 1 : 0) };
                return CommunicationHandle(new BitWordWriteCommand(state, vstore));
            }
            for (int start = 0; start < data.Length;)
            {
                if (vstore.IsIntra)
                {
                    var cmd = new IntraWriteBytesCommand(data, vstore, start);
                    if (!CommunicationHandle(cmd)) return false;
                    start += cmd.DataCount;
                }
                else
                {
                    var cmd = new WriteBytesCommand(data, vstore, start);
                    if (!CommunicationHandle(cmd)) return false;
                    start += cmd.DataCount;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the store's value from the PLC into store.Value; false when no valid reply came.
        /// </summary>
        public bool ReadValue(ValueStore vstore)
        {
            var cmd = new ReadValueCommand(vstore);
            if (!CommunicationHandle(cmd)) return false;
            vstore.SetBytes(cmd.Data);
            return true;
        }

        /// <summary>
        /// Cancels the force on the register, or on its whole area when isall.
        /// </summary>
        public bool CancelForce(ValueStore vstore, bool isall)
        {
            return CommunicationHandle(new ForceCancelCommand(isall, vstore));
        }

        /// <summary>
        /// Sets the PLC's clock to the computer's.
        /// </summary>
        public bool WriteRealTime()
        {
            return CommunicationHandle(new WriteRealTimeCommand());
        }

        #endregion

        #region Monitor

        private volatile bool ismonitoring;

        /// <summary>The job running in the background: Monitor while monitoring, else None.</summary>
        public CommunicationType JobType
        {
            get { return ismonitoring ? CommunicationType.Monitor : CommunicationType.None; }
        }

        /// <summary>
        /// Monitor job: reads every store stores() gives, calls refreshed after each round and goes
        /// round again, until stores() gives null (monitoring stopped: true) or a read fails (the
        /// link is lost: false). The link is closed at the end.
        /// </summary>
        public bool Monitor(Func<IList<ValueStore>> stores, Action refreshed)
        {
            ismonitoring = true;
            try
            {
                for (IList<ValueStore> list; (list = stores()) != null; Thread.Sleep(MONITOR_INTERVAL))
                {
                    if (list.Any(s => !ReadValue(s))) return false;
                    refreshed?.Invoke();
                }
                return true;
            }
            finally
            {
                ismonitoring = false;
                AbortAll();
            }
        }

        /// <summary>Pause between two monitor rounds (ms).</summary>
        public const int MONITOR_INTERVAL = 100;

        #endregion

        #region Information

        /// <summary>
        /// Firmware version of the PLC (main, sub, modify, temporary); null on failure.
        /// </summary>
        public SolmeLin.Utility.Version ReadVersion()
        {
            var cmd = new F0F1F2VersionInfo();
            if (!CommunicationHandle(cmd)) return null;
            cmd.RecvReadStart();
            var version = new SolmeLin.Utility.Version
            {
                Ver_Main = cmd.RecvReadUShort(),
                Ver_Sub = cmd.RecvReadUShort(),
                Ver_Modify = cmd.RecvReadUShort(),
                Ver_Temporary = cmd.RecvReadUShort()
            };
            cmd.RecvReadEnd();
            return version;
        }

        /// <summary>
        /// The PLC's hard-fault log, oldest first; null on failure.
        /// </summary>
        public List<HardFaultMessage> ReadHardFault()
        {
            var cmd = new F0F1F2HardFaultInfo();
            if (!CommunicationHandle(cmd)) return null;
            var list = new List<HardFaultMessage>();
            cmd.RecvReadStart();
            // Each record is at least 104 bytes; the CRC ends the frame.
            while (cmd.ReadIndex + 104 <= cmd.RecvCount - 2)
                list.Add(HardFaultMessage.Load(cmd));
            cmd.RecvReadEnd();
            return list;
        }

        /// <summary>
        /// Sends the bytes as they are and returns what came back (null when nothing did).
        /// </summary>
        public byte[] SendRaw(byte[] frame)
        {
            var cmd = new DataSendCommand(frame);
            CommunicationHandle(cmd, false, 0, 1);
            return cmd.ResponseCommand;
        }

        #endregion
    }
}
