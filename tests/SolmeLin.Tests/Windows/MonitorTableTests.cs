using System.Linq;
using System.Xml.Linq;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using Xunit;

namespace SolmeLin.Tests.Windows
{
    public class MonitorTableTests
    {
        [Fact]
        public void TableRoundTripSharesOneStoreForTheSameValue()
        {
            var project = new ProjectModel(null, "P", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            var model = new MonitorModel(project);
            var table = new MonitorTable(model, "T");
            var vinfo = project.ValueManager["D0"];
            // A single store is shared by both elements.
            var store = new ValueStore(vinfo, ValueModel.Types.Word, ValueModel.Bases.INVALID, 0, 0);
            vinfo.Stores.Add(store);
            table.Add(new MonitorElement(table, store));
            table.Add(new MonitorElement(table, store));
            var xele = new XElement("Table");
            table.Save(xele);

            var loaded = new MonitorTable(model, "L");
            loaded.Load(xele);
            Assert.Equal(2, loaded.Children.Count);
            // Loading attaches both elements to the existing store instead of creating new ones.
            Assert.Same(store, loaded.Children[0].Store);
            Assert.Same(store, loaded.Children[1].Store);
            foreach (var element in table.Children.Concat(loaded.Children).ToArray())
            {
                // The store stays registered while any of the four elements still uses it. It is
                // removed only after the last one is disposed.
                Assert.Contains(store, vinfo.Stores);
                element.Dispose();
            }
            Assert.DoesNotContain(store, vinfo.Stores);
        }
    }
}
