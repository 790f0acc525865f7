using System;
using System.Linq;
using System.Net;
using Norrotor.Protocol;
using SolmeLin.Core.Communication;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using StandIn;
using Xunit;

namespace SolmeLin.Tests.Communication
{
    /// <summary>
    /// Each job through CommunicationManager and the command classes, against the stand-in PLC
    /// listening on a free loopback port.
    /// </summary>
    public class CommunicationJobTests : IDisposable
    {
        private readonly PLCStandIn plc;
        private readonly CommunicationManager mng;

        public CommunicationJobTests()
        {
            plc = new PLCStandIn(0, 0).Start();
            mng = new CommunicationManager(null);
            mng.PARACom.PortType = PortTypes.ENET;
            mng.PARACom.IPAddress = IPAddress.Loopback;
            mng.PARACom.PortNumber = plc.Port;
            mng.PARACom.Timeout = 1000;
        }

        public void Dispose()
        {
            mng.AbortAll();
            plc.Stop();
        }

        private static ValueStore Store(ValueModel.Bases bas, int offset, ValueModel.Types type)
        {
            // INVALID as the index base gives a plain address with no index register, and the flag
            // is 0.
            return new ValueStore(new ValueInfo(null, bas, offset, bas.ToString() + offset, false), type, ValueModel.Bases.INVALID, 0, 0);
        }

        [Fact]
        public void LinkIdentifiesThePLC()
        {
            Assert.True(mng.Link());
            Assert.Equal(PLCType.FGs_32MT_A, mng.PLCMessage.PLCType);
            Assert.Equal(new byte[] { 1, 0 }, mng.PLCMessage.PLCTypeArray);
        }

        [Fact]
        public void LinkOverUdp()
        {
            mng.MNGNet.Protocol = NetProtocol.UDP;
            Assert.True(mng.Link());
            Assert.Same(mng.MNGNet.MUdp, mng.MNGNet.Current);
        }

        [Fact]
        public void RunAndStop()
        {
            Assert.True(mng.SwitchRunStatus(true));
            Assert.Equal(1, plc.RunState);
            Assert.True(mng.SwitchRunStatus(false));
            Assert.Equal(0, plc.RunState);
        }

        [Fact]
        public void PasswordCheck()
        {
            plc.DownloadPassword = "abc123";
            FGs_ERR_CODE err;
            Assert.True(mng.CheckPassword(CommunicationDataDefine.PASSWORD_DOWNLOAD, "abc123", out err));
            Assert.False(mng.CheckPassword(CommunicationDataDefine.PASSWORD_DOWNLOAD, "wrong", out err));
            Assert.Equal(FGs_ERR_CODE.FGs_PASSWORD_ERR, err);
        }

        [Fact]
        public void DownloadThenUploadGiveTheFilesBack()
        {
            // The byte patterns change with the index, so a dropped or misplaced package would
            // change the result.
            byte[] exe = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();
            byte[] pro = Enumerable.Range(0, 3000).Select(i => (byte)(i * 13 + 1)).ToArray();
            Assert.Equal(CommuicationError.Success, mng.Download(exe, pro));
            Assert.Equal(exe, plc.Files[CommunicationDataDefine.FILE_EXE]);
            Assert.Equal(pro, mng.Upload(CommunicationDataDefine.FILE_PROJECT));
        }

        [Fact]
        public void HoldingRanges()
        {
            var para = new HoldingSectionParams(null) { DStartAddr = 200, DLength = 300, NotClear = true };
            Assert.True(mng.WriteHoldingSection(para));
            // The holding block is 25 bytes. Bytes 4 and 5 hold DStartAddr with the low byte first
            // (200 gives C8 00), and byte 24 holds NotClear.
            Assert.Equal(25, plc.HoldingRanges.Length);
            Assert.Equal(200, plc.HoldingRanges[4] | plc.HoldingRanges[5] << 8);
            Assert.Equal(1, plc.HoldingRanges[24]);
        }

