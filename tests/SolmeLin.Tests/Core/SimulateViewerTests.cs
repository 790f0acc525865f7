using System;
using System.Linq;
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
            // Y10 is octal: the ninth output
            viewer.Write(new ValueStore(values["Y10"], ValueModel.Types.Bit, ValueModel.Bases.INVALID, 0, 0), new byte[] { 1 });
            // D10.5 (bit 5 of -1234 = 0xFB2E is 1) and K4Y0 (16 bits from Y0 as a word)
            var d10b5 = new ValueStore(values["D10"], ValueModel.Types.Bit, ValueModel.Bases.INVALID, 0, 5);
            var k4y0 = new ValueStore(values["Y0"], ValueModel.Types.Word, ValueModel.Bases.INVALID, 0, 16);
            viewer.Update(new[] { d10, y0, indexed, d10b5, k4y0 });
            Assert.Equal((short)-1234, d10.Value);
            Assert.Equal((short)-1234, indexed.Value);
            Assert.Equal(1, y0.Value);
            Assert.Equal(1, d10b5.Value);
            Assert.Equal((short)0x0101, k4y0.Value);
        }

        [Fact]
        public void RowsAndTrendLinesFollowAModelChange()
        {
            var project = new ProjectModel(null, "P", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            ValueStore Store(string name, ValueModel.Types type)
                => project.ValueLine.AllocValueStore(project.ValueManager[name], type, ValueModel.Bases.INVALID, 0, 0);
            var table = project.Monitor.Children.Single();
            table.Add(new MonitorElement(table, Store("D10", ValueModel.Types.Word)));
            table.Add(new MonitorElement(table, Store("X100", ValueModel.Types.Bit)));
            // a row is read while the table's view (WPF) shows it; here row D10 shares its store with line D10, which is always read
            var line = project.ValueLine;
            foreach (var name in new[] { "D10", "D20" }) line.Children.Add(new ValueStory(line, Store(name, ValueModel.Types.Word)));
            line.Children.Add(new ValueStory(line, Store("X100", ValueModel.Types.Bit)));
            // Project Properties > model: FGs_16MR_A has no X100
            project.Device = DeviceManager.GetDeviceByType(PLCType.FGs_16MR_A);
            Assert.Equal(new[] { "D10" }, table.Children.Select(e => e.Name));
            Assert.Equal(new[] { "D10", "D20" }, line.Children.Select(s => s.Name));
            var viewer = new SimulateViewer(null);
            viewer.Write(table.Children[0].Store, BitConverter.GetBytes((short)321));
            viewer.Write(line.Children[1].Store, BitConverter.GetBytes((short)-7));
            // a round of the simulation
            viewer.Update(project.ValueManager.GetVisibleStores());
            Assert.Equal((short)321, table.Children[0].Value);
            Assert.Equal((short)-7, line.Children[1].Store.Value);
        }
    }
}
