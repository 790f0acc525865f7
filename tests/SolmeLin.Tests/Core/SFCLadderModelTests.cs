using System.IO;
using System.Linq;
using SolmeLin.Core.Models;
using Xunit;

namespace SolmeLin.Tests.Core
{
    public class SFCLadderModelTests
    {
        /// <summary>
        /// -1 stands for "no error", through the null fallback below.
        /// </summary>
        [Theory]
        [InlineData("X0&!(M1|M2)", -1)]
        [InlineData("X0&&X1", 3)]       // second '&' where an operand is due
        [InlineData("(X0|M1", 0)]       // unclosed parenthesis, reported at '('
        [InlineData("X0&X8", 3)]        // X addresses are octal
        [InlineData("X0 M1", 3)]        // two operands without an operator
        public void Expression_ReportsFirstErrorPosition(string text, int index)
        {
            // Error is null for valid text. Index is the zero-based character position: "X0&&X1"
            // gives 3 for the second '&'.
            var error = new SFCExprModel(text).Error;
            Assert.Equal(index, error?.Index ?? -1);
        }

        [Fact]
        public void Check_MarksBadUnits_AndUnitsSurviveSaveLoad()
        {
            var sfc = new SFCLadderModel(null);
            var s0 = new SFCUnitModel(sfc, SFCUnitModel.Types.InitialStep, "S0");
            var t0 = new SFCTransformModel(sfc, "X0&&X1") { Y = 1 };
            var s1 = new SFCUnitModel(sfc, SFCUnitModel.Types.Step, "S0") { Y = 2 };
            var jump = new SFCUnitModel(sfc, SFCUnitModel.Types.Jump, "S9") { Y = 3 };
            sfc.Add(new[] { s0, t0, s1, jump });

            var bad = sfc.Check();

            // Check returns every bad unit in order. s1 is included because it repeats the name
            // S0.
            Assert.Equal(new SFCUnitModel[] { s0, t0, s1, jump }, bad);
            Assert.Equal(SFCUnitModel.Status.ERROR, s0.CheckStatus);           // S0 twice
            Assert.Equal(SFCUnitModel.Status.ERROR, t0.CheckStatus);           // bad expression
            Assert.Equal(SFCUnitModel.Status.ERROR, jump.CheckStatus);         // no step S9
            // The new step lands on row 1, which t0 already holds, and is refused.
            Assert.Throws<System.InvalidOperationException>(() => sfc.Add(new[] { new SFCUnitModel(sfc, SFCUnitModel.Types.Step, "S3") { Y = 1 } }));

            var stream = new MemoryStream();
            sfc.Save(new BinaryWriter(stream));
            stream.Position = 0;
            var copy = new SFCLadderModel(null);
            copy.Load(new BinaryReader(stream));
            // GetChild takes column then row, so (0, 1) is t0's place.
            var t = Assert.IsType<SFCTransformModel>(copy.GetChild(0, 1));
            // A bad expression is kept through Save and Load with its error position.
            Assert.Equal(3, t.Expr.Error.Index);
            // A jump keeps its target name even when no such step exists.
            Assert.Equal("S9", copy.GetChild(0, 3).Name);
        }
    }
}
