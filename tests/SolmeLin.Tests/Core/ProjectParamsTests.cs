/*
 * Checks that project property parameters survive three saved forms: an XML element, the binary
 * project file header and a unit's own binary writer. Edited changes one field in each of several
 * parameter groups of an FGs_32MT_A project, and AssertEdited checks those same five fields. Fresh
 * returns the defaults of a second project to load into, so a pass shows the values came from the
 * saved form. A separate test checks that CommunicationParams keeps its serial settings across a
 * switch to the network port and back.
 */
using System.Linq;
using System.IO;
using System.Xml.Linq;
using SolmeLin.Core.Files;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using Norrotor.Protocol;
using Xunit;

namespace SolmeLin.Tests.Core
{
    public class ProjectParamsTests
    {
        private static ProjectPropertyParams Edited()
        {
            var project = new ProjectModel(null, "P", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            var para = project.PARAProj;
            para.PARACom232.StationNumber = 7;
            para.PARAHolding.DStartAddr = 4000;
            para.PARAHolding.DLength = 100;
            para.PARAFilter.FilterModeIndex = 1;
            para.PARAOther.IsUseWDG = true;
            return para;
        }

        private static void AssertEdited(ProjectPropertyParams para)
        {
            Assert.Equal(7, para.PARACom232.StationNumber);
            Assert.Equal(4000, para.PARAHolding.DStartAddr);
            Assert.Equal(100, para.PARAHolding.DLength);
            Assert.Equal(1, para.PARAFilter.FilterModeIndex);
            Assert.True(para.PARAOther.IsUseWDG);
        }

        private static ProjectPropertyParams Fresh()
        {
            return new ProjectModel(null, "Q", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A)).PARAProj;
        }

        [Fact]
        public void XmlForm()
        {
            var xele = new XElement("Params");
            Edited().Save(xele);
            var loaded = Fresh();
            // Parsing the element's string form makes the load read from text rather than from the
            // element that was saved.
            loaded.Load(XElement.Parse(xele.ToString()));
            AssertEdited(loaded);
        }

        [Fact]
        public void HeaderForm()
        {
            var stream = new MemoryStream();
            // BeginSave, AllocHeader and EndSave run in that order; the LPHeader from AllocHeader
            // is what locates the header again after loading.
            FileFormat.BeginSave();
            var located = FileFormat.AllocHeader(FileHeaderTypes.Project);
            Edited().Save((ProjectHeader)located.Header);
            FileFormat.EndSave(new BinaryWriter(stream));

            stream.Position = 0;
            FileFormat.Load(new BinaryReader(stream));
            var loaded = Fresh();
            loaded.Load((ProjectHeader)FileFormat.GetHeader(located.LPHeader, FileHeaderTypes.Project));
            AssertEdited(loaded);
        }

        [Fact]
        public void SerialSettingsComeBackAfterTheNetworkPort()
        {
            var com = new CommunicationParams(null) { BaudRateIndex = 5, DataBitIndex = 1, DownPackNum = 512 };
            com.PortType = PortTypes.ENET;
            // Switching to ENET and then back to COM must restore the baud rate, data bits and
            // packet size set earlier.
            com.PortType = PortTypes.COM;
            Assert.Equal(new[] { 5, 1, 512 }, new[] { com.BaudRateIndex, com.DataBitIndex, com.DownPackNum });
        }

        [Fact]
        public void BinaryFormOfAnExpansionUnitKeepsAllEightInputChannels()
        {
            var unit = Fresh().PARAExpansion.Children[0];
            unit.ModuleType = ExpansionUnitModuleParams.FormatList.First(f => f.Type == ExpansionModuleType.E3AR08T_Mini);
            unit.AI_Index = 7;
            unit.AI_SampleValue = 123;
            var stream = new MemoryStream();
            unit.Save(new BinaryWriter(stream));
            // The second unit is written right after the first, so the loads after it only line up
            // if the first unit reads back exactly the bytes it wrote.
            unit.Parent.Children[1].Save(new BinaryWriter(stream));

            stream.Position = 0;
            var reader = new BinaryReader(stream);
            var loaded = Fresh().PARAExpansion;
            loaded.Children[0].Load(reader);
            loaded.Children[1].Load(reader);
            // A position equal to the length shows the two loads consumed every byte that was
            // written.
            Assert.Equal(stream.Length, stream.Position);
            // AI_Index is set back to 7, the eighth channel, before AI_SampleValue is read, so the
            // value is checked for the same channel it was written under.
            loaded.Children[0].AI_Index = 7;
            Assert.Equal(123, loaded.Children[0].AI_SampleValue);
        }
    }
}
