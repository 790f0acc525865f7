using System.Linq;
using SolmeLin.Core.Communication;
using Xunit;

namespace SolmeLin.Tests.Communication
{
    /// <summary>
    /// The frame rules the jobs rest on: CRC, length field, exception reply, a short file's CRC frame.
    /// </summary>
    public class FrameRuleTests
    {
        private static byte[] OkReply(byte code, params byte[] data)
        {
            // Layout: F0 F1 F2, the length (low byte at [3], high at [4]), 0x60, the code, the
            // data, then 2 CRC bytes. The length counts the whole frame, so OkReply(0x8A, 1, 0) is
            // 11 bytes.
            byte[] frame = new byte[] { 0xF0, 0xF1, 0xF2, 0, 0, 0x60, code }.Concat(data).Concat(new byte[2]).ToArray();
            frame[3] = (byte)frame.Length;
            CRC16.WriteCRC(frame, 0, frame.Length - 2, frame, frame.Length - 2);
            return frame;
        }

        [Fact]
        public void CrcIsModbusLowByteFirst()
        {
            // The Modbus CRC of this frame is 0x0A84, written low byte first.
            Assert.Equal(new byte[] { 0x84, 0x0A }, CRC16.GetCRC(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x01 }));
            var cmd = new VersionCommand();
            byte[] reply = OkReply(0x8A, 1, 0);
            cmd.ResponseCommand = reply;
            Assert.True(cmd.IsSuccess);
            // Byte 7 is the first data byte. Flipping it keeps the length valid, so the reply is
            // complete but fails its CRC.
            reply[7] ^= 0xFF;
            cmd.ResponseCommand = reply;
            Assert.True(cmd.IsComplete);
            Assert.False(cmd.IsSuccess);
            Assert.Equal(FGs_ERR_CODE.FGs_CRC_ERR, cmd.ErrorCode);
        }

        [Fact]
        public void ReplyIsCompleteOnlyAtItsDeclaredLength()
        {
            var cmd = new VersionCommand();
            byte[] reply = OkReply(0x8A, 1, 2, 3);
            // One byte short of the declared length.
            cmd.ResponseCommand = reply.Take(reply.Length - 1).ToArray();
            Assert.False(cmd.IsComplete);
            cmd.ResponseCommand = reply;
            Assert.True(cmd.IsComplete && cmd.IsSuccess);
        }

        [Fact]
        public void BuiltFramesDeclareTheirWholeLengthAndEndWithTheirCrc()
        {
            byte[] data = { 1, 2, 3, 4, 5 };
            var package = new F0F1F2DownloadPackage(0x30, 7, data);
            Assert.Equal(package.SendData.Length, package.SendCount);
            // In a download package, the data starts at offset 9.
            Assert.Equal(data, package.SendData.Skip(9).Take(5));
            Assert.Equal(CRC16.GetCRC(package.SendData.Take(package.SendData.Length - 2).ToArray()), package.SendData.Skip(package.SendData.Length - 2));
            // A random key frame is always 26 bytes.
            Assert.Equal(26, new F0F1F2RandomKey(100, 1).SendCount);
        }

        [Fact]
        public void ExceptionReplyEndsTheCommandWithItsError()
        {
            // An exception reply is 7 bytes with no CRC: the length 7 at [3], the error at [5],
            // and the command byte 0x06 at [6].
            byte[] exc = { 0xF0, 0xF1, 0xF2, 0x07, 0x00, (byte)FGs_ERR_CODE.FGs_PASSWORD_ERR, 0x06 };
            var cmd = new PasswordCheckCommand(CommunicationDataDefine.PASSWORD_DOWNLOAD, "x");
            cmd.ResponseCommand = exc;
            Assert.True(cmd.IsComplete);
            Assert.False(cmd.IsSuccess);
            Assert.Equal(FGs_ERR_CODE.FGs_PASSWORD_ERR, cmd.ErrorCode);
            var f = new F0F1F2Password("x", 0x06);
            f.RecvAppend(exc, 0, exc.Length);
            Assert.True(f.IsException && f.IsComplete && f.IsFailed);
        }

        [Fact]
        public void ShortFilesCrcFrameIsWhole()
        {
            byte[] frame = new DownloadCRCCheckCommand(CommunicationDataDefine.FILE_EXE, new byte[] { 9, 8 }).GetCommand();
            // 19 bytes: the file's bytes are zero-padded to 4 at offset 13, and the CRC covers the
            // first 17.
            Assert.Equal(19, frame.Length);
            Assert.Equal(19, frame[3] | frame[4] << 8);
            Assert.Equal(new byte[] { 9, 8, 0, 0 }, frame.Skip(13).Take(4));
            Assert.Equal(CRC16.GetCRC(frame.Take(17).ToArray()), frame.Skip(17));
        }

        [Fact]
        public void IndexedWriteFrameAndItsThreeByteReply()
        {
            var info = new SolmeLin.Core.Models.ValueInfo(null, SolmeLin.Core.Models.ValueModel.Bases.D, 100, "D100", false);
            var store = new SolmeLin.Core.Models.ValueStore(info, SolmeLin.Core.Models.ValueModel.Types.Word, SolmeLin.Core.Models.ValueModel.Bases.V, 2, 0);
            var cmd = new IntraWriteBytesCommand(new byte[] { 1, 2, 3 }, store, 0);
            byte[] frame = cmd.GetCommand();
            Assert.Equal(10 + 4, frame.Length);
            // The data is sent as words with the high byte first, and an odd byte count is padded:
            // 1 2 3 goes out as 02 01 00 03.
            Assert.Equal(new byte[] { 2, 1, 0, 3 }, frame.Skip(8).Take(4));
            Assert.Equal(CRC16.GetCRC(frame.Take(12).ToArray()), frame.Skip(12));
            // The reply is 3 bytes (slave address, 0xFF, error code), so two bytes are not
            // complete yet.
            cmd.ResponseCommand = new byte[] { CommunicationDataDefine.SLAVE_ADDRESS, 0xFF };
            Assert.False(cmd.IsComplete);
            cmd.ResponseCommand = new byte[] { CommunicationDataDefine.SLAVE_ADDRESS, 0xFF, (byte)FGs_ERR_CODE.FGs_BEYOND_ERR };
            Assert.True(cmd.IsComplete);
            Assert.False(cmd.IsSuccess);
            Assert.Equal(FGs_ERR_CODE.FGs_BEYOND_ERR, cmd.ErrorCode);
        }
    }
}
