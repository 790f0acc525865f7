using System;
using System.ComponentModel;
using System.Linq;
using Draverio.DALVATO;
using Draverio.DALVATO.Curves;
using Draverio.DALVATO.Flys;
using Draverio.DALVATO.Frees;
using Xunit;

namespace SolmeLin.Tests.ECam
{
    public class SlipTests
    {
        [Fact]
        public void FlyCurveTypeIsWrittenAsTheControllerReadsIt()
        {
            foreach (var type in new[] { Enum_LineType.Polygen2, Enum_LineType.Polygen3, Enum_LineType.Sin })
            {
                var fly = new FlyParams { DataAddr = 0, CurveType = type };
                // The operand is the second token, such as "K123"; Substring(1) drops the K before
                // parsing.
                string[] line = fly.GetCreates().Single().GetStlList().Single(l => l.Last() == "D6");
                // The register pair D6 as the controller holds it: 32-bit value, each word high byte first.
                byte[] image = new byte[28];
                // Byte 12 is word 6, so the value lands where D6 sits when DataAddr is 0. The
                // image holds 14 words.
                BitConverter.GetBytes(int.Parse(line[1].Substring(1))).CopyTo(image, 12);
                // Swaps the two bytes of every word, turning BitConverter's little-endian output
                // into the high-byte-first order read back.
                for (int i = 0; i < image.Length; i += 2) { byte b = image[i]; image[i] = image[i + 1]; image[i + 1] = b; }
                var back = new FlyParams();
                back.ReadData_KeyPoint(image, image.Length);
                Assert.Equal(type, back.CurveType);
            }
        }

        [Fact]
        public void FreeProfileBuildsAndCommentsItsRoundMoveOnce()
        {
            var free = new FreeParams();
            // A new free profile starts with exactly two key points, at X 0 and X 1000000.
            Assert.Equal(new double[] { 0, 1000000 }, free.KeyPoints.Select(p => p.X));
            free.AddRight(free.KeyPoints[0]);
            var comments = free.GetCreates().Single().ValueComments;
            // Assert.Single fails if D114 is commented more than once.
            Assert.Single(comments["D114"]);
            Assert.Equal(Draverio.DALVATO.Properties.Resources.Format_KeyPointX_0Index.Replace("{0}", "3"), comments["D20"].Single());
        }

        [Fact]
        public void SmallSlips()
        {
            var table = new DALVATOAttributeParams { DataParamsAddr = 1000 };
            // The reserved range moves by DataParamsAddr at both ends: 32 and 46 become 1032 and
            // 1046.
            Assert.Equal("D1032~D1046", table.Attributes.Single(a => a.E == Enum_DALVATOParamsAttributeItem.D32_D46_Reserved).Address);

            var mid = new MidParams();
            string changed = null;
            ((INotifyPropertyChanged)mid.MidPoints[0]).PropertyChanged += (s, e) => changed = e.PropertyName;
            mid.MidPoints[0].Y = 5;
            Assert.Equal("Y", changed);

            // Reads the enum field's DescriptionAttribute by name. Index [0] throws if the field
            // has none.
            string Description(Enum_LineType t) => ((DescriptionAttribute)typeof(Enum_LineType).GetField(t.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false)[0]).Description;
            Assert.Equal("2次多项式", Description(Enum_LineType.Polygen2));
            Assert.Equal("3次多项式", Description(Enum_LineType.Polygen3));

            Assert.Equal(new[] { "Start", "End", "Free" },
                new[] { Enum_KeyPoint.Start, Enum_KeyPoint.End, Enum_KeyPoint.Free }.Select(e => new KeyPoint(e, 0, 0, 0, Enum_LineType.Line, 1).GetZoneString()));
        }
    }
}
