using System.IO;
using SolmeLin.Shell.Models;
using SolmeLin.Threads;
using SolmeLin.Utility;
using Xunit;

namespace SolmeLin.Tests.Threads
{
    public class AppInteractionMessageTests
    {
        // Writes a message into a pipe-sized buffer and reads back the bytes written, as
        // AppInteractionManager.Post and ReadMessage do.
        private static AppInteractionMessage RoundTrip(AppInteractionMessage msg)
        {
            // 10000 bytes is far more than any message written here.
            var data = new byte[10000];
            int len = 0;
            msg.WriteData(data, ref len);
            // len enters as the number of bytes written, and reading must stay inside it.
            return AppInteractionMessage.ReadData(data, ref len);
        }

        [Fact]
        public void ModbusTablesCrossToAnotherInstance()
        {
            var request = new ModbusInteractionTable(new[] {
                new ModbusInteractionItem(1, 0x10, 40100, 2, ModbusInteractionItem.ConvertToAddress("D10"), new byte[] { 1, 2, 3, 4 }) });
            var reply = new ModbusReturnTable(1, new[] { new ModbusReturnItem(0x03, 40020, 1, new byte[] { 0x34, 0x12 }) });
            // The master id is just below int.MaxValue, so it fits in the int the arguments come
            // back as.
            uint master = 0x7ffffff1;

            var sent = RoundTrip(new AppInteractionMessage(master, AppInteractionMessage.Types.Simu_WriteModbus, master, 1, request));
            var back = RoundTrip(new AppInteractionMessage(5, AppInteractionMessage.Types.Simu_ReturnModbus, master, 1, 5u, 0, reply));

            Assert.Equal(AppInteractionMessage.Types.Simu_WriteModbus, sent.Type);
            // Arguments come back boxed as int; casting through int restores the uint.
            Assert.Equal(master, (uint)(int)sent.Args[0]);
            var item = ((ModbusInteractionTable)sent.Args[2]).Items[0];
            // "D10" maps to master address 40010, just as 40020 maps back to "D20" below.
            Assert.Equal(new object[] { (byte)1, (byte)0x10, 40100, 2, 40010 }, new object[] { item.SlaveID, item.HandleCode, item.SlaveAddress, item.SlaveLength, item.MasterAddress });
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, item.Datas);
            Assert.Equal(5u, (uint)(int)back.Args[2]);
            var ritem = ((ModbusReturnTable)back.Args[4]).Items[0];
            Assert.Equal("D20", ModbusInteractionItem.ConvertToName(ritem.MasterAddress));
            Assert.Equal(new byte[] { 0x34, 0x12 }, ritem.Datas);
        }

        [Fact]
        public void IdSummaryAndAppInfoKeepIdsAndAChineseProjectName()
        {
            var com = new AppInteractionInfo.COMInfo(0, AppInteractionInfo.COMInfo.Types.Simulate_Inner, AppInteractionInfo.COMInfo.Usages.Modbus_Slave, "", 2, 1, 0, 0, 100);
            // A Chinese project name checks that non-ASCII text survives the round trip.
            var info = new AppInteractionInfo(0x40000001, new Version { Ver_Main = 1, Ver_Sub = 2, Ver_Modify = 3 }, "搅拌机工程",
                LadderModes.PLC, com, com, new byte[4]);

            // 0x7fffffff is the largest id that still fits in an int.
            var summary = RoundTrip(new AppInteractionMessage(9, AppInteractionMessage.Types.PostAppIDSummaries, 9u, new uint[] { 3, 0x7fffffff }, 3u, 0x7fffffffu));
            var got = (AppInteractionInfo)RoundTrip(new AppInteractionMessage(3, AppInteractionMessage.Types.SendAppInfo, info)).Args[0];

            Assert.Equal(new uint[] { 3, 0x7fffffff }, (uint[])summary.Args[1]);
            Assert.Equal(0x7fffffffu, (uint)(int)summary.Args[3]);
            Assert.Equal("搅拌机工程", got.ProjName);
            Assert.Equal(0x40000001u, got.AppID);
            Assert.Equal(LadderModes.PLC, got.LadderMode);
            Assert.Equal(AppInteractionInfo.COMInfo.Usages.Modbus_Slave, got.COM485.Usage);
            Assert.Equal(100, got.COM232.Timeout);
        }

        [Fact]
        public void LengthBeyondTheBytesReceivedIsRejected()
        {
            var data = new byte[10000];
            int len = 0;
            new AppInteractionMessage(1, AppInteractionMessage.Types.Simu_WriteCOM, 1u, 0, new byte[] { 1, 2, 3 }).WriteData(data, ref len);
            // The byte string's length field (after its TYPE_BYTES tag) claims more than was received,
            // though the buffer holds that much.
            data[len - 1 - 3 - 4] = 40;
            // 40 exceeds the 3 payload bytes but still fits in the 10000-byte buffer.
            Assert.Throws<InvalidDataException>(() => AppInteractionMessage.ReadData(data, ref len));
        }
    }
}