        [Fact]
        public void WriteBitWordAndBytes()
        {
            Assert.True(mng.WriteValue(Store(ValueModel.Bases.Y, 2, ValueModel.Types.Bit), new byte[] { 1 }));
            // Y2 is bit 2 of the word area that GetBitWordAddrType gives for Y.
            Assert.Equal(1, plc.Word(CommandHelper.GetBitWordAddrType(ValueModel.Bases.Y, 2).Value)[2]);
            Assert.True(mng.WriteValue(Store(ValueModel.Bases.D, 100, ValueModel.Types.Word), BitConverter.GetBytes((short)1234)));
            // D addresses land in area 0x07, one ushort per D.
            Assert.Equal(1234, plc.Word(0x07)[100]);
            // 300 bytes: more than one frame of six 32-byte fragments.
            byte[] data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            Assert.True(mng.WriteValue(Store(ValueModel.Bases.D, 10, ValueModel.Types.Word), data));
            // Words are stored low byte first, so bytes 0 and 1 make 0x0100.
            Assert.Equal(0x0100, plc.Word(0x07)[10]);
            // 300 bytes are 150 words, D10 to D159. The last holds bytes 298 and 299, which wrap
            // to 0x2A and 0x2B, giving 0x2B2A.
            Assert.Equal(299 << 8 & 0xFF00 | 298, plc.Word(0x07)[10 + 149]);
        }

        [Fact]
        public void IndexedWriteOverSeveralFrames()
        {
            // D10V0 with V0 = 5: 100 bytes go in two frames from D15 on.
            plc.Word(0x0D)[0] = 5;
            var store = new ValueStore(new ValueInfo(null, ValueModel.Bases.D, 10, "D10", false), ValueModel.Types.Word, ValueModel.Bases.V, 0, 0);
            byte[] data = Enumerable.Range(0, 100).Select(i => (byte)(i * 2 + 0x80)).ToArray();
            Assert.True(mng.WriteValue(store, data));
            // 100 bytes are 50 words, D15 to D64 (D10 plus V0 = 5), each low byte first.
            for (int i = 0; i < 50; i++)
                Assert.Equal(data[2 * i] | data[2 * i + 1] << 8, plc.Word(0x07)[15 + i]);
        }

        [Fact]
        public void WriteWhoseDataHoldsItsOwnCRC()
        {
            // 01 FF 01 07 03 14 00 has the CRC DC 7B, the high byte first of -9093.
            Assert.True(mng.WriteValue(Store(ValueModel.Bases.D, 20, ValueModel.Types.Word),
                new short[] { -9093, 1, 2 }.SelectMany(BitConverter.GetBytes).ToArray()));
            // As a ushort, -9093 is 0xDC7B. All three words must arrive even though the first data
            // bytes match the frame's CRC so far.
            Assert.Equal(new ushort[] { 0xDC7B, 1, 2 }, plc.Word(0x07).Skip(20).Take(3));
        }

