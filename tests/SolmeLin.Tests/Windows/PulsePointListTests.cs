using SolmeLin.Shell.Windows;
using Xunit;

namespace SolmeLin.Tests.Windows
{
    public class PulsePointListTests
    {
        [Fact]
        public void MoveTimeInterpolatesAtTheNewStart()
        {
            var list = new PulsePointList();
            list.AddLast(new PulsePoint(100, 1000));
            list.AddLast(new PulsePoint(200, 3000));
            list.AddLast(new PulsePoint(0, 4000));
            list.MoveTime(2000);
            // 2000 lies halfway between 1000 and 3000, so the new first point takes the value
            // halfway between 100 and 200: 150. The count stays 3.
            Assert.Equal(new PulsePoint(150, 2000), list.First());
            Assert.Equal(3, list.Count());
        }

        [Fact]
        public void MoveTimeBeforeTheFirstPointKeepsIt()
        {
            var list = new PulsePointList();
            list.AddLast(new PulsePoint(100, 1000));
            list.AddLast(new PulsePoint(200, 3000));
            // A new start before the first point leaves the list unchanged.
            list.MoveTime(500);
            Assert.Equal(new PulsePoint(100, 1000), list.First());
            Assert.Equal(2, list.Count());
        }

        [Fact]
        public void FullRingDropsTheOldestPoint()
        {
            var list = new PulsePointList();
            for (int i = 0; i < 20000; i++)
                list.AddLast(new PulsePoint(i % 2 == 0 ? 0 : 100, i));
            // The ring holds 19999 points, so the 20000th add drops the point at time 0.
            Assert.Equal(19999, list.Count());
            Assert.Equal(1, list.First().Time);
            Assert.Equal(19999, list.Last().Time);
        }

        [Fact]
        public void PrependingToAFullRingDropsTheNewestPoint()
        {
            var list = new PulsePointList();
            for (int i = 0; i < 19999; i++)
                list.AddLast(new PulsePoint(i % 2 == 0 ? 0 : 100, i));
            list.AddFirst(new PulsePoint(100, -1));
            Assert.Equal(19999, list.Count());
            Assert.Equal(-1, list.First().Time);
            // AddFirst on a full ring drops the newest point, at time 19998, so 19997 becomes
            // last.
            Assert.Equal(19997, list.Last().Time);
        }
    }
}
