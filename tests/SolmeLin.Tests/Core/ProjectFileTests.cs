using System.IO;
using System.Linq;
using SolmeLin.Core.Files;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using Xunit;

namespace SolmeLin.Tests.Core
{
    public class ProjectFileTests
    {
        [Fact]
        public void NewEditSaveReopenKeepsTheProgram()
        {
            // A fixed temp path is used. It is deleted only when every assert passes.
            string path = Path.Combine(Path.GetTempPath(), "solmelin-roundtrip.ssp");
            var project = new ProjectModel(null, "Demo", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            var network = project.MainDiagram.Children[0];
            var contact = LadderUnitModel.Parse(network, "LD X0");
            network.Add(contact);
            var move = LadderUnitModel.Parse(network, "MOV D0 D1");
            // A column other than 0 checks that X is saved.
            move.X = 9;
            network.Add(move);
            project.ValueManager["D0"].Comment = "speed";
            project.FuncBlocks.Add(new FuncBlockModel(project, "Scale", "int scale(int x) { return x * 2; }", false));
            project.Modbus.Children.Add(new ModbusModel(project.Modbus, "Slaves"));
            project.PARAProj.PARAHolding.DLength = 50;
            project.Save(path);

            // No device is given, so Load must restore it from the file.
            var reopened = new ProjectModel(null, "Other");
            reopened.Load(path);
            Assert.Equal("Demo", reopened.ProjName);
            Assert.Equal(PLCType.FGs_32MT_A, reopened.Device.Type);
            var units = reopened.MainDiagram.Children[0].Children.ToList();
            Assert.Equal(new[] { "LD X0", "MOV D0 D1" }, units.Select(u => u.InstName + " " + string.Join(" ", u.Children.Select(c => c.Text))));
            Assert.Equal(9, units[1].X);
            Assert.Equal("speed", reopened.ValueManager["D0"].Comment);
            Assert.Contains(reopened.FuncBlocks, f => f.Name == "Scale" && f.Code.Contains("x * 2"));
            Assert.Equal("Slaves", reopened.Modbus.Children.Single().Name);
            Assert.Equal(50, reopened.PARAProj.PARAHolding.DLength);
            File.Delete(path);
        }

        [Fact]
        public void TreeFolderLayoutTravelsInTheProjectFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "solmelin-folders.ssp");
            var project = new ProjectModel(null, "Demo");
            // As the project tree does: one folder header per folder, its path in the string pool.
            project.HeaderSaving += header =>
            {
                var root = (ProjectHeader_Version_2_2_46)header;
                var folder = FileFormat.AllocHeader(FileHeaderTypes.FolderHeader);
                FileFormat.AllocHeaderString(folder.Header, 0, "Demo/Programs/Sub/Motion");
                FileFormat.AllocHeaderString(folder.Header, 1, "pw12");
                // The folder count and pointer are set together. The loader reads dwFolderCount
                // entries from lpFolder.
                root.dwFolderCount = 1;
                root.lpFolder = folder.LPHeader;
            };
            project.Save(path);

            var reopened = new ProjectModel(null, "Other");
            reopened.Load(path);
            var loaded = (ProjectHeader_Version_2_2_46)reopened.LoadedHeader;
            Assert.Equal(1, loaded.dwFolderCount);
            var folderheader = (FolderHeader_Version_2_2_46)FileFormat.GetHeader(loaded.lpFolder, FileHeaderTypes.FolderHeader);
            Assert.Equal("Demo/Programs/Sub/Motion", FileFormat.GetString(folderheader.spPath));
            File.Delete(path);
        }

        [Fact]
        public void MonitorTablesAndValueTrendTravelInTheProjectFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "solmelin-monitor.ssp");
            var project = new ProjectModel(null, "Demo", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            ValueStore Store(string name, ValueModel.Types type, ValueModel.Bases intra = ValueModel.Bases.INVALID)
                => project.ValueLine.AllocValueStore(project.ValueManager[name], type, intra, 0, 0);
            var table = project.Monitor.Children.Single();
            table.Name = "Table";
            table.Add(new MonitorElement(table, Store("D10", ValueModel.Types.Word)));
            table.Add(new MonitorElement(table, Store("M0", ValueModel.Types.Bit)));
            table.Add(new MonitorElement(table, Store("X1000", ValueModel.Types.Bit)));
            var speeds = new MonitorTable(project.Monitor, "Speeds");
            speeds.Add(new MonitorElement(speeds, Store("D100", ValueModel.Types.DWord)));
            project.Monitor.Children.Add(speeds);
            var line = project.ValueLine;
            // D10 also gets a separate SHORT store for the trend, apart from its Word monitor row.
            line.Children.Add(new ValueStory(line, Store("D10", ValueModel.Types.SHORT)));
            // an indexed line (D11V0) is found again by its register, not by the indexed name
            line.Children.Add(new ValueStory(line, Store("D11", ValueModel.Types.SHORT, ValueModel.Bases.V)));
            project.Save(path);

            var reopened = new ProjectModel(null, "Other");
            reopened.Load(path);
            Assert.Equal(new[] { "Table", "Speeds" }, reopened.Monitor.Children.Select(t => t.Name));
            var elements = reopened.Monitor.Children.SelectMany(t => t.Children).Select(e => e.Store).ToList();
            Assert.Equal(new[] { "D10", "M0", "X1000", "D100" }, elements.Select(s => s.Parent.Name));
            Assert.Equal(new[] { ValueModel.Types.Word, ValueModel.Types.Bit, ValueModel.Types.Bit, ValueModel.Types.DWord }, elements.Select(s => s.Type).ToArray());
            // Stores are rebound to the reopened project's own values.
            Assert.Same(reopened.ValueManager["D100"], elements[3].Parent);
            var stories = reopened.ValueLine.Children;
            Assert.Equal(new[] { "D10", "D11" }, stories.Select(s => s.Store.Parent.Name));
            Assert.Equal(ValueModel.Bases.V, stories[1].Intra);
            Assert.Same(reopened.ValueManager["D11"], stories[1].Store.Parent);
            // a row and a line on X100, then a model without X100 (Project Properties): the project still opens, without them
            var x100 = reopened.ValueLine.AllocValueStore(reopened.ValueManager["X100"], ValueModel.Types.Bit, ValueModel.Bases.INVALID, 0, 0);
            reopened.Monitor.Children[0].Add(new MonitorElement(reopened.Monitor.Children[0], x100));
            // Adding a monitor row marks the project modified.
            Assert.True(reopened.IsModified);
            reopened.ValueLine.Children.Add(new ValueStory(reopened.ValueLine, x100));
            // Switching the model is what drops X100, not an error in the file.
            reopened.Device = DeviceManager.GetDeviceByType(PLCType.FGs_16MR_A);
            reopened.Save(path);
            reopened.Load(path);
            Assert.Equal(new[] { "D10", "M0", "X1000", "D100" }, reopened.Monitor.Children.SelectMany(t => t.Children).Select(e => e.Store.Parent.Name));
            Assert.Equal(new[] { "D10", "D11" }, reopened.ValueLine.Children.Select(s => s.Store.Parent.Name));
            File.Delete(path);
        }
    }
}
