using System;
using SolmeLin.Core.Models;
using SolmeLin.Core.Simulate;
using SolmeLin.Device;
using Xunit;

namespace SolmeLin.Tests.Core
{
    /// <summary>
    /// The simulation's viewer over the engine stand-in (libsimu.so beside the program).
    /// </summary>
    public class SimulateViewerTests
    {
        [Fact]
        public void ValueWrittenIntoTheSimulatorReachesTheStores()
        {
            var values = new ProjectModel(null, "P", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A)).ValueManager;
            var viewer = new SimulateViewer(null);
            var d10 = new ValueStore(values["D10"], ValueModel.Types.Word, ValueModel.Bases.INVALID, 0, 0);
            var y0 = new ValueStore(values["Y0"], ValueModel.Types.Bit, ValueModel.Bases.INVALID, 0, 0);
            // D5V0 with V0 = 5 is D10.
            var indexed = new ValueStore(values["D5"], ValueModel.Types.Word, ValueModel.Bases.V, 0, 0);
            viewer.Write(new ValueStore(values["V0"], ValueModel.Types.Word, ValueModel.Bases.INVALID, 0, 0), BitConverter.GetBytes((short)5));
            viewer.Write(d10, BitConverter.GetBytes((short)-1234));
            viewer.Write(y0, new byte[] { 1 });
            viewer.Update(new[] { d10, y0, indexed });
            Assert.Equal((short)-1234, d10.Value);
            Assert.Equal((short)-1234, indexed.Value);
            Assert.Equal(1, y0.Value);
        }
    }
}