        [Fact]
        public void MonitorReadsTheVisibleStoresUntilStopped()
        {
            plc.Word(0x07)[100] = 1234;
            // A DWord takes its low word from D200 and its high word from D201, giving 0x0123CDEF.
            plc.Word(0x07)[200] = 0xCDEF;
            plc.Word(0x07)[201] = 0x0123;
            plc.Word(0x03)[5] = 1;
            // Bit 5 of D10 is set (0x0020).
            plc.Word(0x07)[10] = 0x0020;
            // Area 0x03 holds M. With M1 and M5 set, K4M0 reads 0b100010, which is 0x22.
            plc.Word(0x03)[1] = 1;
            var values = new ProjectModel(null, "P", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A)).ValueManager;
            Func<string, ValueModel.Types, int, ValueStore> add = (name, type, flag) =>
            {
                var store = new ValueStore(values[name], type, ValueModel.Bases.INVALID, 0, flag) { VisualRefNum = 1 };
                values[name].Stores.Add(store);
                return store;
            };
            ValueStore d100 = add("D100", ValueModel.Types.Word, 0), d200 = add("D200", ValueModel.Types.DWord, 0), m5 = add("M5", ValueModel.Types.Bit, 0);
            // D10.5 (the word's bit 5) and K4M0 (16 bits from M0 as a word)
            ValueStore d10b5 = add("D10", ValueModel.Types.Bit, 5), k4m0 = add("M0", ValueModel.Types.Word, 16);
            ValueStore hidden = add("D300", ValueModel.Types.Word, 0);
            // A store with no visual reference is left out of GetVisibleStores, so it is never
            // read and its Value stays null.
            hidden.VisualRefNum = 0;
            int rounds = 0;
            // The first delegate gives each round's stores, and null ends the monitor; the second
            // counts finished rounds. So this runs two rounds.
            Assert.True(mng.Monitor(() => rounds < 2 ? values.GetVisibleStores() : null, () => rounds++));
            Assert.Equal((short)1234, d100.Value);
            Assert.Equal(0x0123CDEF, d200.Value);
            Assert.Equal(1, m5.Value);
            Assert.Equal(1, d10b5.Value);
            Assert.Equal((short)0x22, k4m0.Value);
            Assert.Null(hidden.Value);
            // The job type returns to None once monitoring ends.
            Assert.Equal(CommunicationType.None, mng.JobType);
        }

        [Fact]
        public void MonitorEndsWhenTheLinkIsLost()
        {
            var store = Store(ValueModel.Bases.D, 100, ValueModel.Types.Word);
            // A short timeout keeps the failed round brief.
            mng.PARACom.Timeout = 200;
            int rounds = 0;
            Assert.False(mng.Monitor(() =>
            {
                if (rounds == 1) plc.Stop();
                return new[] { store };
            }, () => rounds++));
            Assert.Equal(1, rounds);
            Assert.Equal(CommunicationType.None, mng.JobType);
        }

        [Fact]
        public void CancelForce()
        {
            // A force entry for area 0x07, address 5, that is D5.
            plc.Forced.Add(new System.Collections.Generic.KeyValuePair<byte, ushort>(0x07, 5));
            Assert.True(mng.CancelForce(Store(ValueModel.Bases.D, 5, ValueModel.Types.Word), false));
            Assert.Empty(plc.Forced);
        }

        [Fact]
        public void WriteClock()
        {
            Assert.True(mng.WriteRealTime());
            // RTC[0] holds the full year, not a two-digit one.
            Assert.Equal(DateTime.Now.Year, plc.RTC[0]);
        }

        [Fact]
        public void ReadVersion()
        {
            plc.Version = new ushort[] { 2, 3, 4, 0 };
            // The fourth version word is not part of the text.
            Assert.Equal("2.3.4", mng.ReadVersion().ToString());
        }

        [Fact]
        public void ReadHardFaultLog()
        {
            var log = mng.ReadHardFault();
            Assert.Single(log);
            Assert.Equal(plc.PLCType, log[0].DEV_MODEL);
            Assert.Equal(DateTime.Now.Year, log[0].YEAR);
        }

        [Fact]
        public void FactoryReset()
        {
            plc.Files[CommunicationDataDefine.FILE_EXE] = new byte[] { 1, 2, 3, 4 };
            Assert.True(mng.FactoryReset());
            Assert.Empty(plc.Files);
        }

        [Fact]
        public void RawSend()
        {
            byte[] reply = mng.SendRaw(new CommunicationTestCommand().GetCommand());
            // The test command's reply is 47 bytes, with the status at byte 5.
            Assert.Equal(47, reply.Length);
            Assert.Equal(CommunicationDataDefine.RESPONSE_OK, reply[5]);
        }

