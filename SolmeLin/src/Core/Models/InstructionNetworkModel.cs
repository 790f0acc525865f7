using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 网络的指令表：网络修改后标记IsModified，由Update（自动生成线程或视图）重新生成
    /// </summary>
    public class InstructionNetworkModel
    {
        private LadderNetworkModel parent;
        private List<string> insts;
        private bool ismodified;
        private bool isblockcreating;

        public InstructionNetworkModel(LadderNetworkModel _parent)
        {
            parent = _parent;
            insts = new List<string>();
            // Starts modified, so the first Update builds the list.
            ismodified = true;
        }

        public LadderNetworkModel Parent { get { return parent; } }
        /// <summary>指令行，按行再按列的顺序，每行为“指令名 参数…”</summary>
        public IList<string> Insts { get { return insts; } }
        /// <summary>网络在上次生成后是否被修改</summary>
        public bool IsModified { get { return ismodified; } }
        /// <summary>是否正在生成指令表</summary>
        public bool IsBlockCreating { get { return isblockcreating; } }

        /// <summary>网络内容改变时调用</summary>
        public void InvokeModify()
        {
            ismodified = true;
        }

        /// <summary>
        /// 按梯形图元件重新生成指令表（连线不产生指令）
        /// </summary>
        public void Update()
        {
            isblockcreating = true;
            try
            {
                var lines = new List<string>();
                // Rows first, then columns within a row. The snapshot keeps the loop valid if the
                // unit list changes.
                foreach (var unit in parent.Children.OrderBy(u => u.Y).ThenBy(u => u.X).ToArray())
                {
                    // Lines have no instruction name and produce no instruction.
                    if (string.IsNullOrEmpty(unit.InstName)) continue;
                    var sb = new StringBuilder(unit.InstName);
                    // foreach casts each child, so every child must be a ValueModel. For example,
                    // LD with operand X0 gives "LD X0".
                    foreach (ValueModel value in unit.Children)
                        sb.Append(' ').Append(value.Text);
                    lines.Add(sb.ToString());
                }
                // The whole list is swapped at once, so Insts never exposes a partial result.
                // References taken earlier keep the old lines.
                insts = lines;
                // Reached only on success. If generation throws, IsModified stays true and the old
                // lines remain.
                ismodified = false;
            }
            finally
            {
                isblockcreating = false;
            }
        }
    }
}
