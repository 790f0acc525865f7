using System.Linq;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using Xunit;

namespace SolmeLin.Tests.Windows
{
    public class ProjectCompareTests
    {
        private static ProjectModel Project(string move, string code, string slave)
        {
            var project = new ProjectModel(null, "P", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            var network = project.MainDiagram.Children[0];
            network.Add(LadderUnitModel.Parse(network, move));
            project.FuncBlocks.Add(new FuncBlockModel(project, "FB", code, false));
            var modbus = new ModbusModel(project.Modbus, "T");
            modbus.Children.Add(new ModbusItem(modbus) { SlaveID = "1" });
            modbus.Children.Add(new ModbusItem(modbus) { SlaveID = slave });
            project.Modbus.Children.Add(modbus);
            return project;
        }

        [Fact]
        public void DifferencesBecomePairs()
        {
            // The two projects differ in the MOV destination, the second code line and the second
            // slave ID.
            var a = Project("MOV D0 D1", "int a;\nint b;\n", "2");
            var b = Project("MOV D0 D2", "int a;\nint c;\n", "3");
            var ladder = ProjectCompare.Ladders(a, b).Single();
            Assert.Equal(a.MainDiagram, ladder.Diagram);
            Assert.Equal(0, ladder.NetStart);
            var text = ProjectCompare.Texts(a, b).Single();
            // Line1 is 1 for the second line. Start is the character offset of that line: 7 for
            // "int a;\n".
            Assert.Equal(1, text.Line1);
            Assert.Equal("int a;\n".Length, text.Start);
            var modbus = ProjectCompare.Modbus(a, b).Single();
            // Modbus Start is 1 because the first row is equal in both projects.
            Assert.Equal(1, modbus.Start);
            Assert.Equal(CompareModbusPair.DiffFlags.SlaveID, modbus.DiffFlag);
        }

        [Fact]
        public void EqualProjectsGiveNoPairs()
        {
            // Equal projects must give no pairs from any comparer, parameters included.
            var a = Project("MOV D0 D1", "int a;", "2");
            var b = Project("MOV D0 D1", "int a;", "2");
            Assert.Empty(ProjectCompare.Ladders(a, b));
            Assert.Empty(ProjectCompare.Texts(a, b));
            Assert.Empty(ProjectCompare.Modbus(a, b));
            Assert.Empty(ProjectCompare.Params(a, b));
        }
    }
}
