using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 顺控图（SFC）：按格排列的步、转移和跳转，每格至多一个单元
    /// </summary>
    public class SFCLadderModel : ISFCLadderModel
    {
        #region 成员变量
        private ProjectModel parent;
        private List<SFCUnitModel> children;
        #endregion

        public SFCLadderModel(ProjectModel _parent)
        {
            parent = _parent;
            children = new List<SFCUnitModel>();
        }

        /// <summary>
        /// 单元被加入、移除或移动后发出
        /// </summary>
        public event EventHandler<SFCLadderEventArgs> Post = delegate { };

        #region 属性
        public ProjectModel Parent { get { return parent; } }
        /// <summary>
        /// Read-only view, so edits go through Replace and Move, which raise Post.
        /// </summary>
        public IList<SFCUnitModel> Children { get { return children.AsReadOnly(); } }
        IEnumerable<ISFCUnitModel> ISFCLadderModel.SFCUnits { get { return children; } }
        #endregion

        #region 编辑
        /// <summary>第(x,y)格的单元，没有时为空</summary>
        public SFCUnitModel GetChild(int x, int y)
        {
            // The one-unit-per-cell rule means at most one unit can match.
            return children.FirstOrDefault(u => u.X == x && u.Y == y);
        }

        public void Add(IEnumerable<SFCUnitModel> units)
        {
            Replace(new SFCUnitModel[0], units);
        }

        public void Remove(IEnumerable<SFCUnitModel> units)
        {
            Replace(units, new SFCUnitModel[0]);
        }

        /// <summary>
        /// 移除olds，再按各自的坐标放入news（如粘贴的单元）。位置为负或已被占用时抛出InvalidOperationException，图不变。
        /// </summary>
        public void Replace(IEnumerable<SFCUnitModel> olds, IEnumerable<SFCUnitModel> news)
        {
            // Units not in the chart are dropped and do not appear in the event.
            var o = olds.Where(u => children.Contains(u)).ToArray();
            var n = news.ToArray();
            var rest = children.Except(o).ToList();
            // Checked before anything changes, so a throw leaves the chart and the units' parents
            // as they were.
            CheckPlace(rest, n);
            foreach (var unit in o) unit.Parent = null;
            foreach (var unit in n) unit.Parent = this;
            rest.AddRange(n);
            // Swaps the list itself. A Children view taken earlier still shows the old list.
            children = rest;
            InvokeModify();
            Post(this, new SFCLadderEventArgs(o, n, null));
        }

        /// <summary>
        /// 把units平移(dx, dy)。位置为负或与其它单元重叠时抛出InvalidOperationException，图不变。
        /// </summary>
        public void Move(IEnumerable<SFCUnitModel> units, int dx, int dy)
        {
            var m = units.Where(u => children.Contains(u)).ToArray();
            // All targets are computed before any unit moves. Units may therefore move into cells
            // vacated by others in the same set, and a uniform shift keeps them apart.
            var places = m.Select(u => new { X = u.X + dx, Y = u.Y + dy }).ToArray();
            var rest = children.Except(m).ToArray();
            if (places.Any(p => p.X < 0 || p.Y < 0 || rest.Any(u => u.X == p.X && u.Y == p.Y)))
                throw new InvalidOperationException("SFC units cannot be moved there");
            foreach (var unit in m)
            {
                unit.X += dx;
                unit.Y += dy;
            }
            InvokeModify();
            Post(this, new SFCLadderEventArgs(null, null, m));
        }

        private static void CheckPlace(IEnumerable<SFCUnitModel> rest, IList<SFCUnitModel> units)
        {
            // The cell key puts X in the high 32 bits and Y in the low 32 bits, for example (1, 2)
            // becomes 0x100000002. The uint cast keeps Y from sign-extending into X.
            var cells = new HashSet<long>(rest.Select(u => ((long)u.X << 32) | (uint)u.Y));
            foreach (var unit in units)
                if (unit.X < 0 || unit.Y < 0 || !cells.Add(((long)unit.X << 32) | (uint)unit.Y))
                    throw new InvalidOperationException(string.Format("SFC cell ({0}, {1}) is not free", unit.X, unit.Y));
        }

        /// <summary>内容改变，工程被修改</summary>
        public void InvokeModify()
        {
            parent?.InvokeModify(this);
        }
        #endregion

        #region 检查
        /// <summary>
        /// 检查各单元（设置CheckStatus和Message），返回有错误或警告的单元。
        /// 除单元本身的检查外：步不能重复，跳转目标必须是图中的步，步下方应有转移或分支。
        /// </summary>
        public IList<SFCUnitModel> Check()
        {
            foreach (var unit in children)
            {
                // Cleared first so results from an earlier check do not remain.
                unit.ClearCheck();
                unit.Check();
            }
            var steps = children.Where(u => u.IsStep).ToArray();
            // Every step sharing a duplicated name is marked, including the first one.
            foreach (var group in steps.GroupBy(u => u.Name).Where(g => g.Count() > 1))
                foreach (var unit in group)
                    unit.SetCheck(SFCUnitModel.Status.ERROR, string.Format("步{0}重复", unit.Name));
            foreach (var unit in children.Where(u => u.Type == SFCUnitModel.Types.Jump))
                if (!steps.Any(s => s.Name == unit.Name))
                    unit.SetCheck(SFCUnitModel.Status.ERROR, string.Format("跳转目标{0}不存在", unit.Name));
            foreach (var unit in steps)
                if (unit.Branches.Count == 0 && !(GetChild(unit.X, unit.Y + 1) is SFCTransformModel))
                    unit.SetCheck(SFCUnitModel.Status.WARNING, string.Format("步{0}后没有转移条件", unit.Name));
            return children.Where(u => u.CheckStatus != SFCUnitModel.Status.NORMAL).ToArray();
        }
        #endregion

        #region 保存/读取
        public void Save(BinaryWriter writer)
        {
            // The count comes first, then the units; Load reads them in the same order.
            writer.Write(children.Count);
            foreach (var unit in children) unit.Save(writer);
        }

        public void Load(BinaryReader reader)
        {
            // Loading raises neither Post nor InvokeModify, and the units are not checked against
            // the cell rule.
            children.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                children.Add(SFCUnitModel.Load(this, reader));
        }
        #endregion
    }
}
