using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 梯形图网络（程序段）：若干行，每格至多一个元件，格的右侧可以有一条竖线
    /// </summary>
    public class LadderNetworkModel : INotifyPropertyChanged, IDisposable, ILadderNetworkModel
    {
        #region 成员变量
        private bool isdisposed;
        private LadderDiagramModel parent;
        private int id;
        private string brief;
        private string description;
        private bool ismasked;
        private List<LadderRowModel> rows;
        private List<LadderUnitModel> children;
        private List<LadderUnitModel> vlines;
        private List<LadderLineComment> linecomments;
        private InstructionNetworkModel inst;
        #endregion

        #region 构造/析构
        public LadderNetworkModel(LadderDiagramModel _parent, int _id)
            : this(_parent, _id, 1, false)
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_parent">所属程序</param>
        /// <param name="_id">序号</param>
        /// <param name="_rowcount">行数</param>
        /// <param name="_ismasked">是否屏蔽（不参与编译）</param>
        public LadderNetworkModel(LadderDiagramModel _parent, int _id, int _rowcount, bool _ismasked)
        {
            parent = _parent;
            id = _id;
            brief = string.Empty;
            description = string.Empty;
            ismasked = _ismasked;
            rows = new List<LadderRowModel>();
            children = new List<LadderUnitModel>();
            vlines = new List<LadderUnitModel>();
            linecomments = new List<LadderLineComment>();
            inst = new InstructionNetworkModel(this);
            // Values below 1 become one row. The setter calls InvokeModify, which already reaches
            // the parent program during construction.
            RowCount = _rowcount;
        }

        /// <summary>
        /// 从数据流中读取一个网络
        /// </summary>
        public LadderNetworkModel(LadderDiagramModel _parent, BinaryReader reader)
            : this(_parent, 0, 1, false)
        {
            // Load replaces the single default row with the stored rows.
            Load(reader);
        }

        public bool IsDisposed { get { return isdisposed; } }

        public void Dispose()
        {
            if (isdisposed) return;
            isdisposed = true;
            // Dispose only empties the lists and drops the parent. Inst is left as it is.
            children.Clear();
            vlines.Clear();
            linecomments.Clear();
            rows.Clear();
            parent = null;
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        #region 属性
        public LadderDiagramModel Parent { get { return parent; } }
        /// <summary>在程序中的序号</summary>
        public int ID
        {
            get { return id; }
            // Assigning an equal ID returns early without an event.
            set { if (id == value) return; id = value; InvokePropertyChanged("ID"); }
        }
        /// <summary>标题</summary>
        public string Brief
        {
            get { return brief; }
            set { brief = value ?? string.Empty; InvokeModify(); InvokePropertyChanged("Brief"); }
        }
        /// <summary>注释</summary>
        public string Description
        {
            get { return description; }
            set { description = value ?? string.Empty; InvokeModify(); InvokePropertyChanged("Description"); }
        }
        /// <summary>是否屏蔽</summary>
        public bool IsMasked
        {
            get { return ismasked; }
            set { ismasked = value; InvokeModify(); InvokePropertyChanged("IsMasked"); }
        }
        /// <summary>行数，至少一行；减少行数时移除超出的元件</summary>
        public int RowCount
        {
            get { return rows.Count; }
            set
            {
                // Values below 1 are clamped to 1. Shrinking from 5 rows to 3 drops rows 3 and 4,
                // along with every unit, vertical line and line comment whose Y is 3 or more.
                int count = Math.Max(1, value);
                if (count == rows.Count) return;
                while (rows.Count < count) rows.Add(new LadderRowModel(this, rows.Count));
                if (rows.Count > count)
                {
                    rows.RemoveRange(count, rows.Count - count);
                    children.RemoveAll(u => u.Y >= count);
                    vlines.RemoveAll(u => u.Y >= count);
                    linecomments.RemoveAll(c => c.Y >= count);
                }
                InvokeModify();
                InvokePropertyChanged("RowCount");
            }
        }
        public IList<LadderRowModel> Rows { get { return rows; } }
        /// <summary>元件（不含竖线）</summary>
        public IEnumerable<LadderUnitModel> Children { get { return children; } }
        /// <summary>竖线：(X,Y)的竖线连接第X格右侧的第Y行与第Y+1行</summary>
        public IEnumerable<LadderUnitModel> VLines { get { return vlines; } }
        public IEnumerable<LadderLineComment> LineComments { get { return linecomments; } }
        /// <summary>指令表</summary>
        public InstructionNetworkModel Inst { get { return inst; } }
        #endregion

        #region 元件操作
        /// <summary>
        /// 放入一个元件，取代同一格中原有的元件，行数不够时增加；竖线放入竖线表
        /// </summary>
        public void Add(LadderUnitModel unit)
        {
            if (unit.Type == LadderUnitModel.Types.VLine) { AddV(unit); return; }
            // Each cell holds one unit, so any unit already at the same X and Y is dropped.
            children.RemoveAll(u => u.X == unit.X && u.Y == unit.Y);
            children.Add(unit);
            // The network grows to fit the unit. For example, Y=4 in a 2-row network sets RowCount
            // to 5.
            if (unit.Y >= RowCount) RowCount = unit.Y + 1;
            InvokeModify();
        }

        /// <summary>
        /// 放入一条竖线，同一位置已有竖线时不重复
        /// </summary>
        public void AddV(LadderUnitModel vline)
        {
            vlines.RemoveAll(u => u.X == vline.X && u.Y == vline.Y);
            vlines.Add(vline);
            // A vertical line at Y joins rows Y and Y+1, so it needs Y+2 rows. For example, Y=2
            // needs at least 4 rows.
            if (vline.Y + 1 >= RowCount) RowCount = vline.Y + 2;
            InvokeModify();
        }

        /// <summary>加入一条行注释</summary>
        public void AddLC(LadderLineComment comment)
        {
            // Comments are not checked for duplicates or for their row, so several may share a Y.
            linecomments.Add(comment);
            InvokeModify();
        }

        public void Remove(LadderUnitModel unit)
        {
            // InvokeModify runs only when the unit was actually in the list.
            if (children.Remove(unit)) InvokeModify();
        }

        public void RemoveV(LadderUnitModel vline)
        {
            if (vlines.Remove(vline)) InvokeModify();
        }

        /// <summary>第(x,y)格的元件，没有时为空</summary>
        public LadderUnitModel GetChild(int x, int y)
        {
            return children.FirstOrDefault(u => u.X == x && u.Y == y);
        }

        /// <summary>(x,y)位置的竖线，没有时为空</summary>
        public LadderUnitModel GetVLine(int x, int y)
        {
            return vlines.FirstOrDefault(u => u.X == x && u.Y == y);
        }

        /// <summary>第y1到第y2行（含）的竖线，按行再按列排序</summary>
        public IEnumerable<LadderUnitModel> GetVLineRangeY(int y1, int y2)
        {
            // The result is a copied array, so later changes to the vertical lines do not affect
            // it.
            return vlines.Where(u => u.Y >= y1 && u.Y <= y2).OrderBy(u => u.Y).ThenBy(u => u.X).ToArray();
        }

        /// <summary>
        /// 网络内容改变：指令表需要重新生成，工程被修改
        /// </summary>
        public void InvokeModify()
        {
            inst?.InvokeModify();
            parent?.InvokeModify();
        }
        #endregion

        #region 保存/读取
        /// <summary>
        /// 格式：行数、屏蔽、标题、注释、各行、元件、竖线、行注释
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            // The order must match Load. The row count comes first, and each row is written
            // without its own index.
            writer.Write(rows.Count);
            writer.Write(ismasked);
            writer.Write(brief);
            writer.Write(description);
            foreach (var row in rows) row.Save(writer);
            writer.Write(children.Count);
            foreach (var unit in children) unit.Save(writer);
            writer.Write(vlines.Count);
            foreach (var vline in vlines) vline.Save(writer);
            writer.Write(linecomments.Count);
            foreach (var comment in linecomments) comment.Save(writer);
        }

        public void Load(BinaryReader reader)
        {
            // All lists are emptied first, so loading replaces the content instead of adding to
            // it. Each row takes its Y from its position.
            children.Clear();
            vlines.Clear();
            linecomments.Clear();
            rows.Clear();
            int rowcount = reader.ReadInt32();
            ismasked = reader.ReadBoolean();
            brief = reader.ReadString();
            description = reader.ReadString();
            for (int y = 0; y < rowcount; y++)
            {
                var row = new LadderRowModel(this, y);
                row.Load(reader);
                rows.Add(row);
            }
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++) children.Add(LadderUnitModel.Create(this, reader));
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++) vlines.Add(LadderUnitModel.Create(this, reader));
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var comment = new LadderLineComment(this);
                comment.Load(reader);
                linecomments.Add(comment);
            }
            // A stream with zero rows still yields one row.
            if (rows.Count == 0) rows.Add(new LadderRowModel(this, 0));
            // Only the instruction list is refreshed. The parent program's InvokeModify is not
            // called here.
            inst.InvokeModify();
            InvokePropertyChanged("RowCount");
        }
        #endregion
    }
}
