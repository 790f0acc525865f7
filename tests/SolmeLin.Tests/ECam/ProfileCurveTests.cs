using System;
using System.Linq;
using Draverio.DALVATO;
using Draverio.DALVATO.Curves;
using Draverio.DALVATO.Flys;
using Draverio.DALVATO.Follows;
using Draverio.DALVATO.Frees;
using Xunit;

namespace SolmeLin.Tests.ECam
{
    public class ProfileCurveTests
    {
        private static Curve CurveOf(DALVATOParams p) => new Curve(p);

        /// <summary>
        /// Segment n runs from key point n-1 to n. Its mid points lie between the two mid indexes.
        /// </summary>
        private static MidPoint[] Mids(Curve c, int segment) =>
            Enumerable.Range(c.GetKeyPointMidIndex(segment - 1), c.GetKeyPointMidIndex(segment) - c.GetKeyPointMidIndex(segment - 1)).Select(c.GetMidPoint).ToArray();

        [Fact]
        public void FollowProfileKeyPointsAndSampledCurve()
        {
            // With 1:1 ratios, pulses and lengths are the same numbers.
            var follow = new FollowParams { XRMov = 1, XRPls = 1, YRMov = 1, YRPls = 1, CurveResolution = 4 };
            var curve = CurveOf(follow);
            Assert.Equal(new double[] { 0, 0, 100, 200, 300, 400, 650, 900, 1000 }, Enumerable.Range(0, curve.GetKeyPointCount()).Select(i => curve.GetKeyPoint(i).X));
            Assert.Equal(new double[] { 0, 0, 50, 150, 200, 200, 100, 0, 0 }, Enumerable.Range(0, curve.GetKeyPointCount()).Select(i => curve.GetKeyPoint(i).Y));
            // Accelerate: a quadratic from rest to slope 1, sampled at x = 20, 40, 60, 80 (y = x²/200).
            var acc = Mids(curve, 2);
            Assert.Equal(new[] { 20, 40, 60, 80 }, acc.Select(m => m.X));
            Assert.All(acc, m => Assert.InRange(m.Y, m.X * m.X / 200.0 - 1, m.X * m.X / 200.0));
            // Slope is x/100, so 0.5 at x 50. The second derivative is a constant 1/100.
            Assert.Equal(0.5, curve.GetVelocity(2, 50), 9);
            Assert.Equal(0.01, curve.GetAccelerate(2, 50), 9);
            // Synchronous: a line at XYRate, one sample at a third of the span.
            Assert.Equal(new[] { new MidPoint(133, 83) }, Mids(curve, 3));
            // Slope 1 and no acceleration on the line. The sample (133, 83) is (100, 50) plus
            // 100/3, truncated.
            Assert.Equal(1, curve.GetVelocity(3, 150));
            Assert.Equal(0, curve.GetAccelerate(3, 150));
        }

        [Fact]
        public void FlyProfileOfEachCurveTypeJoinsStartSyncAndEnd()
        {
            // Y comes to 10 per degree: 90° gives 900, 30° more gives 1200, and the end is 3600.
            var fly = new FlyParams { XRMov = 1, XRPls = 1, YRMov = 3600, YRPls = 3600, CurveResolution = 4, XTotalLen = 4000, SyncDegree = 30 };
            var curve = CurveOf(fly);
            int updates = 0;
            // Counts Updated events. At least one must arrive during the type changes.
            curve.Updated += (s, e) => updates++;
            foreach (var type in new[] { Enum_LineType.Polygen3, Enum_LineType.Sin })
            {
                fly.CurveType = type;
                fly.SyncStartX = 1000;
                fly.SyncStartDegree = 90;
                fly.StartVelocity = 1;
                // The synchronous segment spans 300 in both X and Y, matching StartVelocity 1.
                Assert.Equal(new double[] { 0, 1000, 1300, 4000 }, Enumerable.Range(0, 4).Select(i => curve.GetKeyPoint(i).X));
                Assert.Equal(new double[] { 0, 900, 1200, 3600 }, Enumerable.Range(0, 4).Select(i => curve.GetKeyPoint(i).Y));
                // Each shaped segment leaves and meets its key points at their speeds.
                foreach (int seg in new[] { 1, 3 })
                {
                    Assert.Equal(4, Mids(curve, seg).Length);
                    Assert.Equal(1, curve.GetVelocity(seg, curve.GetKeyPoint(seg - 1).X), 6);
                    Assert.Equal(1, curve.GetVelocity(seg, curve.GetKeyPoint(seg).X), 6);
                }
            }
            Assert.NotEqual(0, updates);
            // Polygen2 keeps the end point and the synchronous key point before it.
            fly.CurveType = Enum_LineType.Polygen2;
            Assert.Equal(4000, curve.GetKeyPoint(curve.GetKeyPointCount() - 1).X);
            Assert.Equal(3600, curve.GetKeyPoint(curve.GetKeyPointCount() - 1).Y);
            Assert.Equal(Enum_KeyPoint.Fly_Synchorous, curve.GetKeyPoint(curve.GetKeyPointCount() - 2).E);
        }

