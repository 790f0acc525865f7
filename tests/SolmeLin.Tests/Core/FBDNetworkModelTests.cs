using System;
using System.IO;
using System.Linq;
using SolmeLin.Core.Models;
using Xunit;

namespace SolmeLin.Tests.Core
{
    public class FBDNetworkModelTests
    {
        [Fact]
        public void Network_LinksPinsByCell_AndRoundTripsThroughSave()
        {
            var diagram = new FBDDiagramModel(null);
            var network = diagram.Children[0];
            // AND covers two rows from (1,0). MOV is placed at column 3.
            var and = new FBDUnitModel(network, FBDUnitType.AND) { X = 1, Y = 0 };
            var mov = new FBDUnitModel(network, FBDUnitType.ListOfPT[(int)LadderUnitModel.Types.MOV]) { X = 3, Y = 0 };
            network.Add(and);
            network.Add(mov);
            network.AddV(new FBDVLineModel(network) { X = 0, Y = 0 });
            and.Children[0].Text = "M0";
            mov.Children[2].Text = "d10";
            mov.Children[3].Text = "X9";

            // AND inputs are on its left edge (column 0), rows 0 and 1; MOV's source S sits left on row 2.
            Assert.Same(and.Children[1], and.GetLinkLeft(0, 1));
            Assert.Null(and.GetLinkLeft(1, 1));
            Assert.Same(mov.Children[2], network.GetChild(3, 2).GetLinkLeft(2, 2));
            Assert.Same(mov.Children[3], mov.GetLinkRight(4, 2));
            Assert.Equal("D10", mov.Children[2].Text);                     // checked against MOV S and written canonically
            Assert.NotNull(mov.Children[3].Error);                          // X9 is not an output word
            // An OR at (1,1) overlaps the AND's second row, so it is refused.
            Assert.Throws<InvalidOperationException>(() => network.Add(new FBDUnitModel(network, FBDUnitType.OR) { X = 1, Y = 1 }));

            var stream = new MemoryStream();
            diagram.Save(new BinaryWriter(stream));
            stream.Position = 0;
            var copy = new FBDDiagramModel(null);
            copy.Load(new BinaryReader(stream));
            var n = copy.Children.Single();
            // After reload, MOV is found from row 1, which it covers as well.
            Assert.Equal("MOV", n.GetChild(3, 1).Type.Name);
            Assert.Equal(new[] { "D10", "X9" }, n.GetChild(3, 0).Children.Skip(2).Select(v => v.Text));
            Assert.NotNull(n.GetVLine(0, 0));
            Assert.Equal("M0", n.GetChild(1, 1).Children[0].Text);
        }

        [Fact]
        public void Insert_ShiftsUnitsAtOrAfterTheCut_AndReportsIt()
        {
            var network = new FBDDiagramModel(null).Children[0];
            var a = new FBDUnitModel(network, FBDUnitType.HLINE) { X = 0, Y = 0 };
            var b = new FBDUnitModel(network, FBDUnitType.HLINE) { X = 2, Y = 1 };
            network.Add(a);
            network.Add(b);
            FBDNetworkResizeEventArgs seen = null;
            network.SizeChanged += (s, e) => seen = e;

            // b sits at or past the cut and moves 3 columns right and 1 row down, from (2,1) to
            // (5,2). a is before the cut and stays.
            network.Insert(2, 1, 3, 1);

            Assert.Equal(Tuple.Create(0, 0), Tuple.Create(a.X, a.Y));
            Assert.Equal(Tuple.Create(5, 2), Tuple.Create(b.X, b.Y));
            Assert.Equal(FBDNetworkModel.DefaultWidth + 3, network.Width);
            Assert.Equal(3, seen.W);
        }
    }
}
