using System;
using System.IO;
using System.Linq;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using Xunit;

namespace SolmeLin.Tests.Core
{
    public class ProjectTreeRuleTests
    {
        [Fact]
        public void ElementInitializeTableTravelsInTheProjectFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "solmelin-eleinit.ssp");
            var project = new ProjectModel(null, "Demo", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            var speed = new ElementInitializeModel(project.ValueManager["D10"]) { SelectIndex = 1, ShowValue = "-70000" };
            var start = new ElementInitializeModel(project.ValueManager["M5"]) { ShowValue = "on" };
            project.ValueManager.EleInits.Add(speed);
            project.ValueManager.EleInits.Add(start);
            // A DWORD takes only integers. The rejected text leaves -70000 in place, as the saved
            // row shows.
            Assert.Throws<FormatException>(() => speed.ShowValue = "1.5");
            project.Save(path);

            // No device is given here, so the table can only come from the file.
            var reopened = new ProjectModel(null, "Other");
            reopened.Load(path);
            // "on" comes back as "ON", so boolean values are normalised.
            Assert.Equal(new[] { "D10 -70000 DWORD", "M5 ON BOOL" },
                reopened.ValueManager.EleInits.Select(e => string.Join(" ", e.ShowName, e.ShowValue, e.ShowTypes[e.SelectIndex])));
            // A value the new type cannot hold goes back to 0.
            reopened.ValueManager.EleInits[0].SelectIndex = 0;
            Assert.Equal("0", reopened.ValueManager.EleInits[0].ShowValue);
            File.Delete(path);
        }

        [Fact]
        public void OnlyCallmOfTheTreesParamsFunctionNumbersIsAnInstruction()
        {
            // The project tree gives "Create Parameters Function" to instructions 117, 123, 118 and 138.
            var listed = new[] { 117, 123, 118, 138 }.Select(i => LadderUnitModel.Formats[i]).Where(f => f.IsUsed);
            // Assert.Single fails if any other of the four numbers is also in use.
            Assert.Equal(LadderUnitModel.Types.CALLM, Assert.Single(listed).Type);
        }
    }
}
