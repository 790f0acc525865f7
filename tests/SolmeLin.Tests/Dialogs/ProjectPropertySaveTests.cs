using System.IO;
using System.Linq;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using Xunit;

namespace SolmeLin.Tests.Dialogs
{
    public class ProjectPropertySaveTests
    {
        /// <summary>
        /// As ProjectPropertyDialog does: the widgets edit a copy, Ensure loads the copy into the
        /// project, and the project file keeps it.
        /// </summary>
        [Fact]
        public void EditedCopyReachesTheProjectFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "solmelin-properties.ssp");
            var project = new ProjectModel(null, "P", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            var copy = project.PARAProj.Clone(project);
            copy.PARACom485.ComType = CommunicationInterfaceParams.ComTypes.Master;
            copy.PARACom485.BaudRateIndex = 5;
            copy.PARACom485.Timeout = 500;
            copy.PARAOther.WDG_Time = 1000;
            copy.PARAExpansion.UseExpansionModule = true;
            copy.PARAExpansion.Children[0].ModuleType = ExpansionUnitModuleParams.FormatList.First();
            copy.PARAExpansion.Children[0].IsEnabled = true;
            copy.PARAExpansion.ExistCount = 1;
            copy.PARAHolding.NotClear = true;
            copy.PARAHolding.DLength = 2000;
            copy.PARAFilter.FilterTimeIndex_Whole = 3;
            copy.PARAAIO.AIs[0].Digit1 = 4000;
            Assert.NotEqual(500, project.PARAProj.PARACom485.Timeout);

            // Load is the step that carries the copy into the project. Without it the file would
            // hold the old values.
            project.PARAProj.Load(copy);
            project.Save(path);
            var reopened = new ProjectModel(null, "Q");
            reopened.Load(path);
            var para = reopened.PARAProj;
            Assert.Equal(CommunicationInterfaceParams.ComTypes.Master, para.PARACom485.ComType);
            Assert.Equal(5, para.PARACom485.BaudRateIndex);
            Assert.Equal(500, para.PARACom485.Timeout);
            Assert.Equal(1000, para.PARAOther.WDG_Time);
            Assert.True(para.PARAExpansion.UseExpansionModule);
            Assert.Equal(1, para.PARAExpansion.ExistCount);
            // The module type is compared by its Type.
            Assert.Equal(ExpansionUnitModuleParams.FormatList.First().Type, para.PARAExpansion.Children[0].ModuleType.Type);
            Assert.True(para.PARAHolding.NotClear);
            Assert.Equal(2000, para.PARAHolding.DLength);
            Assert.Equal(3, para.PARAFilter.FilterTimeIndex_Whole);
            Assert.Equal(4000, para.PARAAIO.AIs[0].Digit1);
            File.Delete(path);
        }
    }
}