        [Fact]
        public void FpgaDownload()
        {
            // As IapDownloadDialog sends it: start, packages unscrambled with 2 (then scrambled by id), finish.
            byte[] image = Enumerable.Range(0, 2100).Select(i => (byte)(i * 3)).ToArray();
            Assert.True(mng.CommunicationHandle(new FPGAStartCommand((uint)image.Length)));
            // 2100 bytes give packages 0, 1 and 2, of 1024, 1024 and 52 bytes.
            for (int id = 0; id * 1024 < image.Length; id++)
            {
                byte[] part = image.Skip(id * 1024).Take(1024).ToArray();
                CommandHelper.Decrypt(2, part);
                Assert.True(mng.CommunicationHandle(new FPGADataCommand(id, part)));
            }
            Assert.True(mng.CommunicationHandle(new FPGAFinishCommand()));
            for (int id = 0; id * 1024 < image.Length; id++)
            {
                byte[] part = plc.FPGA.Skip(id * 1024).Take(1024).ToArray();
                // Encrypt with 2 must undo the Decrypt above, so each stored package comes back
                // equal to its slice of the image.
                CommandHelper.Encrypt(2, part);
                Assert.Equal(image.Skip(id * 1024).Take(1024), part);
            }
        }

        [Fact]
        public void BarCodeDownloadAndUploadBothForms()
        {
            foreach (bool ext in new[] { false, true })
            {
                // The code is 18 bytes, zero-padded; TrimEnd removes the padding before the
                // compare.
                byte[] code = new byte[18];
                System.Text.Encoding.ASCII.GetBytes(ext ? "MODULE7" : "AB12").CopyTo(code, 0);
                Assert.True(mng.CommunicationHandle(new DownloadIconCommand(code, ext)));
                var up = new UploadIconCommand(ext);
                Assert.True(mng.CommunicationHandle(up));
                Assert.Equal(ext ? "MODULE7" : "AB12", new string(up.GetIcon()).TrimEnd('\0'));
            }
        }

        [Fact]
        public void ExpansionModuleScan()
        {
            plc.AddModule(1, "EXP-A", 3);
            plc.AddModule(2, "EXP-B", 4);
            var number = new ModuleNumberCommand();
            Assert.True(mng.CommunicationHandle(number));
            Assert.Equal(2, number.Number);
            var info = new ModuleMessageCommand(1);
            Assert.True(mng.CommunicationHandle(info));
            // Index 1 is the second module added, EXP-B; its reported ID is 1, not the 2 it was
            // added with.
            Assert.Equal(1, info.ModuleInfo.ID);
            Assert.StartsWith("EXP-B", info.ModuleInfo.BarCode_String);
        }

        [Fact]
        public void FirmwareIapOverTcp()
        {
            // IAP goes to the fixed port 9999: wait while another run holds it.
            PLCStandIn iap = null;
            // Up to 50 tries, 200 ms apart, about 10 s in all.
            for (int i = 0; iap == null && i < 50; i++)
            {
                var p = new PLCStandIn(0, 9999);
                try { iap = p.Start(); }
                catch (System.Net.Sockets.SocketException) { p.Stop(); System.Threading.Thread.Sleep(200); }
            }
            Assert.NotNull(iap);
            try
            {
                mng.PARACom.PortNumber = iap.Port;
                byte[] bin = Enumerable.Range(0, 3000).Select(i => (byte)(i * 5)).ToArray();
                Assert.Equal(CommuicationError.Success, mng.IapDownload(bin));
                Assert.Equal(bin, iap.Firmware);
                // After the download, the TCP link is no longer open as IAP.
                Assert.False(mng.MNGNet.MTcp.IsOpenAsIap);
            }
            finally { iap.Stop(); }
        }

        [Fact]
        public void NoPLCListeningFailsTheLink()
        {
            plc.Stop();
            mng.PARACom.Timeout = 200;
            Assert.False(mng.Link());
            // With no listener, a single command fails as well as the link.
            Assert.False(mng.CommunicationHandle(new VersionCommand(), false, 0, 2));
        }
    }
}
