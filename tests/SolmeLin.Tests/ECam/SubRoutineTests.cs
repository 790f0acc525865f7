using System;
using System.IO;
using System.Linq;
using Draverio.DALVATO;
using Draverio.DALVATO.Curves;
using Draverio.DALVATO.Flys;
using Draverio.DALVATO.Follows;
using Draverio.DALVATO.Frees;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using Xunit;

namespace SolmeLin.Tests.ECam
{
    public class SubRoutineTests
    {
        /// <summary>
        /// Joins each STL line's tokens with single spaces, e.g. "MOVD K10050 D300".
        /// </summary>
        private static string[] Lines(ILadExSubCreator creator) =>
            creator.GetCreates().Single().GetStlList().Select(l => string.Join(" ", l)).ToArray();

        [Fact]
        public void PluginCreatorsAddTheirSubroutinesToTheProject()
        {
            var project = new ProjectModel(null, "Demo", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            // Creators are found in the directory of the assembly that holds FlyParams. Sorting by
            // name keeps the check independent of load order.
            var creators = LadExSubCreators.Load(Path.GetDirectoryName(typeof(FlyParams).Assembly.Location), project);
            Assert.Equal(new[] { "DALVATOAttributeParams", "FlyParams", "FollowParams", "FreeParams", "MidParams" }, creators.Select(c => c.GetType().Name).OrderBy(n => n));
            var fly = (FlyParams)creators.Single(c => c is FlyParams);
            fly.KnifeNumber = 2;
            var create = fly.GetCreates().Single();
            create.Name = "FlyCam";

            var diagram = LadExSubCreators.AddSubRoutine(project, create);

            Assert.Same(diagram, project.Diagrams.Last());
            Assert.Equal(2, diagram.NetworkCount);
            var network = diagram.Children[0];
            // Only units with an instruction name count, ordered by row and then by column.
            var units = network.Children.Where(u => u.InstName.Length > 0).OrderBy(u => u.Y).ThenBy(u => u.X).ToList();
            Assert.Equal("LD M8151", units[0].ToString());
            Assert.Equal(new[] { 0, 0 }, new[] { units[0].X, units[0].Y });
            Assert.Equal("MOVD K10050 D100", units[1].ToString());
            // Every unit after the LD contact sits in the last ladder column.
            Assert.All(units.Skip(1), u => Assert.Equal(SolmeLin.Global.GlobalSetting.LadderXCapacity - 1, u.X));
            // Output units number Count - 1, and each one below the first needs one vertical link:
            // Count - 2 lines.
            Assert.Equal(units.Count - 2, network.VLines.Count());
            // The second network's instruction text is refreshed before it is searched.
            diagram.Children[1].Inst.Update();
            // With the default data address, KnifeNumber 2 is written to D4.
            Assert.Contains("MOVD K2 D4", diagram.Children[1].Inst.Insts);
            Assert.Equal(Draverio.DALVATO.Properties.Resources.DALVATO_ParaIndex_Comment, project.ValueManager["D100"].Comment);
            Assert.True(project.IsModified);
            // Adding the same create a second time throws.
            Assert.Throws<ArgumentException>(() => LadExSubCreators.AddSubRoutine(project, create));
        }

        [Fact]
        public void EachProfileKindWritesItsParameterAndDataAreas()
        {
            var fly = new FlyParams { ParaAddr = 300, DataAddr = 400, XRMov = 10, XRPls = 1000, YRPls = 2000, YLimitedVelocity = 5, XTotalLen = 800, SyncDegree = 20, KnifeNumber = 3, CurveType = Enum_LineType.Sin };
            // Float fields use MOVF and integers MOVD. Each field takes two registers, so
            // addresses step by 2. The expected YDiameter text is built from the property itself,
            // so its formatting must match.
            Assert.Equal(new[] { "NETWORK 0", "LD M8151", "MOVD K10050 D300", "MOVF K10 D310", "MOVD K1000 D312", "MOVF K" + fly.YDiameter + " D314", "MOVD K2000 D316", "MOVD K5 D318",
                "NETWORK 1", "LD M8151", "MOVF K800 D400", "MOVF K20 D402", "MOVD K3 D404", "MOVD K1 D406", "MOVF K0 D408", "MOVF K0 D410", "MOVF K0 D412" }, Lines(fly));

            var follow = new FollowParams { ParaAddr = 300, DataAddr = 400, XPreWaitLen = 7 };
            // D414 is never written in the follow data area; XPreWaitLen goes to D416.
            Assert.Equal(new[] { "NETWORK 0", "LD M8151", "MOVD K10051 D300", "MOVF K100 D310", "MOVD K100000 D312", "MOVF K100 D314", "MOVD K100000 D316", "MOVD K0 D318",
                "NETWORK 1", "LD M8151", "MOVF K1000 D400", "MOVF K100 D402", "MOVF K100 D404", "MOVF K100 D406", "MOVF K100 D408", "MOVF K100 D410", "MOVF K2000 D412", "MOVF K7 D416" }, Lines(follow));

            var free = new FreeParams { ParaAddr = 300, DataAddr = 400, IsMM = true, XPower = 2 };
            free.KeyPoints[1].LineType = free.LineTypeList.First(t => t.E == Enum_LineType.Sin);
            free.KeyPoints[1].Resolution = 8;
            Assert.Equal(new[] { "NETWORK 0", "LD M8151", "MOVD K10000 D300", "MOVD K2 D302", "MOVF K2 D304", "MOVF K1 D306", "MOVD K1 D308",
                "MOVF K100 D310", "MOVD K100000 D312", "MOVF K100 D314", "MOVD K100000 D316", "MOVD K0 D318",
                "NETWORK 1", "LD M8151", "MOVF K0 D400", "MOVF K0 D402", "MOVD K0 D404", "MOVF K1 D406", "MOVD K0 D408",
                "MOVF K1000000 D410", "MOVF K1000000 D412", "MOVD K3 D414", "MOVF K1 D416", "MOVD K8 D418" }, Lines(free));

            var mid = new MidParams { ParaAddr = 300, DataAddr = 400, MiddleIndex = 12 };
            // The mid parameter network writes only D300, D302 and D318.
            Assert.Equal(new[] { "NETWORK 0", "LD M8151", "MOVD K12 D300", "MOVD K2 D302", "MOVD K0 D318",
                "NETWORK 1", "LD M8151", "MOVD K0 D400", "MOVD K0 D402", "MOVD K10000 D404", "MOVD K10000 D406" }, Lines(mid));
        }

        [Fact]
        public void AttributeTableWritesTheEditableItems()
        {
            var table = new DALVATOAttributeParams { DataParamsAddr = 1000, StatusBitAddr = 200 };
            table.Attributes.Single(a => a.E == Enum_DALVATOParamsAttributeItem.D106_ZeroSignalFix).Float = 1.5f;
            table.Attributes.Single(a => a.E == Enum_DALVATOParamsAttributeItem.M5_StopMode).Data = 1;
            // StatusBitAddr 200 puts the stop-mode bits at M205, M206 and M211. Data 1 turns
            // M205's RST into SET. The 1.5 float lands at D1106, which is 1000 + 106.
            Assert.Equal(new[] { "NETWORK 0", "LD M8151",
                "MOVD K3 D1048", "MOVD K0 D1050", "MOVD K0 D1072", "MOVD K0 D1074", "MOVD K0 D1076", "MOVD K1 D1078", "MOVD K0 D1098",
                "MOVD K1950 D1100", "MOVD K0 D1102", "MOVD K10 D1104", "MOVF K1.5 D1106", "MOVF K0 D1108", "MOVF K0 D1110",
                "SET M205 K1", "RST M206 K1", "RST M211 K1", "POP" }, Lines(table));
            // Every instruction parses in the program.
            var project = new ProjectModel(null, "Demo", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            var diagram = LadExSubCreators.AddSubRoutine(project, table.GetCreates().Single());
            // POP yields no unit: one LD, 13 moves and 3 bit instructions make 17.
            Assert.Equal(17, diagram.Children[0].Children.Count(u => u.InstName.Length > 0));
            Assert.Equal(Draverio.DALVATO.Properties.Resources.D48_XType, project.ValueManager["D1048"].Comment);
        }
    }
}
