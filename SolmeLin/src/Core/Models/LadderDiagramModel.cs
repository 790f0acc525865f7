using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;

using SolmeLin.Shell.Models;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 梯形图程序（主程序或子程序），由若干网络组成
    /// </summary>
    public class LadderDiagramModel : IModel, ILadderDiagramModel
    {
        #region 成员变量
        private bool isdisposed;
        private ProjectModel parent;
        private string name;
        private bool ismainladder;
        private string description;
        private string path;
        private ObservableCollection<LadderNetworkModel> children;
        private List<LadderDiagramArgument> args;
        private InstructionDiagramModel inst;
        private IViewModel view;
        private object qtvitem;
        private bool isexecuting;
        #endregion

        #region 构造/析构
        /// <summary>
        /// 构造一个只有一个空网络的程序
        /// </summary>
        /// <param name="_parent">所属工程</param>
        /// <param name="_name">程序名</param>
        /// <param name="_ismainladder">是否主程序</param>
        public LadderDiagramModel(ProjectModel _parent, string _name, bool _ismainladder)
        {
            parent = _parent;
            name = _name ?? string.Empty;
            ismainladder = _ismainladder;
            description = string.Empty;
            children = new ObservableCollection<LadderNetworkModel>();
            args = new List<LadderDiagramArgument>();
            inst = new InstructionDiagramModel(this);
            // A program always holds at least one network. ReplaceN and Load add an empty one back
            // whenever the list becomes empty.
            children.Add(new LadderNetworkModel(this, 0));
        }

        public bool IsDisposed { get { return isdisposed; } }

        public void Dispose()
        {
            // Calls after the first one return at once.
            if (isdisposed) return;
            isdisposed = true;
            // The view is cleared before the networks are disposed and the lists are emptied.
            View = null;
            foreach (var network in children) network.Dispose();
            children.Clear();
            args.Clear();
            parent = null;
            qtvitem = null;
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        #region 属性
        public ProjectModel Parent { get { return parent; } }
        IModel IModel.Parent { get { return parent; } }
        public string Name
        {
            get { return name; }
            // Assigning the current name returns early, with no InvokeModify and no change event.
            set { if (name == value) return; name = value ?? string.Empty; InvokeModify(); InvokePropertyChanged("Name"); }
        }
        public bool IsMainLadder
        {
            get { return ismainladder; }
            set { ismainladder = value; InvokePropertyChanged("IsMainLadder"); }
        }
        /// <summary>程序注释</summary>
        public string Description
        {
            get { return description; }
            set { description = value ?? string.Empty; InvokeModify(); InvokePropertyChanged("Description"); }
        }
        /// <summary>在工程树中的路径（以“.”分隔），为空表示放在子程序文件夹下</summary>
        public string Path
        {
            get { return path; }
            // Path may stay null. Save writes a flag before it, so a null path survives a save and
            // load.
            set { path = value; InvokeModify(); }
        }
        /// <summary>工程树中对应的结点</summary>
        public object QTVItem { get { return qtvitem; } set { qtvitem = value; } }
        public IList<LadderNetworkModel> Children { get { return children; } }
        public int NetworkCount { get { return children.Count; } }
        /// <summary>子程序参数</summary>
        public IList<LadderDiagramArgument> Args { get { return args; } }
        /// <summary>指令表</summary>
        public InstructionDiagramModel Inst { get { return inst; } }
        private FBDDiagramModel fbddiagram;
        /// <summary>程序的FBD形式，不是FBD程序时为空</summary>
        public FBDDiagramModel FBDDiagram { get { return fbddiagram; } set { fbddiagram = value; InvokeModify(); } }
        /// <summary>是否正在增删网络，此时网络序号可能尚未整理</summary>
        public bool IsExecuting { get { return isexecuting; } }
        public IViewModel View
        {
            get { return view; }
            set { ModelViews.Link(this, ref view, value); }
        }
        #endregion

        #region 网络操作
        /// <summary>
        /// 在序号id处插入一个网络，network为空时新建一个空网络
        /// </summary>
        public LadderNetworkModel AddN(int id, LadderNetworkModel network)
        {
            if (network == null) network = new LadderNetworkModel(this, id);
            // The index is clamped to the range 0..Count. For example, id 7 with 3 networks
            // becomes 3, which appends the network.
            network.ID = Math.Max(0, Math.Min(id, children.Count));
            ReplaceN(new LadderNetworkModel[] { }, new LadderNetworkModel[] { network });
            return network;
        }

        /// <summary>
        /// 在序号id处插入count个空网络
        /// </summary>
        public void AddNMore(int id, int count)
        {
            // A negative count creates no networks, but ReplaceN still runs, renumbers the
            // networks and raises a modify.
            var networks = new LadderNetworkModel[Math.Max(0, count)];
            for (int i = 0; i < networks.Length; i++)
                networks[i] = new LadderNetworkModel(this, id + i);
            ReplaceN(new LadderNetworkModel[] { }, networks);
        }

        /// <summary>
        /// 移除序号为id的网络（network为空时按序号查找）
        /// </summary>
        public void RemoveN(int id, LadderNetworkModel network)
        {
            if (network == null)
            {
                // An out-of-range id returns without any change or notification.
                if (id < 0 || id >= children.Count) return;
                network = children[id];
            }
            ReplaceN(new LadderNetworkModel[] { network }, new LadderNetworkModel[] { });
        }

        /// <summary>
        /// 移除olds，再把news按各自的ID插入，最后重新编号。程序不能没有网络，全部移除时补一个空网络。
        /// </summary>
        public void ReplaceN(IEnumerable<LadderNetworkModel> olds, IEnumerable<LadderNetworkModel> news)
        {
            // IsExecuting is true while IDs may not match positions. The finally block clears it
            // even if a copy throws.
            isexecuting = true;
            try
            {
                // olds is copied to an array first, so passing Children itself does not break the
                // loop while items are removed.
                foreach (var network in olds.ToArray())
                    children.Remove(network);
                // Inserting in ascending ID order puts each network at its final index. For
                // example, IDs 1 and 2 added to [A,B] give [A,n1,n2,B].
                foreach (var network in news.OrderBy(n => n.ID).ToArray())
                {
                    if (network.Parent != this)
                    {
                        // 其它程序的网络：复制到本程序
                        var stream = new MemoryStream();
                        // A network from another program is copied by saving it and loading it
                        // back. The source stays with its owner, and the copy takes the source's
                        // ID.
                        network.Save(new BinaryWriter(stream));
                        stream.Position = 0;
                        var copy = new LadderNetworkModel(this, new BinaryReader(stream));
                        copy.ID = network.ID;
                        children.Insert(Math.Max(0, Math.Min(network.ID, children.Count)), copy);
                    }
                    else
                    {
                        // The network is removed first so that re-inserting it does not leave a
                        // duplicate.
                        children.Remove(network);
                        children.Insert(Math.Max(0, Math.Min(network.ID, children.Count)), network);
                    }
                }
                if (children.Count == 0)
                    children.Add(new LadderNetworkModel(this, 0));
                // After renumbering, each network's ID equals its index.
                for (int i = 0; i < children.Count; i++)
                    children[i].ID = i;
            }
            finally
            {
                isexecuting = false;
            }
            // These run after the finally block, so they are skipped if an exception left the
            // method.
            InvokeModify();
            InvokePropertyChanged("NetworkCount");
        }

        /// <summary>程序内容改变</summary>
        public void InvokeModify()
        {
            parent?.InvokeModify(this);
        }
        #endregion

        #region 保存/读取
        /// <summary>
        /// 格式：名称、是否主程序、注释、路径、参数、网络
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            // The order must match Load: name, main flag, description, path flag and path,
            // arguments, networks, FBD flag and diagram.
            writer.Write(name);
            writer.Write(ismainladder);
            writer.Write(description);
            writer.Write(path != null);
            if (path != null) writer.Write(path);
            writer.Write(args.Count);
            foreach (var arg in args) arg.Save(writer);
            writer.Write(children.Count);
            foreach (var network in children) network.Save(writer);
            writer.Write(fbddiagram != null);
            fbddiagram?.Save(writer);
        }

        public void Load(BinaryReader reader)
        {
            name = reader.ReadString();
            ismainladder = reader.ReadBoolean();
            description = reader.ReadString();
            path = reader.ReadBoolean() ? reader.ReadString() : null;
            args.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // The argument starts with index i, and arg.Load then replaces it with the stored
                // id.
                var arg = new LadderDiagramArgument(this, i);
                arg.Load(reader);
                args.Add(arg);
            }
            // The current networks are disposed before the loaded ones replace them.
            foreach (var network in children) network.Dispose();
            children.Clear();
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var network = new LadderNetworkModel(this, reader);
                network.ID = i;
                children.Add(network);
            }
            // A stream with zero networks still yields one empty network.
            if (children.Count == 0)
                children.Add(new LadderNetworkModel(this, 0));
            fbddiagram = null;
            if (reader.ReadBoolean())
            {
                fbddiagram = new FBDDiagramModel(this);
                fbddiagram.Load(reader);
            }
            // Load does not call InvokeModify. Only change events are raised.
            InvokePropertyChanged("Name");
            InvokePropertyChanged("NetworkCount");
        }
        #endregion
    }
}
