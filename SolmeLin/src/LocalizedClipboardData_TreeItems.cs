/*
 * Holds a set of tree items for clipboard transfer and writes or reads them in binary form. Items
 * come from a tree selection, or start empty with the diagram constructor and are filled by Load,
 * which passes that diagram to each item. Save writes a length-prefixed header holding the first
 * item's type and the ladder X capacity, then the item count and each item, and Load reads the
 * same layout. Networks walks the items recursively and collects every node of network type.
 */
using SolmeLin.Core.Models;
using SolmeLin.Global;
using SolmeLin.Shell.Windows;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin
{
    public class LocalizedClipboardData_TreeItems : LocalizedClipboardData
    {
        private QuickTreeViewInfo[] items;
        private int ladderxcapacity;
        private LadderDiagramModel diagram;

        private List<LadderNetworkModel> networks;

        public LocalizedClipboardData_TreeItems(IEnumerable<QuickTreeViewInfo> _items)
        {
            items = _items.ToArray();
            networks = new List<LadderNetworkModel>();
            diagram = null;
            // Takes the global capacity at copy time so that Save carries it with the data.
            ladderxcapacity = GlobalSetting.LadderXCapacity;
        }

        public LocalizedClipboardData_TreeItems(LadderDiagramModel _diagram)
        {
            items = new QuickTreeViewInfo[0];
            networks = new List<LadderNetworkModel>();
            diagram = _diagram;
            this.ladderxcapacity = GlobalSetting.LadderXCapacity;
        }

        protected override void _Dispose()
        {
            base._Dispose();
            items = null;
            networks = null;
        }

        public override Types Type
        {
            get { return Types.TreeItems; }
        }

        public IList<QuickTreeViewInfo> Items
        {
            get { return items; }
        }

        public int LadderXCapacity
        {
            get { return ladderxcapacity; }
        }

        public LadderDiagramModel Diagram
        {
            get { return diagram; }
        }

        public IList<LadderNetworkModel> Networks
        {
            get
            {
                // The list is rebuilt on every read of this property, so a list returned earlier
                // changes on the next access.
                networks.Clear();
                foreach (var item in items)
                    _GetNetworks(item);
                return networks;
            }
        }

        private void _GetNetworks(QuickTreeViewInfo item)
        {
            // Depth-first; the children of a network node are still visited.
            if (item.Type == QuickTreeViewInfo.Types.Network)
                networks.Add((LadderNetworkModel)item.RelativeObject);
            foreach (var child in item.Children)
                _GetNetworks(child);
        }

        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            int filelength = 0;
            // The header length counts only the two ints written after it, which lets Load skip
            // extra header bytes.
            filelength += 2 * sizeof(int);  //TreeInfo length
            writer.Write(filelength);
            // With no items, the type slot holds the enum's default value.
            writer.Write(items.Length > 0 ? (int)items[0].Type : (int)default(QuickTreeViewInfo.Types));
            writer.Write(ladderxcapacity);
            writer.Write(items.Length);
            foreach (var item in items)
                item.Save(writer);
        }

        public override void Load(BinaryReader reader)
        {
            int filelength = reader.ReadInt32();
            filelength -= 2 * sizeof(int);//TreeInfo length
            // The stored item type is read and discarded.
            reader.ReadInt32();
            ladderxcapacity = reader.ReadInt32();
            // For example, a stored length of 12 leaves 4 bytes, which are skipped before the item
            // count is read.
            if (filelength > 0)//skip unknown data
                reader.ReadBytes(filelength);
            items = new QuickTreeViewInfo[reader.ReadInt32()];
            for (int i = 0; i < items.Length; ++i)
            {
                // diagram is null when this object was built from tree items.
                items[i] = new QuickTreeViewInfo(null, null, false);
                items[i].LoadFromClipboard(reader, diagram);
            }
        }
    }
}
