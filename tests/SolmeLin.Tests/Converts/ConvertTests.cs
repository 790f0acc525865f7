using System.Linq;
using SolmeLin.Core.Models;
using SolmeLin.Core.Models.Converts;
using SolmeLin.Core.Models.Converts.Delta;
using SolmeLin.Core.Models.Converts.FP;
using SolmeLin.Core.Models.Converts.KVS;
using SolmeLin.Core.Models.Converts.Step7;
using SolmeLin.Core.Models.Converts.XD;
using SolmeLin.Device;
using SolmeLin.Global;
using SolmeLin.Utility.Files.Delta;
using SolmeLin.Utility.Files.FP;
using SolmeLin.Utility.Files.KVS;
using SolmeLin.Utility.Files.Step7;
using SolmeLin.Utility.Files.XD;
using Xunit;

namespace SolmeLin.Tests.Converts
{
    public class ConvertTests
    {
        private static ProjectModel NewProject()
        {
            return new ProjectModel(null, "Demo", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
        }

        private static LadderUnitModel At(LadderNetworkModel net, int x, int y)
        {
            return net.Children.First(u => u.X == x && u.Y == y && u.Type != LadderUnitModel.Types.HLine);
        }

        [Fact]
        public void KVSModuleBecomesDiagramWithRemappedValues()
        {
            KVSProject origin = KVSListingReader.Parse(new[]
            {
                "MODULE Main CYCLE",
                "COMMENT start motor",
                "ROW LD R000|-|-|-|-|-|-|-|-|OUT R500",
                "ROW LD R001|-|-|-|-|-|-|-|-|SET MR100",
                "ROW |||||||||END",
                "VALUE R000 start button",
            }, KVSPLCType.Items[0]);
            var convert = new KVSConvertProject(origin);
            convert.AutoCreateValue();
            var project = NewProject();
            KVSConvertDiagram dia = convert.Modules[0].Diagrams.Single();
            dia.Target = project.MainDiagram;
            dia.Convert();
            LadderNetworkModel net = project.MainDiagram.Children.Last();
            Assert.Contains("start motor", net.Description);
            Assert.Equal("LD X0", At(net, 0, 0).ToString());
            Assert.Equal("LD X1", At(net, 0, 1).ToString());
            Assert.Equal("OUT Y0", net.Children.Single(u => u.Type == LadderUnitModel.Types.OUT).ToString());
            Assert.Equal(LadderUnitModel.Types.SET, net.Children.Single(u => u.Y == 1 && u.X == GlobalSetting.LadderXCapacity - 1).Type);
            Assert.Equal("start button", convert.Remaps.SelectMany(r => r.Items).First().Comment);
        }

        [Fact]
        public void XDLadderBecomesNetworksWithLineComment()
        {
            XDProject origin = XDListingReader.Parse(new[]
            {
                "LADDER Main",
                "COMMENT first",
                "ROW LD X0|-|-|-|-|-|-|-|-|OUT Y0",
                "ROW LD M10|-|-|-|-|-|-|-|-|MOV K5 D100",
            });
            var convert = new XDConvertProject(origin);
            var project = NewProject();
            XDConvertDiagram dia = convert.Diagrams.Single();
            dia.Target = project.MainDiagram;
            dia.Convert();
            LadderNetworkModel net = project.MainDiagram.Children[0];
            Assert.Equal("first", convert.Diagrams[0].Children[0].Comment);
            Assert.Equal(LadderUnitModel.Types.LD, At(net, 0, 0).Type);
            Assert.Equal("D100", net.Children.Single(u => u.Type == LadderUnitModel.Types.MOV).Children[1].Text);
            Assert.Equal(2, net.RowCount);
        }

        [Fact]
        public void DeltaRoutineBecomesNetworkWithSystemValue()
        {
            DeltaProject origin = DeltaListingReader.Parse(new[]
            {
                "ROUTINE Main",
                "NETWORK run lamp",
                "ROW LD M1000|-|OUT Y0",
                "ROW LD X1|CMP = D0 K10|SET M5",
            });
            var convert = new DeltaConvertProject(origin);
            var project = NewProject();
            DeltaConvertDiagram dia = convert.Diagrams.Single();
            dia.Target = project.MainDiagram;
            dia.Convert();
            LadderNetworkModel net = project.MainDiagram.Children.Last();
            Assert.Equal("LD M8151", At(net, 0, 0).ToString());
            Assert.Equal(LadderUnitModel.Types.WCMP_E, At(net, 1, 1).Type);
            Assert.Equal("SET M5 K1", net.Children.Single(u => u.Type == LadderUnitModel.Types.SET).ToString());
        }

        [Fact]
        public void FPLadderBecomesMainDiagram()
        {
            FPProject origin = FPListingReader.Parse(new[]
            {
                "# main program",
                "LADDER Main",
                "NETWORK",
                "ROW ST X0|-|-|OT Y1",
                "ROW ST R10|F0_MV DT10 DT20",
            });
            var project = NewProject();
            new FPConvertProject(origin, project).Convert();
            LadderNetworkModel net = project.MainDiagram.Children[0];
            Assert.Equal("LD X0", At(net, 0, 0).ToString());
            Assert.Equal("OUT Y1", net.Children.Single(u => u.Type == LadderUnitModel.Types.OUT).ToString());
            Assert.Equal("MOV D10 D20", net.Children.Single(u => u.Type == LadderUnitModel.Types.MOV).ToString());
            Assert.Equal("LD M16", At(net, 0, 1).ToString());
        }

        [Fact]
        public void Step7ValuesRemapIntoTargetAreas()
        {
            S7Project origin = S7ListingReader.Parse(new[]
            {
                "PROGRAM MAIN",
                "NETWORK start",
                "LD I0.1",
                "= Q0.0",
                "MOVW 5 VW10",
            });
            var convert = new S7ConvertProject(origin) { Target = NewProject() };
            convert.RemapInitialize();
            S7Network.Line ld = origin.Progs[0].Nets[0].Lines[0];
            Assert.Equal("X1", convert.Remap(ld.Args[0]));
            Assert.Equal("K5", convert.Remap(origin.Progs[0].Nets[0].Lines[2].Args[0]));
            Assert.Equal("D10", convert.Remap(origin.Progs[0].Nets[0].Lines[2].Args[1]));
        }

        [Fact]
        public void KVSDivModRemTargets()
        {
            Assert.Equal(LadderUnitModel.Types.DIV, KVSConvertProject.UnitRemaps[21].Target);
            Assert.Equal(LadderUnitModel.Types.MOD, KVSConvertProject.UnitRemaps[20].Target);
            Assert.Equal(LadderUnitModel.Types.REM, KVSConvertProject.UnitRemaps[19].Target);
        }

        [Fact]
        public void KVSScriptWordsWithoutNumberOrWithDFDoNotThrow()
        {
            var convert = new KVSConvertProject(KVSListingReader.Parse(new[] { "MODULE Main" }, KVSPLCType.Items[0]));
            ValueFormat vf;
            Assert.Null(convert.GetScriptArg("R", out vf));
            Assert.Equal(ValueModel.Types.Double, (convert.GetScriptArg("DM10.DF", out vf) != null ? vf.Type : ValueModel.Types.Invalid));
        }

        [Fact]
        public void KVSCloneKeepsRelativePosition()
        {
            var unit = new KVSConvertUnit { InstType = LadderUnitModel.Types.MOV, RelateX = -2, RelateY = 1 };
            KVSConvertUnit copy = unit.Clone();
            Assert.Equal(-2, copy.RelateX);
            Assert.Equal(1, copy.RelateY);
        }

        [Fact]
        public void LatchedCountersStopAtCombinedTotal()
        {
            var remap = new ValueConvertRemapC("C", 0, 300);
            bool ok;
            for (int i = 0; i < 150; i++) remap.AddCV16(i, out ok);
            for (int i = 150; i < 200; i++) remap.AddCV16H(i, out ok);
            remap.AddCV16H(250, out ok);
            Assert.False(ok);
        }
    }
}
