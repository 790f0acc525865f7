using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 程序的FBD形式：按序号排列的FBD网络，与程序的梯形图网络按位置对应
    /// </summary>
    public class FBDDiagramModel : IFBDDiagramModel
    {
        private LadderDiagramModel parent;
        private ObservableCollection<FBDNetworkModel> children;

        /// <summary>构造一个只有一个空网络的FBD图</summary>
        public FBDDiagramModel(LadderDiagramModel _parent)
        {
            parent = _parent;
            children = new ObservableCollection<FBDNetworkModel>();
            // The diagram never has zero networks; the constructor, RemoveN and Load all keep at
            // least one.
            children.Add(new FBDNetworkModel(this, 0));
        }

        public LadderDiagramModel Parent { get { return parent; } }
        public IList<FBDNetworkModel> Children { get { return children; } }
        IEnumerable<IFBDNetworkModel> IFBDDiagramModel.Networks { get { return children; } }

        /// <summary>
        /// 在序号id处插入网络（如粘贴的网络），network为空时新建一个空网络
        /// </summary>
        public FBDNetworkModel AddN(int id, FBDNetworkModel network)
        {
            network = network ?? new FBDNetworkModel(this, id);
            // Removing first lets an existing network be moved; the call does nothing if the
            // network is absent. The index is clamped after the removal, so id 10 with 3 networks
            // appends at index 3.
            children.Remove(network);
            children.Insert(Math.Max(0, Math.Min(id, children.Count)), network);
            network.Parent = this;
            // IDs are rewritten to match positions after every insert or removal.
            Renumber();
            return network;
        }

        /// <summary>
        /// 移除网络，其Parent变为空。图不能没有网络，全部移除时补一个空网络。
        /// </summary>
        public void RemoveN(FBDNetworkModel network)
        {
            if (!children.Remove(network)) return;
            network.Parent = null;
            if (children.Count == 0) children.Add(new FBDNetworkModel(this, 0));
            Renumber();
        }

        private void Renumber()
        {
            for (int i = 0; i < children.Count; i++) children[i].ID = i;
            InvokeModify();
        }

        /// <summary>内容改变，所在的程序被修改</summary>
        public void InvokeModify()
        {
            parent?.InvokeModify();
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(children.Count);
            foreach (var network in children) network.Save(writer);
        }

        public void Load(BinaryReader reader)
        {
            // Old networks are detached before clearing. Load raises no modify notification, and
            // IDs come from the read order.
            foreach (var network in children.ToArray()) network.Parent = null;
            children.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var network = new FBDNetworkModel(this, i);
                network.Load(reader);
                children.Add(network);
            }
            // An empty saved diagram still yields one blank network.
            if (children.Count == 0) children.Add(new FBDNetworkModel(this, 0));
        }
    }
}
