/*
 * Holds one key point of a curve: its zone, position, velocity K, the type and point count of its
 * segment, and optional cubic or sine parameters. Setting E, X, Y, LineType, K or Resolution
 * stores the value and raises PropertyChanged with that property's name through IvProp. Poly3 and
 * Sin are plain fields that raise nothing. Curve reads LineType, K, X, Poly3 and Sin from a
 * segment's end point when it evaluates velocity and acceleration.
 */
namespace Draverio.DALVATO.Curves
{
    using System.ComponentModel;
    using System.Text;

#pragma warning disable 1591

    /// <summary>
    /// 表示关键点的类，每个关键点均根据所选曲线规定的总点数近似绘制出后缀的曲线。
    /// </summary>
    public class KeyPoint : INotifyPropertyChanged
    {

        private Enum_KeyPoint e;
        private double x;
        private double y;
        private Enum_LineType linetype;
        private double k;
        private int resolution;
        private Polygon3Params poly3;
        private SinParams sin;

        /// <summary>
        /// 初始化 Draverio.DALVATO.Curves.KeyPoint 的新实例。
        /// </summary>
        public KeyPoint(Enum_KeyPoint _e, double _x, double _y, double _k, Enum_LineType _linetype, int _resolution)
        {
            e = _e;
            x = _x;
            y = _y;
            k = _k;
            linetype = _linetype;
            resolution = _resolution;
            // Poly3 starts as an all-zero cubic, so its velocity and acceleration are 0 until it
            // is replaced. Sin starts null, which makes Curve fall back to 0 for sine segments.
            poly3 = new Polygon3Params();
        }

        /// <summary>
        /// 返回该关键点的数据的文本。
        /// </summary>
        public override string ToString()
        {
            // Example: X=10, Y=20, K=1.5 and Line format as (10,20)(K=1.5)(Line).
            return string.Format("({0},{1})(K={2})({3})", x, y, k, linetype);
        }

        /// <summary>
        /// 获取或设置该关键点所在区域的枚举值。
        /// </summary>
        public Enum_KeyPoint E
        {
            get
            {
                return e;
            }
            set
            {
                _SetE(value);
            }
        }
        /// <summary>
        /// 获取或设置该关键点的横坐标。
        /// </summary>
        public double X
        {
            get
            {
                return x;
            }
            set
            {
                _SetX(value);
            }
        }
        /// <summary>
        /// 获取或设置该关键点的纵坐标。
        /// </summary>
        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                _SetY(value);
            }
        }
        /// <summary>
        /// 获取或设置该关键点到下一关键点的曲线类型。
        /// </summary>
        public Enum_LineType LineType
        {
            get
            {
                return linetype;
            }
            set
            {
                _SetLineType(value);
            }
        }
        /// <summary>
        /// 获取或设置钢板运动到该关键点时的运行速度。
        /// </summary>
        public double K
        {
            get
            {
                return k;
            }
            set
            {
                _SetK(value);
            }
        }
        /// <summary>
        /// 获取或设置该关键点到下一关键点的插补点数。
        /// </summary>
        public int Resolution
        {
            get
            {
                return resolution;
            }
            set
            {
                _SetResolution(value);
            }
        }
        /// <summary>
        /// 获取或设置该关键点到下一关键点的三次曲线方程。
        /// </summary>
        public Polygon3Params Poly3
        {
            get
            {
                return poly3;
            }
            set
            {
                // Replacing the parameter object raises no notification, so bound views are not
                // told.
                poly3 = value;
            }
        }
        /// <summary>
        /// 获取或设置该关键点到下一关键点的正弦曲线方程。
        /// </summary>
        public SinParams Sin
        {
            get
            {
                return sin;
            }
            set
            {
                sin = value;
            }
        }

        private void _SetE(Enum_KeyPoint value)
        {
            e = value;
            IvProp("E");
        }
        private void _SetX(double value)
        {
            x = value;
            IvProp("X");
        }
        private void _SetY(double value)
        {
            y = value;
            IvProp("Y");
        }
        private void _SetLineType(Enum_LineType value)
        {
            linetype = value;
            IvProp("LineType");
        }
        private void _SetK(double value)
        {
            k = value;
            IvProp("K");
        }
        private void _SetResolution(int value)
        {
            resolution = value;
            IvProp("Resolution");
        }

        /// <summary>
        /// 获取区段名称。
        /// </summary>
        public string GetZoneString()
        {
            // Looks up a localized text keyed by the enum member's name, using the resources'
            // Culture. ResourceManager returns null when no entry exists.
            return Properties.Resources.ResourceManager.GetString(e.ToString(), Properties.Resources.Culture);
        }

        #region INotifyPropertyChanged 成员

        /// <summary>
        /// 当属性改变时发生。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 当子类调用该方法时，将触发属性值改变的通知。
        /// </summary>
        protected void IvProp(string name)
        {
            // Nothing is raised when no handler is attached; subclasses call this from their own
            // setters.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

    }

#pragma warning restore 1591
}
