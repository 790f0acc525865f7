/*
 * Tests that motion profile parameters survive a round trip through byte images and stream
 * serialization. Each test fills a profile object, writes it into a fresh buffer or stream, reads
 * that back into a new instance and compares the values. The tests cover fly and free key point
 * images, the attribute table's data and signal images, and Save/Load plus Clone for four profile
 * kinds.
 */
using System.IO;
using System.Linq;
using Draverio.DALVATO;
using Draverio.DALVATO.Curves;
using Draverio.DALVATO.Flys;
using Draverio.DALVATO.Follows;
using Draverio.DALVATO.Frees;
using Xunit;

namespace SolmeLin.Tests.ECam
{
    public class ByteImageTests
    {
        [Fact]
        public void ParameterAndKeyPointImagesReadBack()
        {
            var fly = new FlyParams { XPower = 2, YPower = 3, IsMM = true, XRMov = 12.5, XRPls = 2000, YRPls = 4000, YLimitedVelocity = 9, YDiameter = 40 };
            var para = new byte[80];
            // The write returns the number of bytes it used, so 80 means the image fills the whole
            // buffer.
            Assert.Equal(80, fly.WritePara_KeyPoint(para, fly.GetKeyPoints()));
            // 10050 = 0x2742, each 16-bit word high byte first.
            Assert.Equal(new byte[] { 0x27, 0x42, 0, 0 }, para.Take(4));
            var flyback = new FlyParams();
            flyback.ReadPara_KeyPoint(para, 80);
            // The values are boxed into object arrays and compared with Equals, so each literal
            // must match its property's type, for example 2000 as int for XRPls.
            Assert.Equal(new object[] { 2.0, 3.0, true, 12.5, 2000, 4000, 9 },
                new object[] { flyback.XPower, flyback.YPower, flyback.IsMM, flyback.XRMov, flyback.XRPls, flyback.YRPls, flyback.YLimitedVelocity });
            // YDiameter is checked to four decimal places rather than exactly, which lets the
            // image store it with rounding.
            Assert.Equal(40, flyback.YDiameter, 4);

            var free = new FreeParams();
            // The loop below indexes points 0 to 2, so after AddRight the profile must hold at
            // least three key points.
            free.AddRight(free.KeyPoints[0]);
            var polygen3 = free.LineTypeList.First(t => t.E == Enum_LineType.Polygen3);
            double[][] values = { new double[] { 0, 0, 1 }, new double[] { 50, 75, 2 }, new double[] { 100, 200, 1 } };
            for (int i = 0; i < 3; i++)
            {
                free.KeyPoints[i].X = values[i][0];
                free.KeyPoints[i].Y = values[i][1];
                free.KeyPoints[i].K = values[i][2];
                free.KeyPoints[i].LineType = polygen3;
                // Point resolutions become 8, 16 and 24.
                free.KeyPoints[i].Resolution = 8 * (i + 1);
            }
            var data = new byte[60];
            // Three key points take 60 bytes here.
            Assert.Equal(60, free.WriteData_KeyPoint(data, free.GetKeyPoints()));
            var freeback = new FreeParams();
            freeback.AddRight(freeback.KeyPoints[0]);
            // Old points left of the image's new places do not hold the new X back.
            freeback.KeyPoints[1].X = 10;
            freeback.KeyPoints[2].X = 20;
            // Reading replaces the placeholder X values of 10 and 20 with 50 and 100 from the
            // image.
            freeback.ReadData_KeyPoint(data, 60);
            Assert.Equal(values, freeback.KeyPoints.Select(p => new[] { p.X, p.Y, p.K }));
            Assert.All(freeback.KeyPoints, p => Assert.Equal(Enum_LineType.Polygen3, p.LineType.E));
            // Only points 1 and 2 have their resolution checked, and they must read back as 16 and
            // 24.
            Assert.Equal(new[] { 16, 24 }, freeback.KeyPoints.Skip(1).Select(p => p.Resolution));
        }

