using System.Linq;
using System.Threading;
using System.Xml.Linq;
using SolmeLin.Global;
using Xunit;

namespace SolmeLin.Tests.Global
{
    public class ProjectFileManagerTests
    {
        [Fact]
        public void RecentListKeepsTheNewestTenOnceEachAndSurvivesXml()
        {
            var manager = new ProjectFileManager(null);
            for (int i = 0; i < 12; i++)
            {
                manager.AddRecent("P" + i, "/projects/p" + i + ".ssp");
                // The pause gives every entry a distinct time.
                Thread.Sleep(2);
            }
            // Re-adding P5 moves it to the front instead of listing it twice. With twelve projects
            // added, the oldest, P0 and P1, fall off the ten-entry list.
            manager.AddRecent("P5", "/projects/p5.ssp");
            manager.AddBackup("P5", "/backup/p5_1.ssp");

            var xele = new XElement("ProjectFiles");
            manager.Save(xele);
            var loaded = new ProjectFileManager(null);
            loaded.Load(xele);

            var expected = new[] { 5, 11, 10, 9, 8, 7, 6, 4, 3, 2 }.Select(i => "/projects/p" + i + ".ssp");
            Assert.Equal(expected, manager.Recents.Select(r => r.FileName));
            Assert.Equal(expected, loaded.Recents.Select(r => r.FileName));
            // Times are compared as text, so the XML must keep them to the printed precision.
            Assert.Equal(manager.Recents.Select(r => r.Time.ToString()), loaded.Recents.Select(r => r.Time.ToString()));
            Assert.Equal("P5", loaded.Backups.Single().ProjName);
        }

        [Fact]
        public void BrokenEntriesAreSkippedWhenLoading()
        {
            // An unparsable time drops that entry alone. A backup without time or file is dropped
            // as well.
            var xele = XElement.Parse("<ProjectFiles><Recent Time='yesterday' Project='A' File='a.ssp'/>"
                + "<Recent Time='2024-01-31 13:05:09.1234567' Project='B' File='b.ssp'/><Backup Project='C'/></ProjectFiles>");
            var manager = new ProjectFileManager(null);
            manager.Load(xele);
            Assert.Equal("b.ssp", manager.Recents.Single().FileName);
            Assert.Empty(manager.Backups);
        }

        [Fact]
        public void HostModeDropsRecentsButKeepsBackups()
        {
            var xele = XElement.Parse("<ProjectFiles><Recent Time='2024-01-31 13:05:09.1234567' Project='A' File='a.ssp'/>"
                + "<Backup Time='2024-01-31 13:05:09.1234567' Project='A' File='a_1.ssp'/></ProjectFiles>");
            // In host mode, recents from the XML are ignored while backups still load.
            var manager = new ProjectFileManager(null) { IsHostMode = true };
            manager.Load(xele);
            Assert.Empty(manager.Recents);
            Assert.Equal("a_1.ssp", manager.Backups.Single().FileName);
        }
    }
}
