/*
 * Builds small ladder projects from instruction text, compiles them through InstHelper and checks
 * the result. A null return from InstHelper.Compile counts as success and the test then expects a
 * non-empty binary at InstHelper.BinPath; a non-null string is the error text. CompilerHelper's
 * flags report flash overflow after a compile. BinPath and the generated C files are static and
 * shared between compiles, so the tests check that a failing compile leaves no binary from an
 * earlier good one.
 */
using System.IO;
using System.Linq;
using SolmeLin.Core.Generate;
using SolmeLin.Core.Helpers;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using Xunit;

namespace SolmeLin.Tests.Core
{
    /// <summary>
    /// Compiling a project with the arm-none-eabi toolchain against the stand-in runtime (stubs/PLCRuntime).
    /// </summary>
    public class CompileTests
    {
        private static ProjectModel NewProject()
        {
            // Each test builds a new project on the default device, so no units carry over between
            // tests.
            return new ProjectModel(null, "compile", PLCDevice.DefaultDevice);
        }

        private static LadderUnitModel Put(LadderNetworkModel network, int x, int y, string line)
        {
            // The unit is parsed against its network and given its grid column X and row Y before
            // it is added to that network.
            var unit = LadderUnitModel.Parse(network, line);
            unit.X = x;
            unit.Y = y;
            network.Add(unit);
            return unit;
        }

        [Fact]
        public void Compile_ContactCoilAndMove_ProducesBinary()
        {
            var project = NewProject();
            var main = project.MainDiagram;
            Put(main.Children[0], 0, 0, "LD X0");
            Put(main.Children[0], 1, 0, "OUT Y0");
            // AddN(1, null) adds a network at index 1, so the MOV sits in a network of its own
            // after the contact and coil.
            var move = main.AddN(1, null);
            Put(move, 0, 0, "MOV K5 D0");

            Assert.Null(InstHelper.Compile(project));
            Assert.True(new FileInfo(InstHelper.BinPath).Length > 0);
            Assert.False(CompilerHelper.IsFlashOverflowed);
        }

        [Fact]
        public void Compile_ProgramLargerThanFlash_ReportsOverflowBytes()
        {
            var project = NewProject();
            var main = project.MainDiagram;
            // Each of the 2000 networks holds one ADDF, which together make a program too large
            // for flash; i % 1000 keeps the operands in range, e.g. i = 1500 gives D1000, D3000
            // and D5000.
            for (int i = 0; i < 2000; i++)
                Put(main.AddN(i, null), 0, 0, string.Format("ADDF D{0} D{1} D{2}", i % 1000 * 2, i % 1000 * 2 + 2000, i % 1000 * 2 + 4000));

            string error = InstHelper.Compile(project);

            Assert.True(CompilerHelper.IsFlashOverflowed);
            Assert.True(CompilerHelper.FlashOverflowByte > 0);
            // The error text carries the overflow count followed by " bytes".
            Assert.Contains(CompilerHelper.FlashOverflowByte + " bytes", error);
            Assert.False(File.Exists(InstHelper.BinPath));
        }

        [Fact]
        public void Compile_GenerationOrCompileErrorAfterAGoodCompile_LeavesNoBinary()
        {
            var project = NewProject();
            var network = project.MainDiagram.Children[0];
            Put(network, 0, 0, "LD X0");
            Put(network, 1, 0, "OUT Y0");
            Assert.Null(InstHelper.Compile(project));
            // A source that fails to compile does not link the object of the good compile.
            var errors = InstHelper.Generate(project);
            // Appending text that is not C to the first generated source makes the next compile
            // fail.
            File.AppendAllText(InstHelper.CFiles.First(), "not C\n");
            Assert.NotNull(InstHelper.Compile(project, errors));
            Assert.False(File.Exists(InstHelper.BinPath));

            // A clean compile restores the binary; adding TRD, which generation rejects, must then
            // remove it again.
            Assert.Null(InstHelper.Compile(project));
            Put(network, 0, 1, "TRD D0");

            Assert.NotNull(InstHelper.Compile(project));
            Assert.False(File.Exists(InstHelper.BinPath));
        }

        [Fact]
        public void Generate_UnsupportedInstructionMissingLabelOrOutOfRange_PointsBackToTheUnit()
        {
            var project = NewProject();
            var network = project.MainDiagram.Children[0];
            var trd = Put(network, 0, 0, "TRD D0");
            var cj = Put(network, 0, 1, "CJ nowhere");
            var mov = Put(network, 0, 2, "MOV K1 D9000");

            var errors = InstHelper.Generate(project);

            // Errors are keyed by the unit, listed in placement order: TRD is unsupported, CJ
            // names a label that does not exist, and D9000 is out of range.
            Assert.Equal(new[] { trd, cj, mov }, errors.Select(e => e.Key.ProtoType));
            Assert.Equal("TRD D0", errors[0].Key.Inst.Text);
        }
    }
}
