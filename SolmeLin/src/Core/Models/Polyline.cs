namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 插补的一段直线：终点、定位方式、加减速时间和速度。坐标为整数或浮点（由构造时的类型决定）。
    /// </summary>
    public class Polyline
    {
        /// <summary>终点是绝对坐标还是相对起点</summary>
        public enum Modes { Absolute, Relative }
        /// <summary>圆弧类型：两点加半径、三点、整圆</summary>
        public enum ArchTypes { TwoPoint, ThreePoint, Circle }
        /// <summary>圆弧方向</summary>
        public enum Directions { Unclockwise, Clockwise }
        /// <summary>两点圆弧取劣弧还是优弧</summary>
        public enum Quadrants { Inferior, Optimal }

        public Polyline(LadderUnitModel _parent, bool _isfloat)
        {
            Parent = _parent;
            // This must be set before the values below, because CreateValue reads IsFloat and
            // Parent.
            IsFloat = _isfloat;
            // All five values share one data type, fixed at construction: Float when _isfloat is
            // true, DWord otherwise.
            X = CreateValue("X"); Y = CreateValue("Y"); AC = CreateValue("AC"); DC = CreateValue("DC"); V = CreateValue("V");
        }

        protected ValueModel CreateValue(string name)
        {
            return new ValueModel(Parent, new ValueFormat(name, IsFloat ? ValueModel.Types.Float : ValueModel.Types.DWord));
        }

        public LadderUnitModel Parent { get; private set; }
        public bool IsFloat { get; private set; }
        public ValueModel X { get; private set; }
        public ValueModel Y { get; private set; }
        public Modes Mode { get; set; }
        /// <summary>加速时间</summary>
        public ValueModel AC { get; private set; }
        /// <summary>减速时间</summary>
        public ValueModel DC { get; private set; }
        /// <summary>速度</summary>
        public ValueModel V { get; private set; }

        /// <summary>段的种类和在指令中的序号</summary>
        public override string ToString()
        {
            // A segment not in its parent's list, or whose parent is not a POLYLINEModel, shows
            // index -1. The third segment of a list shows "#2 LINE".
            int index = (Parent as POLYLINEModel)?.Polylines.IndexOf(this) ?? -1;
            return string.Format("#{0} {1}", index, this is IntArch || this is FloatArch ? "ARCH" : "LINE");
        }
    }
}
