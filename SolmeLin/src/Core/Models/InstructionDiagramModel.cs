using System.Linq;

using SolmeLin.Shell.Models;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 程序的指令表，由各网络的指令表组成
    /// </summary>
    public class InstructionDiagramModel
    {
        private LadderDiagramModel parent;
        private IViewModel view;

        public InstructionDiagramModel(LadderDiagramModel _parent)
        {
            parent = _parent;
        }

        public LadderDiagramModel Parent { get { return parent; } }
        /// <summary>指令表视图，未打开时为空</summary>
        public IViewModel View { get { return view; } set { view = value; } }
        /// <summary>是否有网络正在生成指令表</summary>
        public bool IsBlockCreating { get { return parent.Children.Any(n => n.Inst.IsBlockCreating); } }
        /// <summary>是否有网络需要重新生成</summary>
        public bool IsModified { get { return parent.Children.Any(n => n.Inst.IsModified); } }

        /// <summary>重新生成所有被修改的网络</summary>
        public void Update()
        {
            // ToArray snapshots the network list, so changes to it during generation do not break
            // the loop.
            foreach (var network in parent.Children.ToArray())
                if (network.Inst.IsModified) network.Inst.Update();
        }
    }
}