        [Fact]
        public void FlyCurveTypeOptionKeepsTheChosenType()
        {
            // Choosing an option button sets its flag and clears the other two.
            var fly = new FlyParams();
            fly.IsSin = true;
            // Clearing the other two flags afterwards must not move CurveType off Sin.
            fly.IsPolygen2 = false;
            fly.IsPolygen3 = false;
            Assert.Equal(Enum_LineType.Sin, fly.CurveType);
        }

        [Fact]
        public void FreeProfileSegmentsAndInsertRemove()
        {
            // A new profile has two key points. The second is moved to (100, 200).
            var free = new FreeParams { CurveResolution = 4 };
            var p1 = free.KeyPoints[1];
            p1.X = 100;
            p1.Y = 200;
            p1.Resolution = 4;
            p1.LineType = free.LineTypeList.First(t => t.E == Enum_LineType.Polygen2);
            // Polygen2: the end slope makes the mean slope equal the chord (1 -> 3 for chord 2).
            Assert.Equal(3, free.GetKeyPoints()[1].K);
            Assert.Equal(4, Mids(CurveOf(free), 1).Length);

            // The new point lands at x 50 on the existing curve: y = x + x²/100 = 50 + 25 = 75.
            free.AddRight(free.KeyPoints[0]);
            // IDs are renumbered in order after an insert.
            Assert.Equal(new[] { 0, 1, 2 }, free.KeyPoints.Select(p => p.ID));
            Assert.Equal(new double[] { 0, 50, 100 }, free.KeyPoints.Select(p => p.X));
            Assert.Equal(75, free.KeyPoints[1].Y);
            free.KeyPoints[1].LineType = free.LineTypeList.First(t => t.E == Enum_LineType.Polygen3);
            free.KeyPoints[1].K = 2;
            var kps = free.GetKeyPoints();
            // The cubic uses absolute x: its slope at 50 equals K, and it passes through (50, 75).
            Assert.Equal(2, kps[1].Poly3.GetVelocity(50), 6);
            Assert.Equal(75, kps[1].Poly3.A3 * 50 * 50 * 50 + kps[1].Poly3.A2 * 50 * 50 + kps[1].Poly3.A1 * 50 + kps[1].Poly3.A0, 6);

            free.Remove(free.KeyPoints[1]);
            Assert.Equal(2, free.KeyPoints.Count);
            // After removal, the last point takes ID 1.
            Assert.Equal(1, free.KeyPoints[1].ID);
        }

        [Fact]
        public void MidProfileUsesItsPointsAsTheCurve()
        {
            var mid = new MidParams();
            // A new mid profile spans 0 to 10000. The added point sits at x 5000.
            mid.AddRight(mid.MidPoints[0]);
            mid.MidPoints[1].Y = 7000;
            var curve = CurveOf(mid);
            Assert.Equal(2, curve.GetKeyPointCount());
            Assert.Equal(new[] { new MidPoint(5000, 7000) }, Mids(curve, 1));
            mid.GetDimension(out double x0, out double x1, out double y0, out double y1);
            // The dimension stays 0 to 10000 on both axes even with a point at y 7000.
            Assert.Equal(new double[] { 0, 10000, 0, 10000 }, new[] { x0, x1, y0, y1 });
        }
    }
}
