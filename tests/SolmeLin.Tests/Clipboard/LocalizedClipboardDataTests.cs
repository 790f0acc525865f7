using System.IO;
using System.Linq;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using SolmeLin.Global;
using SolmeLin.Shell.Models;
using Xunit;

namespace SolmeLin.Tests.Clipboard
{
    public class LocalizedClipboardDataTests
    {
        [Fact]
        public void CopiedUnitsArePastedIntoAnotherNetwork()
        {
            var project = new ProjectModel(null, "Demo", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            var source = project.MainDiagram.Children[0];
            var contact = LadderUnitModel.Parse(source, "LD X0");
            var move = LadderUnitModel.Parse(source, "MOV D0 D1");
            move.X = 3;
            move.Y = 1;
            var stream = new MemoryStream();
            new LocalizedClipboardData_Units(new[] { contact, move }, SelectStatus.MultiSelected, 0, 3, 0, 1).Save(new BinaryWriter(stream));

            // LocalizedClipboard.Paste reads the type, then the record loads into the target network.
            var reader = new BinaryReader(new MemoryStream(stream.ToArray()));
            // Reading the tag here leaves the reader where Load expects to start.
            Assert.Equal(LocalizedClipboardData.Types.Units, (LocalizedClipboardData.Types)reader.ReadInt32());
            // A new network other than the source one, so the check below shows that the units are
            // re-parented.
            var target = new LadderNetworkModel(project.MainDiagram, 1);
            var pasted = new LocalizedClipboardData_Units(target);
            pasted.Load(reader);

            Assert.Equal(new[] { "LD X0", "MOV D0 D1" }, pasted.Units.Select(u => u.ToString()));
            // Every pasted unit must belong to the target network, not to the network it was
            // copied from.
            Assert.All(pasted.Units, u => Assert.Same(target, u.Parent));
            Assert.Equal(new[] { 3, 1 }, new[] { pasted.Units[1].X, pasted.Units[1].Y });
            Assert.Equal(new[] { 0, 3, 0, 1 }, new[] { pasted.XStart, pasted.XEnd, pasted.YStart, pasted.YEnd });
            Assert.Equal(SelectStatus.MultiSelected, pasted.SelectionStatus);
            Assert.Equal(GlobalSetting.LadderXCapacity, pasted.LadderXCapacity);
            // Load must consume exactly the bytes Save wrote; reading too little or too much would
            // misalign whatever follows in the stream.
            Assert.Equal(stream.Length, reader.BaseStream.Position);
        }
    }
}
