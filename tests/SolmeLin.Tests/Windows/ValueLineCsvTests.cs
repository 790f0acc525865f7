using System.IO;
using System.Linq;
using SolmeLin.Core.Helpers;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using SolmeLin.Shell;
using Xunit;

namespace SolmeLin.Tests.Windows
{
    public class ValueLineCsvTests
    {
        [Fact]
        public void ExportedLinesImportUnchanged()
        {
            // A fixed temp file name means two runs at the same time would share this file.
            string path = Path.Combine(Path.GetTempPath(), "solmelin-valueline.csv");
            var info = new CSVValueInfo(8, 100, 0, 0, 0, 2);
            CSVFileHelper.ExportValueLine(path, new ICSVValueLine[] {
                new CSVValueLineF(info, new uint[] { 0, 250 }, new float[] { 1.5f, -0.1f }),
                new CSVValueLineI(info, new uint[] { 10 }, new int[] { -7 }) });
            var lines = CSVFileHelper.ImportValueLine(path);
            var f = (ICSVValueLineF)lines[0];
            var i = (ICSVValueLineI)lines[1];
            Assert.Equal(new uint[] { 0, 250 }, f.Times);
            // Exact equality on -0.1f holds only if the float's text form reads back to the same
            // bits.
            Assert.Equal(new[] { 1.5f, -0.1f }, f.Values);
            // The 100 passed as the second CSVValueInfo argument must come back as Offset.
            Assert.Equal(100, f.ValueInfo.Offset);
            Assert.Equal(new[] { -7 }, i.Values);
            File.Delete(path);
        }

        [Fact]
        public void PointOutsideALineIsRejected()
        {
            string path = Path.Combine(Path.GetTempPath(), "solmelin-bad.csv");
            // The file holds only a bare point row, with no line before it, and import must throw.
            File.WriteAllText(path, "10,5\n");
            Assert.Throws<System.FormatException>(() => CSVFileHelper.ImportValueLine(path));
            File.Delete(path);
        }

        [Fact]
        public void SamplingFillsTheStoryAndWidensTheAxes()
        {
            var project = new ProjectModel(null, "Demo", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            var line = new ValueLineModel(project);
            var vinfo = project.ValueManager["D0"];
            var story = new ValueStory(line, line.AllocValueStore(vinfo, ValueModel.Types.SHORT, ValueModel.Bases.INVALID, 0, 0));
            line.Children.Add(story);
            story.IsShowed = true;
            line.WriteInit();
            story.Store.Value = 300;
            line.WriteNext();
            story.Store.Value = -300;
            line.WriteNext();
            IGridPenningSource axes = line;
            Assert.Equal(2, story.Count);
            // The Y axis spans -511 to 511 (-511 + 1022), which covers both samples of 300 and
            // -300.
            Assert.Equal(-511, axes.YStart);
            Assert.Equal(1022, axes.YLength);
            Assert.Equal(0, axes.XStart);
            Assert.Equal(30000, axes.XLength);
        }
    }
}
