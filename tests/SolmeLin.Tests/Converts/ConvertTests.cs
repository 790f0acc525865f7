/*
 * Tests that text listings from the KVS, XD, Delta, FP and Step7 formats, read by their listing
 * readers and passed through the matching convert project, produce the expected ladder units,
 * remapped operands, remap records and generated C code. Most tests follow one path: parse a
 * listing, build the convert project, make a fresh target with NewProject, set a convert diagram's
 * Target to its main diagram, call Convert, then find units by grid cell with At. The KVS helpers
 * Kvs, Find, Make, R and Context build units directly and call single remaps outside a full
 * conversion. The parallel-branch theory also compiles the project and reads the emitted C files.
 */
using System.IO;
using System.Linq;
using SolmeLin.Core.Generate;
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
        /// <summary>
        /// Each test builds its own target project, so networks that one conversion adds never show
        /// up in another test's asserts.
        /// </summary>
        private static ProjectModel NewProject()
        {
            return new ProjectModel(null, "Demo", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
        }

        /// <summary>
        /// Skips HLine units so the lookup returns the contact, output or instruction at (x, y).
        /// First throws when nothing matches, which fails the calling test.
        /// </summary>
        private static LadderUnitModel At(LadderNetworkModel net, int x, int y)
        {
            return net.Children.First(u => u.X == x && u.Y == y && u.Type != LadderUnitModel.Types.HLine);
        }

        [Fact]
        public void KVSModuleBecomesDiagramWithRemappedValues()
        {
            // In these listings a ROW line splits its cells on '|'. Each rung here has ten cells,
            // with the output instruction in the tenth. The VALUE line attaches a comment to R000.
            KVSProject origin = KVSListingReader.Parse(new[]
            {
                "MODULE Main CYCLE",
                "COMMENT start motor",
                "ROW LD R000|-|-|-|-|-|-|-|-|OUT R500",
                "ROW LD R001|-|-|-|-|-|-|-|-|SET MR100",
                "ROW LD R002|-|-|-|-|-|-|-|-|SFT MR100 MR110",
                "ROW LD R003|-|-|-|-|-|-|-|-|C C0 #10 R004",
                "ROW |||||||||END",
                "VALUE R000 start button",
            }, KVSPLCType.Items[0]);
            var convert = new KVSConvertProject(origin);
            // Every KVS conversion in this class calls AutoCreateValue before its diagram is
            // converted.
            convert.AutoCreateValue();
            var project = NewProject();
            KVSConvertDiagram dia = convert.Modules[0].Diagrams.Single();
            dia.Target = project.MainDiagram;
            dia.Convert();
            LadderNetworkModel net = project.MainDiagram.Children.Last();
            Assert.Contains("start motor", net.Description);
            // The expected texts show the source words remapped: R000 becomes X0, R001 becomes X1,
            // and R500 in the output becomes Y0.
            Assert.Equal("LD X0", At(net, 0, 0).ToString());
            Assert.Equal("LD X1", At(net, 0, 1).ToString());
            Assert.Equal("OUT Y0", net.Children.Single(u => u.Type == LadderUnitModel.Types.OUT).ToString());
            // SET is the tenth cell of the second rung, so it lands on row 1 in the last column,
            // LadderXCapacity - 1.
            Assert.Equal(LadderUnitModel.Types.SET, net.Children.Single(u => u.Y == 1 && u.X == GlobalSetting.LadderXCapacity - 1).Type);
            // A listing's SFT names no data, clock or reset row, so it has no helper function and stays in raw form.
            Assert.Equal(LadderUnitModel.Types.KVSA, At(net, GlobalSetting.LadderXCapacity - 1, 2).Type);
            // The counter's following rung copies its preset into the counter register.
            Assert.Equal("MOV K10 CV0", net.Children.Single(u => u.Type == LadderUnitModel.Types.MOV).ToString());
            // Remaps is flattened with SelectMany, and its first item carries the comment from the
            // VALUE line.
            Assert.Equal("start button", convert.Remaps.SelectMany(r => r.Items).First().Comment);
        }

        [Fact]
        public void XDLadderBecomesNetworksWithLineComment()
        {
            // The COMMENT line before the rows becomes the network description, as the first
            // assert checks.
            XDProject origin = XDListingReader.Parse(new[]
            {
                "LADDER Main",
                "COMMENT first",
                "ROW LD X0|-|-|-|-|-|-|-|-|OUT Y0",
                "ROW LD M10|-|-|-|-|-|-|-|-|MOV K5 D100",
                "ROW LD X1|-|-|-|-|-|-|-|-|ZRST Y0 Y17",
            });
            var convert = new XDConvertProject(origin);
            var project = NewProject();
            XDConvertDiagram dia = convert.Diagrams.Single();
            dia.Target = project.MainDiagram;
            dia.Convert();
            LadderNetworkModel net = project.MainDiagram.Children[0];
            Assert.Equal("first", net.Description);
            Assert.Equal(LadderUnitModel.Types.LD, At(net, 0, 0).Type);
            // Children[1] is MOV's second operand, its destination, and D100 keeps its name
            // through the conversion.
            Assert.Equal("D100", net.Children.Single(u => u.Type == LadderUnitModel.Types.MOV).Children[1].Text);
            // ZRST counts its octal Y range: Y0..Y17 is 16 outputs.
            Assert.Equal("RST Y0 K16", net.Children.Single(u => u.Type == LadderUnitModel.Types.RST).ToString());
            // Each of the three ROW lines fills one network row.
            Assert.Equal(3, net.RowCount);
        }

        [Fact]
        public void XDCommentBeforeGroupEndIsKept()
        {
            // GROUP and GROUPE rows bracket the rung. A COMMENT placed just before GROUPE must end
            // up as the network's single line comment.
            XDProject origin = XDListingReader.Parse(new[]
            {
                "LADDER Main",
                "ROW GROUP",
                "ROW LD X0|-|-|-|-|-|-|-|-|OUT Y0",
                "COMMENT last",
                "ROW GROUPE",
            });
            var convert = new XDConvertProject(origin);
            var project = NewProject();
            XDConvertDiagram dia = convert.Diagrams.Single();
            dia.Target = project.MainDiagram;
            dia.Convert();
            LadderNetworkModel net = project.MainDiagram.Children[0];
            Assert.Equal("last", net.LineComments.Single().Text);
        }

        /// <summary>
        /// The same shape is tested in both formats: a contact marked '+' on row 0 with a second
        /// contact on row 1 below it, a second contact on row 0 and an output. When kvs is false
        /// the XD listing is used.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ParallelBranchKeepsItsContactAndCompiles(bool kvs)
        {
            var project = NewProject();
            if (kvs)
            {
                var convert = new KVSConvertProject(KVSListingReader.Parse(new[]
                {
                    "MODULE Main",
                    "ROW LD R000+|LDB MR100|-|-|-|-|-|-|-|OUT R500",
                    "ROW LD R001",
                    "ROW |||||||||END",
                }, KVSPLCType.Items[0]));
                convert.AutoCreateValue();
                KVSConvertDiagram dia = convert.Modules[0].Diagrams.Single();
                dia.Target = project.MainDiagram;
                dia.Convert();
            }
            else
            {
                var convert = new XDConvertProject(XDListingReader.Parse(new[]
                {
                    "LADDER Main",
                    "ROW LD X3+|ANI M20|-|-|-|-|-|-|-|OUT Y10",
                    "ROW LD X10",
                }));
                convert.Diagrams[0].Target = project.MainDiagram;
                convert.Diagrams[0].Convert();
            }
            LadderNetworkModel net = project.MainDiagram.Children.Last();
            // The KVS words R000 and R001 map to X0 and X1. The XD words are kept as written.
            Assert.Equal(kvs ? "LD X0" : "LD X3", At(net, 0, 0).ToString());
            // XD numbers X and Y in octal: the listing's X10 and Y10 stay X10 and Y10.
            Assert.Equal(kvs ? "LD X1" : "LD X10", At(net, 0, 1).ToString());
            LadderUnitModel output = net.Children.Single(u => u.Type == LadderUnitModel.Types.OUT);
            Assert.Equal(kvs ? "OUT Y0" : "OUT Y10", output.ToString());
            // The rung's horizontal lines run from the contacts to the output column.
            Assert.All(Enumerable.Range(2, output.X - 2), x => Assert.Equal(LadderUnitModel.Types.HLine, net.GetChild(x, 0)?.Type));
            // Vertical lines are read through GetVLine, and the next assert shows none of them is
            // stored among Children.
            Assert.Equal(LadderUnitModel.Types.VLine, net.GetVLine(0, 0).Type);
            Assert.DoesNotContain(net.Children, u => u.Type == LadderUnitModel.Types.VLine);
            // The test expects null from Compile, then reads the C files listed in
            // InstHelper.CFiles.
            Assert.Null(InstHelper.Compile(project));
            // The OR of both rows' results is written back into both row results, which is how the
            // branch joins its two contacts.
            Assert.Contains(InstHelper.CFiles, f => File.ReadAllText(f).Contains("_q[0] = _q[1] = (uint8_t)(_q[0] | _q[1]);"));
            // No open cell cuts the output's row, so the output follows its contacts.
            Assert.DoesNotContain(InstHelper.CFiles, f => File.ReadAllText(f).Contains("_q[0] = 0;"));
        }

        [Fact]
        public void DeltaRoutineBecomesNetworkWithSystemValue()
        {
            // The NETWORK line names the network, and these rows have three cells instead of ten.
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
            // M1000 is not kept as written: the test expects M8151 in its place.
            Assert.Equal("LD M8151", At(net, 0, 0).ToString());
            // CMP with the = operator becomes a WCMP_E unit at column 1 of row 1.
            Assert.Equal(LadderUnitModel.Types.WCMP_E, At(net, 1, 1).Type);
            // The converted SET gains a count operand, K1, which the listing does not give.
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
                "ROW ST X1|TMR T5 SV5",
                "ROW ST X2|CT C10 SV10",
            });
            var project = NewProject();
            // FPConvertProject takes the target project in its constructor, so no diagram Target
            // is set here before Convert.
            new FPConvertProject(origin, project).Convert();
            LadderNetworkModel net = project.MainDiagram.Children[0];
            Assert.Equal("LD X0", At(net, 0, 0).ToString());
            Assert.Equal("OUT Y1", net.Children.Single(u => u.Type == LadderUnitModel.Types.OUT).ToString());
            // F0_MV with DT operands becomes MOV, and the DT10 and DT20 words become D10 and D20.
            Assert.Equal("MOV D10 D20", net.Children.Single(u => u.Type == LadderUnitModel.Types.MOV).ToString());
            // R10 in the second row's contact is expected to become M16.
            Assert.Equal("LD M16", At(net, 0, 1).ToString());
            // A TMR timer lands in the 10 ms area as its current value.
            Assert.Equal("TV205", net.Children.Single(u => u.Type == LadderUnitModel.Types.TON).Children[0].Text);
            // A CT counter is a CTUD of its counter and set value.
            Assert.Equal("CV10", net.Children.Single(u => u.Type == LadderUnitModel.Types.CTUD).Children[0].Text);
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
            // RemapInitialize runs before any Remap call on this project.
            var convert = new S7ConvertProject(origin) { Target = NewProject() };
            convert.RemapInitialize();
            S7Network.Line ld = origin.Progs[0].Nets[0].Lines[0];
            // The bit address I0.1 maps to X1, the literal 5 to K5, and the word VW10 to D10.
            Assert.Equal("X1", convert.Remap(ld.Args[0]));
            Assert.Equal("K5", convert.Remap(origin.Progs[0].Nets[0].Lines[2].Args[0]));
            Assert.Equal("D10", convert.Remap(origin.Progs[0].Nets[0].Lines[2].Args[1]));
        }

        [Fact]
        public void KVSDivModRemTargets()
        {
            // UnitRemaps is indexed by source instruction code, and each entry's Target gives the
            // ladder type the code converts to.
            Assert.Equal(LadderUnitModel.Types.DIV, KVSConvertProject.UnitRemaps[21].Target);
            Assert.Equal(LadderUnitModel.Types.MOD, KVSConvertProject.UnitRemaps[20].Target);
            Assert.Equal(LadderUnitModel.Types.REM, KVSConvertProject.UnitRemaps[19].Target);
        }

        [Fact]
        public void KVSScriptWordsWithoutNumberOrWithDFDoNotThrow()
        {
            var convert = new KVSConvertProject(KVSListingReader.Parse(new[] { "MODULE Main" }, KVSPLCType.Items[0]));
            ValueFormat vf;
            // A device letter without a number returns null rather than throwing.
            Assert.Null(convert.GetScriptArg("R", out vf));
            // The conditional maps a null result to Invalid, so a failed lookup shows as a value
            // mismatch instead of a NullReferenceException on vf.
            Assert.Equal(ValueModel.Types.Float, (convert.GetScriptArg("DM10.DF", out vf) != null ? vf.Type : ValueModel.Types.Invalid));
        }

        [Fact]
        public void KVSCloneKeepsRelativePosition()
        {
            // A negative RelateX is used so the clone has to carry the sign, not only a magnitude.
            var unit = new KVSConvertUnit { InstType = LadderUnitModel.Types.MOV, RelateX = -2, RelateY = 1 };
            KVSConvertUnit copy = unit.Clone();
            Assert.Equal(-2, copy.RelateX);
            Assert.Equal(1, copy.RelateY);
        }

        [Fact]
        public void LatchedCountersStopAtCombinedTotal()
        {
            // The remap covers C from 0 to 300. After 150 counters are added with AddCV16 and 50
            // with AddCV16H, one more AddCV16H at 250 must report ok false. Only the last ok is
            // checked.
            var remap = new ValueConvertRemapC("C", 0, 300);
            bool ok;
            for (int i = 0; i < 150; i++) remap.AddCV16(i, out ok);
            for (int i = 150; i < 200; i++) remap.AddCV16H(i, out ok);
            remap.AddCV16H(250, out ok);
            Assert.False(ok);
        }

        [Fact]
        public void ArrangeHalvesGapsUntilAPointFitsTheNewArea()
        {
            // A source range of D0 to D10000 is squeezed into D0 to D99. Points at 0 and 500 are
            // added before Arrange.
            var remap = new ValueConvertRemap("D", 0, 10000, "D", 0, 99);
            bool ok;
            remap.Add(0, 0, 1, out ok);
            remap.Add(500, 500, 1, out ok);
            remap.Arrange();
            // The range 1 to 99 requires 500 to land inside the new area without taking index 0,
            // where the first point sits.
            Assert.InRange(remap.RemapIndex(500), 1, 99);
        }

        [Fact]
        public void KVSTimerReadOnlyByAScriptGetsNoTarget()
        {
            // T5 appears only on the right side of a SCRIPT line, so it is read and never driven
            // by a rung.
            var convert = new KVSConvertProject(KVSListingReader.Parse(new[] {
                "MODULE Main CYCLE", "SCRIPT DM0 = T5", "ROW LD R000|-|-|-|-|-|-|-|-|OUT R500", "ROW |||||||||END",
            }, KVSPLCType.Items[0]));
            // Single on both the KVSBase filter and its Items also checks that exactly one T remap
            // with one item exists.
            Assert.False(convert.Remaps.Single(r => r.KVSBase == "T").Items.Single().HasTarget);
        }

        private static KVSConvertProject Kvs(params string[] rows)
        {
            // Adds the MODULE Main header and a "ROW " prefix to each row, parses the listing for
            // the first KVS PLC type, and runs AutoCreateValue so remapped values exist for R.
            var convert = new KVSConvertProject(KVSListingReader.Parse(new[] { "MODULE Main" }.Concat(rows.Select(r => "ROW " + r)).ToArray(), KVSPLCType.Items[0]));
            convert.AutoCreateValue();
            return convert;
        }

        private static KVSUnit Find(KVSConvertProject convert, string name)
        {
            // Looks only in the first module's ladder. The ?. skips units without a Format, and
            // First throws when no unit has the name.
            return convert.Origin.Modules[0].Ladder.Children.First(u => u.Format?.Name == name);
        }

        private static KVSUnit Make(KVSConvertProject convert, ushort code, byte row, params string[] args)
        {
            // Builds a unit from a raw instruction code and row with no conversion or
            // AutoCreateValue pass. Each argument is parsed with the unit as its owner.
            var unit = new KVSUnit(convert.Origin.Modules[0].Ladder, code) { Row = row };
            foreach (string a in args) unit.Args.Add(KVSListingReader.ParseArg(unit, a));
            return unit;
        }

        private static string R(KVSConvertProject convert, string word)
        {
            string text;
            // Remaps a word as MOV's first operand and asserts that this succeeds. Expected texts
            // come from here, so the tests never hard-code which target address a source word
            // received.
            Assert.True(convert.Remap(KVSListingReader.ParseArg(null, word), LadderUnitModel.Formats[(int)LadderUnitModel.Types.MOV].Formats[0], out text));
            return text;
        }

        private static KVSUnitRemapContext Context(KVSConvertProject convert, KVSUnitRemap remap, KVSUnit unit, string temp)
        {
            // Stores the context in RemapContexts under the unit so later ToUnit calls on that
            // unit find it. Then every used value is overwritten with temp to make the expected
            // operands fixed.
            KVSUnitRemapContext ctx = convert.RemapContexts[unit] = remap.GetContext(convert, unit);
            foreach (KVSUnitRemapUsedValue v in ctx.UsedValues) v.Value = temp;
            return ctx;
        }

        [Fact]
        public void KVSCreatedTimersHoldsAndLocalsAreWrittenBack()
        {
            // The rows use ONDL, SHOT and BOUT, whose created timers, bits and locals are checked
            // below.
            var convert = Kvs("LD R000|ONDL #100 R500", "LD R001|SHOT #50 R501", "LD R002|BOUT DM0 DM2");
            KVSUnit ondl = Find(convert, "ONDL");
            KVSUnitRemapUsedTimer timer = convert.RemapContexts[ondl].UsedTimers[0];
            // The first created timer gets bit T0 and value TV0. The TON built from code 43 then
            // takes TV0 with the K100 preset from #100.
            Assert.Equal("T0", timer.Bit);
            Assert.Equal("TV0", timer.Value);
            KVSConvertUnit ton = KVSConvertProject.UnitRemaps[43].ToUnit(convert, ondl);
            Assert.Equal(new[] { "TV0", "K100" }, ton.Args);
            // SHOT's used value is a bit in the M area, and BOUT's is the local LW_0. TempDs must
            // stay empty for all three units.
            Assert.StartsWith("M", convert.RemapContexts[Find(convert, "SHOT")].UsedValues[0].Value);
            Assert.Equal("LW_0", convert.RemapContexts[Find(convert, "BOUT")].UsedValues[0].Value);
            Assert.Empty(convert.TempDs);
        }

        [Fact]
        public void KVSRemapsFallBackOrChainAsBuilt()
        {
            var convert = Kvs("LD R000|MOV DM0 DM2", "LD R001|MOV DM4 DM6");
            KVSUnit dm0 = Make(convert, 57897, 1, "DM0");
            // A load that cannot be remapped gives the raw form instead of a half-built POW.
            Assert.Equal(LadderUnitModel.Types.KVSA, ((KVSPOWRemap)KVSConvertProject.UnitRemaps[57897]).ToUnitIn(convert, dm0, Make(convert, 88, 1, "DM900"), null).InstType);
            // ENRA is registered as XOR then inversion; accumulator instructions reach ToUnitIn/ToUnitST.
            Assert.True(Make(convert, 57857, 0).IsIn && Make(convert, 57897, 0).IsIn && Make(convert, 101, 0).IsST);
            // The ENRA unit converts to a chain: the unit returned first, then a WINV unit reached
            // through Next.
            KVSConvertUnit enr = KVSConvertProject.UnitRemaps[57857].ToUnitIn(convert, Make(convert, 57857, 0, "DM0"));
            Assert.Equal(LadderUnitModel.Types.WINV, enr.Next.InstType);
            // SWAP.D through the accumulator swaps the words of the loaded value by a 16-bit rotation.
            KVSConvertUnit swap = KVSConvertProject.UnitRemaps[107].ToUnitIn(convert, Make(convert, 107, 3), Make(convert, 88, 3, "DM0"), Make(convert, 89, 3, "DM4"));
            Assert.True(Make(convert, 107, 3).IsIn);
            Assert.Equal(LadderUnitModel.Types.ROLD, swap.InstType);
            // The expected args are the source word, a rotation count of 16 and the destination
            // word.
            Assert.Equal(new[] { R(convert, "DM0"), "K16", R(convert, "DM4") }, swap.Args);
            var dmx = new KVSDMXRemap { Target = LadderUnitModel.Types.DECO };
            KVSUnit dmxunit = Make(convert, 1, 1, "DM2");
            // Context fixes DMX's temporary at D900, so DECO is expected to write D900.0 with LW_T
            // and DM2, followed by a MOV.
            Context(convert, dmx, dmxunit, "D900");
            KVSConvertUnit deco = dmx.ToUnitIn(convert, dmxunit, null, null);
            Assert.Equal(new[] { "D900.0", "LW_T", R(convert, "DM2") }, deco.Args);
            Assert.Equal(LadderUnitModel.Types.MOV, deco.Next.InstType);
            var dis = new KVSDISUNIRemap { Target = LadderUnitModel.Types.BMOV };
            KVSUnit disunit = Make(convert, 1, 2, "DM0", "DM2", "DM4");
            // With D901 as the temporary, the first BMOV writes into D901, and the unit reached
            // through Next copies K2 words between DM4's target and D901.
            Context(convert, dis, disunit, "D901");
            KVSConvertUnit bmov = dis.ToUnit(convert, disunit);
            Assert.Equal("D901", bmov.Args[2]);
            Assert.Equal(new[] { R(convert, "DM4"), "K2", "D901" }, bmov.Next.Args);
            KVSConvertUnit wand = new KVSPLDARemap { Target = LadderUnitModel.Types.WAND }.ToUnitLD(convert, Make(convert, 1, 1, "DM0", "#4"), null);
            // A count of #4 gives a mask of the four low bits: 2^4 - 1 = 15, written H000F.
            Assert.Equal("H000F", wand.Args[1]);
        }

        [Fact]
        public void KVSConstantBitResetMaskKeepsTheWordWidth()
        {
            // The MOV row only creates a value for DM0 so that R can remap it.
            var convert = Kvs("LD R000|MOV DM0 DM2");
            // BOUB with a constant bit ANDs the word with a mask of every other bit, four hex digits for a word.
            KVSConvertUnit wand = KVSConvertProject.UnitRemaps[49].ToUnit(convert, Make(convert, 49, 1, "DM0", "#3"));
            // For bit 3 the mask is HFFFF without 0x0008, which is HFFF7, four hex digits wide.
            Assert.Equal(new[] { R(convert, "DM0"), "HFFF7", R(convert, "DM0") }, wand.Args);
        }

        [Fact]
        public void KVSDoubleWordShiftRightMovesTwoWordsPerElement()
        {
            // These rows create values for DM4, DM10, DM7 and DM20 so that R can remap them.
            var convert = Kvs("LD R000|MOV DM4 DM10", "LD R001|MOV DM7 DM20");
            var wsr = new KVSWSRRemap { Target = LadderUnitModel.Types.DBMOV };
            // Double form, 8 elements from DM10 shifted by 3: the copy target and the fill start both count two words per element.
            KVSConvertUnit move = wsr.ToUnit(convert, Make(convert, 1, 3, "DM10", "#8", "#3"));
            Assert.Equal(R(convert, "DM4"), move.Args[1]);
            // The expected words follow 10 - 2*3 = 4 for the copy target and 10 + 2*(8 - 3) = 20
            // for the fill start.
            Assert.Equal(R(convert, "DM20"), move.Next.Args[1]);
        }

        [Fact]
        public void KVSMacroCallNamesTheMacroDiagram()
        {
            // MCALL in the Main module calls the MACRO module Mac, and each module becomes its own
            // diagram.
            var convert = new KVSConvertProject(KVSListingReader.Parse(new[] {
                "MODULE Main CYCLE", "ROW LD R000|-|-|-|-|-|-|-|-|MCALL Mac", "ROW |||||||||END",
                "MODULE Mac MACRO", "ROW LD R001|-|-|-|-|-|-|-|-|OUT R501", "ROW |||||||||END",
            }, KVSPLCType.Items[0]));
            convert.AutoCreateValue();
            var project = NewProject();
            // As Convert does: each module's diagram gets its target and that target's name.
            foreach (KVSConvertModule mod in convert.Modules)
            {
                KVSConvertDiagram dia = mod.MainDiagram;
                // Main goes into the project's main diagram. Any other module gets a new diagram
                // named after it.
                dia.Target = mod.Origin.Name == "Main" ? project.MainDiagram : new LadderDiagramModel(project, mod.Origin.Name, true);
                dia.Name = dia.Target.Name;
            }
            // Only Main is converted. The CALL's first operand is expected to carry the macro
            // diagram's name.
            convert.Modules[0].MainDiagram.Convert();
            LadderUnitModel call = project.MainDiagram.Children.SelectMany(n => n.Children).Single(u => u.Type == LadderUnitModel.Types.CALL);
            Assert.Equal("Mac", call.Children[0].Text);
        }

        [Fact]
        public void KVSAccumulatorChainFillsRowsDownward()
        {
            // The first rung only drives R501. The second loads, applies ENRA and stores; the
            // third loads and stores.
            var convert = Kvs("LD R001|-|-|-|-|-|-|-|-|OUT R501", "LD R000|LDA DM0|ENRA DM2|-|-|-|-|-|-|STA DM4", "LD R002|LDA DM0|-|-|-|-|-|-|-|STA DM2", "|||||||||END");
            var project = NewProject();
            KVSConvertDiagram dia = convert.Modules[0].Diagrams.Single();
            dia.Target = project.MainDiagram;
            dia.Convert();
            LadderNetworkModel net = project.MainDiagram.Children.Last();
            int x = GlobalSetting.LadderXCapacity - 1;
            // R501 becomes Y1 in the last column of row 0.
            Assert.Equal("OUT Y1", At(net, x, 0).ToString());
            Assert.Equal(LadderUnitModel.Types.WXOR, At(net, x, 1).Type);
            // ENRA's WXOR sits on row 1 and its WINV on row 2 of the same column.
            Assert.Equal(LadderUnitModel.Types.WINV, At(net, x, 2).Type);
            // LDA then STA is one MOV.
            Assert.Equal("MOV " + R(convert, "DM0") + " " + R(convert, "DM2"), project.MainDiagram.Children.SelectMany(n => n.Children).Single(u => u.Type == LadderUnitModel.Types.MOV).ToString());
        }

        [Fact]
        public void KVSRangesFunctionsAndStepEnd()
        {
            // EM0 and DM0 get values here so the unit remaps below have something to work on.
            var convert = Kvs("LD R000|MOV EM0 DM0");
            // A fill's target spans the count given by the instruction's constant operand.
            Assert.Equal(5, Kvs("LD R000|FMOV DM0 DM10 #5").Remaps.SelectMany(r => r.Items).Single(v => v.Origin.Offset == 10).Number);
            var x = new KVSValueRemapRange(convert) { SamBase = "X" };
            int ofs;
            // With SamBase X, offsets parse as octal: "18" has the digit 8 and is refused, while
            // "17" gives 1*8 + 7 = 15.
            Assert.False(x.SamTryParseOffset("18", out ofs));
            Assert.True(x.SamTryParseOffset("17", out ofs) && ofs == 15);
            // Code 74 converts even when the unit carries no arguments.
            Assert.NotNull(KVSConvertProject.UnitRemaps[74].ToUnit(convert, Make(convert, 74, 1)));
            // The function created for code 57856 takes operands S, D and A, and A uses the Word
            // format.
            KVSConvertUnitFunc pmov = KVSConvertProject.UnitFuncCreators[57856].ToUnitFunc(0, 1);
            Assert.Equal(new[] { "S", "D", "A" }, pmov.Args.Select(a => a.Name));
            Assert.Equal(ValueModel.Types.Word, pmov.Args[2].Format.Type);
            // The clock routine of an ascending range also moves A into A+1 before A takes the data flag.
            Assert.Contains("for (B-- ;(uint32_t)(A) <= (uint32_t)(B); B--)", KVSConvertProject.UnitFuncCreators[68].ToUnitFuncUnique(Make(convert, 68, 0x21, "DM0", "DM2")).Text);
            // The unit differs only by row from the one above.
            KVSUnit res = Make(convert, 68, 0x31, "DM0", "DM2");
            Assert.Equal("SFT_RES_0", KVSConvertProject.UnitFuncCreators[68].ToUnitFuncUnique(res).Name);
            Kvs("LD R000|MOV DM0 DM2");
            // A second request for the same unit still gives SFT_RES_0, even after another KVS
            // project is built, so repeated requests and other projects do not advance the name.
            Assert.Equal("SFT_RES_0", KVSConvertProject.UnitFuncCreators[68].ToUnitFuncUnique(res).Name);
        }

        [Fact]
        public void XDCountersTimersPulsesAndModbusAreRegistered()
        {
            // Each row holds one contact and one instruction, so column 1 of rows 0 to 5 holds the
            // converted instructions in listing order.
            XDProject origin = XDListingReader.Parse(new[]
            {
                "LADDER Main",
                "ROW LD X0|CNT C0 K10",
                "ROW LD X1|CNT C600 K100",
                "ROW LD X2|TMR T0 K100 K10",
                "ROW LD X3|PWM K50 K1000 Y0",
                "ROW LD X4|DPLSR D10 D12 D14 Y1",
                "ROW LD X5|REGR K1 K100 K2 D0 K2",
            });
            var convert = new XDConvertProject(origin);
            var project = NewProject();
            convert.Diagrams[0].Target = project.MainDiagram;
            convert.Diagrams[0].Convert();
            LadderNetworkModel net = project.MainDiagram.Children[0];
            // The two CNT rows, on C0 and C600, are expected to become different types: ECNT and
            // CTCNT.
            LadderUnitModel.Types[] types = Enumerable.Range(0, 6).Select(y => At(net, 1, y).Type).ToArray();
            Assert.Equal(new[] { LadderUnitModel.Types.ECNT, LadderUnitModel.Types.CTCNT, LadderUnitModel.Types.TON,
                LadderUnitModel.Types.PWM, LadderUnitModel.Types.PLSA, LadderUnitModel.Types.MODBUS }, types);
            // DPLSR's fourth operand Y1 stays the output of the PLSA unit, and PWM's second
            // operand is K50.
            Assert.Equal("Y1", At(net, 1, 4).Children[3].Text);
            Assert.Equal("K50", At(net, 1, 3).Children[1].Text);
            // The MODBUS unit's second operand names the single table added to project.Modbus, and
            // that table holds one entry.
            Assert.Equal(At(net, 1, 5).Children[1].Text, project.Modbus.Children.Single().Name);
            Assert.Single(project.Modbus.Children[0].Children);
        }
    }
}
