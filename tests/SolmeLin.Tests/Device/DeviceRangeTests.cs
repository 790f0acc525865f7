using SolmeLin.Core.Communication;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using Xunit;

namespace SolmeLin.Tests.Device
{
    public class DeviceRangeTests
    {
        private static ValueModel Value(string text)
        {
            // A bit format is enough, because only the address part is parsed.
            var value = new ValueModel(null, new ValueFormat("B", ValueModel.Types.Bit));
            Assert.Null(value.Assert(text));
            return value;
        }

        [Fact]
        public void ModelRangesAndTheRangeOfAnAddress()
        {
            var device = (PLCDevice)DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A);
            Assert.Equal(PLCType.FGs_32MT_A, device.Type);
            Assert.Equal(0, device.XRange.Start);
            // End is exclusive: offsets 0 to 127, the same count as Y177, which is 127 in octal.
            Assert.Equal(128, device.XRange.End);
            Assert.Same(device.XRange, device.GetRange(Value("X17")));
            Assert.Same(device.YRange, device.GetRange(Value("Y177")));
            Assert.Same(device.DRange, device.GetRange(ValueModel.Bases.D));
        }

        [Fact]
        public void OffsetsOf128AndMoreGoToTheExpansionRanges()
        {
            var device = (PLCDevice)DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A);
            var x = Value("X1000");
            // 1000 octal is 512, past 128, so the address goes to the expansion range.
            Assert.Equal(512, x.Offset);
            Assert.Same(device.EXRange, device.GetRange(x));
            Assert.True(device.GetRange(x).AssertValue((uint)x.Offset));
            Assert.Same(device.EYRange, device.GetRange(Value("Y200")));
            Assert.False(device.GetRange(Value("Y200")).AssertValue(128));
        }

        [Fact]
        public void AReportedModelWithoutADeviceResolvesButIsNotOffered()
        {
            int code = (int)EnumPLCType.FGm_64MR_A_AC_DA;
            // The model code is sent as two bytes, low byte first.
            var type = PLCMessage.GetPLCType(new[] { (byte)code, (byte)(code >> 8) });
            Assert.Equal("FGm_64MR_A_AC_DA", type.Name);
            // The type resolves by name but is not in PLCType.List, so it is never offered as a
            // choice.
            Assert.DoesNotContain(type, PLCType.List);
        }
    }
}
