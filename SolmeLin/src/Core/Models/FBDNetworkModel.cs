using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD网络（程序段）：Width列×Height行的格，元件不重叠，竖线画在格的右边
    /// </summary>
    public class FBDNetworkModel : IFBDNetworkModel, INotifyPropertyChanged
    {
        /// <summary>新网络的列数和行数</summary>
        public const int DefaultWidth = 8, DefaultHeight = 3;

        #region 成员变量
        private FBDDiagramModel parent;
        private int id;
        private int width;
        private int height;
        private string comment;
        private List<FBDUnitModel> children;
        private List<FBDVLineModel> vlines;
        #endregion

        public FBDNetworkModel(FBDDiagramModel _parent, int _id)
        {
            parent = _parent;
            id = _id;
            width = DefaultWidth;
            height = DefaultHeight;
            comment = string.Empty;
            children = new List<FBDUnitModel>();
            vlines = new List<FBDVLineModel>();
        }

        /// <summary>
        /// Empty delegates let these events be raised without null checks.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        /// <summary>元件加入或移除</summary>
        public event FBDUnitEventHandler UnitChanged = delegate { };
        /// <summary>插入了行或列</summary>
        public event FBDNetworkResizeEventHandler SizeChanged = delegate { };

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        #region 属性
        /// <summary>所属的FBD图，从图中移除后为空</summary>
        public FBDDiagramModel Parent
        {
            get { return parent; }
            // Assigning the current parent again raises no event.
            internal set { if (parent == value) return; parent = value; InvokePropertyChanged("Parent"); }
        }
        public int ID { get { return id; } set { id = value; InvokePropertyChanged("ID"); } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public string Comment
        {
            get { return comment; }
            // Null is stored as empty, because BinaryWriter.Write throws on a null string in Save.
            set { comment = value ?? string.Empty; InvokeModify(); InvokePropertyChanged("Comment"); }
        }
        public IEnumerable<FBDUnitModel> Children { get { return children; } }
        public IEnumerable<FBDVLineModel> VLines { get { return vlines; } }
        #endregion

        #region 查找
        /// <summary>覆盖(x,y)格的元件，没有或越界时为空</summary>
        public FBDUnitModel GetChild(int x, int y)
        {
            // A unit covers columns X to X + Width - 1, and likewise for rows. Out-of-range
            // coordinates match nothing.
            return children.FirstOrDefault(u => x >= u.X && x < u.X + u.Width && y >= u.Y && y < u.Y + u.Height);
        }
        IFBDUnitModel IFBDNetworkModel.GetChild(int x, int y) { return GetChild(x, y); }

        /// <summary>(x,y)格右边的竖线，没有或越界时为空</summary>
        public FBDVLineModel GetVLine(int x, int y)
        {
            return vlines.FirstOrDefault(v => v.X == x && v.Y == y);
        }
        IFBDUnitModel IFBDNetworkModel.GetVLine(int x, int y) { return GetVLine(x, y); }

        /// <summary>与从(x,y)起w列×h行的区域有重叠的元件</summary>
        public IEnumerable<FBDUnitModel> GetChildRange(int x, int y, int w, int h)
        {
            // This is a half-open overlap test. A unit at X = 2 with Width = 2 covers columns 2
            // and 3, so a region starting at column 4 does not overlap it.
            return children.Where(u => u.X < x + w && x < u.X + u.Width && u.Y < y + h && y < u.Y + u.Height);
        }

        /// <summary>从(x,y)起w列×h行的区域中的竖线</summary>
        public IEnumerable<FBDVLineModel> GetVLineRange(int x, int y, int w, int h)
        {
            return vlines.Where(v => v.X >= x && v.X < x + w && v.Y >= y && v.Y < y + h);
        }
        #endregion

        #region 编辑
        /// <summary>
        /// 加入元件。超出网络或与其它元件重叠时抛出InvalidOperationException。
        /// </summary>
        public void Add(FBDUnitModel unit)
        {
            // Vertical lines are kept in their own list and skip the unit overlap check, so they
            // may share cells with units.
            if (unit is FBDVLineModel)
            {
                AddV((FBDVLineModel)unit);
                return;
            }
            // Everything is checked before any state changes, so a throw leaves the network
            // untouched. A unit already in this network overlaps itself and is rejected.
            if (unit.X < 0 || unit.Y < 0 || unit.X + unit.Width > width || unit.Y + unit.Height > height
             || GetChildRange(unit.X, unit.Y, unit.Width, unit.Height).Any())
                throw new InvalidOperationException(string.Format("FBD unit {0} does not fit at ({1}, {2})", unit.Type.Name, unit.X, unit.Y));
            unit.Parent = this;
            children.Add(unit);
            InvokeModify();
            UnitChanged(this, new FBDUnitEventArgs(unit, FBDUnitEventArgs.Types.Add));
        }

        /// <summary>
        /// 加入竖线：必须在网络内且不在最后一行，同一格不能有两条
        /// </summary>
        public void AddV(FBDVLineModel vline)
        {
            // Y must be below height - 1. With the default height of 3, only rows 0 and 1 are
            // allowed.
            if (vline.X < 0 || vline.Y < 0 || vline.X >= width || vline.Y >= height - 1 || GetVLine(vline.X, vline.Y) != null)
                throw new InvalidOperationException(string.Format("FBD vertical line does not fit at ({0}, {1})", vline.X, vline.Y));
            vline.Parent = this;
            vlines.Add(vline);
            InvokeModify();
            UnitChanged(this, new FBDUnitEventArgs(vline, FBDUnitEventArgs.Types.Add));
        }

        /// <summary>移除元件或竖线</summary>
        public void Remove(FBDUnitModel unit)
        {
            // The object's type decides which list is searched. If nothing is removed, no event is
            // raised.
            bool removed = unit is FBDVLineModel ? vlines.Remove((FBDVLineModel)unit) : children.Remove(unit);
            if (!removed) return;
            InvokeModify();
            UnitChanged(this, new FBDUnitEventArgs(unit, FBDUnitEventArgs.Types.Remove));
        }

        /// <summary>
        /// 在第x列前插入w列、在第y行前插入h行：从x列（y行）起的元件和竖线向右（向下）平移
        /// </summary>
        public void Insert(int x, int y, int w, int h)
        {
            // Negative counts are treated as zero. If both are zero, nothing changes and no event
            // fires.
            w = Math.Max(0, w);
            h = Math.Max(0, h);
            if (w == 0 && h == 0) return;
            // The column and row checks apply independently, so one call can move a unit both
            // right and down.
            foreach (FBDUnitModel u in children.Concat<FBDUnitModel>(vlines))
            {
                if (u.X >= x) u.X += w;
                if (u.Y >= y) u.Y += h;
            }
            width += w;
            height += h;
            InvokeModify();
            InvokePropertyChanged("Width");
            InvokePropertyChanged("Height");
            // The event carries the inserted region, so listeners can shift what they display.
            SizeChanged(this, new FBDNetworkResizeEventArgs(x, y, w, h));
        }

        /// <summary>网络内容改变，所在的程序被修改</summary>
        public void InvokeModify()
        {
            parent?.InvokeModify();
        }
        #endregion

        #region 保存/读取
        /// <summary>
        /// 格式：注释、列数、行数、元件、竖线
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            // Load reads the fields in this same order.
            writer.Write(comment);
            writer.Write(width);
            writer.Write(height);
            writer.Write(children.Count);
            foreach (var unit in children) unit.Save(writer);
            writer.Write(vlines.Count);
            foreach (var vline in vlines) vline.Save(writer);
        }

        public void Load(BinaryReader reader)
        {
            comment = reader.ReadString();
            width = reader.ReadInt32();
            height = reader.ReadInt32();
            // Loading replaces the contents without raising UnitChanged or a modify notification;
            // only Width and Height notify.
            children.Clear();
            vlines.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Loaded units skip the bounds and overlap checks that Add applies.
                var unit = FBDUnitModel.Load(this, reader);
                unit.Parent = this;
                children.Add(unit);
            }
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // The cast throws InvalidCastException if a record does not load as a vertical
                // line.
                var vline = (FBDVLineModel)FBDUnitModel.Load(this, reader);
                vline.Parent = this;
                vlines.Add(vline);
            }
            InvokePropertyChanged("Width");
            InvokePropertyChanged("Height");
        }
        #endregion
    }
}
