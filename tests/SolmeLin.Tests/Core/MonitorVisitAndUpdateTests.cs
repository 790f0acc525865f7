using SolmeLin.Core.Models;
using SolmeLin.Core.Update;
using SolmeLin.Device;
using Xunit;

namespace SolmeLin.Tests.Core
{
    public class MonitorVisitAndUpdateTests
    {
        [Fact]
        public void VisitRefusesASecondAccessUntilCleared()
        {
            var project = new ProjectModel(null, "P", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            var table = new MonitorTable(new MonitorModel(project), "T");
            var v = new ValueModel(null, new ValueFormat("W", ValueModel.Types.Word));
            // D0V1 and D0Z1 share D0 but differ in index. A repeat of the same indexed name is
            // refused until VisitClear.
            Assert.Null(v.Assert("D0V1"));
            Assert.True(table.Visit(v));
            Assert.False(table.Visit(v));
            Assert.Null(v.Assert("D0Z1"));
            Assert.True(table.Visit(v));
            table.VisitClear();
            Assert.Null(v.Assert("D0V1"));
            Assert.True(table.Visit(v));
        }

        [Fact]
        public void IgnoringANoticeCountsOnceAndDisposeNeedsNoView()
        {
            var manager = new UpdateManager();
            var info = new Information(manager);
            manager.Children.Add(info);
            int changes = 0;
            manager.PropertyChanged += (s, e) => { if (e.PropertyName == "Count") changes++; };
            // Setting Ignore to the same value twice raises Count only once. The ignored notice is
            // not counted.
            info.Ignore = true;
            info.Ignore = true;
            Assert.Equal(1, changes);
            Assert.Equal(0, manager.Count);
            // Dispose must work with no view attached.
            manager.Dispose();
        }
    }
}