        [Fact]
        public void AttributeTableDataAndSignalImagesReadBack()
        {
            var table = new DALVATOAttributeParams();
            // Single throws unless the table holds exactly one attribute for the given enum value.
            DALVATOAttributeParamsItem Item(DALVATOAttributeParams t, Enum_DALVATOParamsAttributeItem e) => t.Attributes.Single(a => a.E == e);
            Item(table, Enum_DALVATOParamsAttributeItem.D48_XType).Data = 1;
            Item(table, Enum_DALVATOParamsAttributeItem.D50_XPosIndex).Data = 2;
            Item(table, Enum_DALVATOParamsAttributeItem.D106_ZeroSignalFix).Float = 1.5f;
            Item(table, Enum_DALVATOParamsAttributeItem.M6_DataHolding).Data = 1;
            Item(table, Enum_DALVATOParamsAttributeItem.M11_ProhibitReverse).Data = 1;

            var data = new byte[256];
            var signals = new byte[4];
            // The data image uses 228 of the 256 bytes.
            Assert.Equal(228, table.WriteData(data));
            Assert.Equal(new byte[] { 0, 1, 0, 0 }, data.Skip(96).Take(4));
            Assert.Equal(2, table.WriteSignal(signals));
            // The signal image is two bytes long, so the last two buffer bytes stay zero.
            Assert.Equal(new byte[] { 0x40, 0x08, 0, 0 }, signals);

            var back = new DALVATOAttributeParams();
            Assert.Equal(228, back.ReadData(data));
            Assert.Equal(2, back.ReadSignal(signals));
            Assert.Equal(table.Attributes.Select(a => a.Data), back.Attributes.Select(a => a.Data));
            Assert.Equal(1.5f, Item(back, Enum_DALVATOParamsAttributeItem.D106_ZeroSignalFix).Float);
            // A clone must carry the same attribute data as its source.
            Assert.Equal(table.Attributes.Select(a => a.Data), ((DALVATOAttributeParams)table.Clone()).Attributes.Select(a => a.Data));
        }

        [Fact]
        public void EveryProfileKindSurvivesSaveLoadAndClone()
        {
            var fly = new FlyParams { CurveType = Enum_LineType.Sin, KnifeNumber = 2, SyncStartX = 30, SyncStartDegree = 45, StartVelocity = 0.5, YDiameter = 60, YLimitedVelocity = 3 };
            var follow = new FollowParams { XTotalLen = 1500, XPreWaitLen = 20, XSyncLen = 250, YLimitLen = 300, IsMM = true };
            var free = new FreeParams();
            free.AddRight(free.KeyPoints[0]);
            free.KeyPoints[1].LineType = free.LineTypeList.First(t => t.E == Enum_LineType.Polygen2);
            free.KeyPoints[1].Y = 400000;
            var mid = new MidParams { MiddleIndex = 4 };
            mid.AddLeft(mid.MidPoints[1]);
            mid.MidPoints[1].Y = 123;
            // Fly, follow, free and mid profiles all go through the same base-type save, load and
            // clone path.
            foreach (DALVATOParams profile in new DALVATOParams[] { fly, follow, free, mid })
            {
                var stream = new MemoryStream();
                profile.Save(new BinaryWriter(stream));
                // The stream is rewound so the reader starts at the first byte that was written.
                stream.Position = 0;
                // Create supplies an empty instance for Load to fill.
                var loaded = (DALVATOParams)profile.Create();
                loaded.Load(new BinaryReader(stream));
                foreach (var copy in new[] { loaded, (DALVATOParams)profile.Clone() })
                {
                    // Key points are compared through their ToString text, and the next line
                    // compares the flattened STL lists of the single created item.
                    Assert.Equal(profile.GetKeyPoints().Select(k => k.ToString()), copy.GetKeyPoints().Select(k => k.ToString()));
                    Assert.Equal(profile.GetCreates().Single().GetStlList().SelectMany(l => l), copy.GetCreates().Single().GetStlList().SelectMany(l => l));
                }
            }
        }
    }
}
