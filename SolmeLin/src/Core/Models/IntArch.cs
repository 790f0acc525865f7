namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 插补的一段圆弧，整数坐标
    /// </summary>
    public class IntArch : Polyline
    {
        public IntArch(LadderUnitModel _parent) : base(_parent, false)
        {
            // All five operands always exist whatever the Type; Type decides which ones are used.
            R = CreateValue("R"); CX = CreateValue("CX"); CY = CreateValue("CY"); OX = CreateValue("OX"); OY = CreateValue("OY");
        }

        public ArchTypes Type { get; set; }
        /// <summary>半径（两点圆弧）</summary>
        public ValueModel R { get; private set; }
        public Directions Dir { get; set; }
        public Quadrants Qua { get; set; }
        /// <summary>经过的点（三点圆弧）</summary>
        public ValueModel CX { get; private set; }
        public ValueModel CY { get; private set; }
        /// <summary>圆心（整圆）</summary>
        public ValueModel OX { get; private set; }
        public ValueModel OY { get; private set; }
    }
}
