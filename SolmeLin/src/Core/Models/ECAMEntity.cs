using System;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 凸轮表中的一点：主轴位置X、从轴位移Y，以及从上一点到这一点的曲线。
    /// 常量段匀速（速度比K）；正弦段分前后两半，每半速度比为 A + F·sin(W·t)（t为离该半起点的距离）。
    /// </summary>
    public class ECAMEntity
    {
        public enum Types { 常量, 正弦 }

        /// <summary>半段正弦曲线的参数</summary>
        public class Sine
        {
            public double A { get; set; }
            public double F { get; set; }
            public double W { get; set; }

            /// <summary>
            /// The W of 0 case in Move stays consistent with this: sin(0) is 0, so the velocity is
            /// A and the displacement is A·t.
            /// </summary>
            public double Velocity(double t) { return A + F * Math.Sin(W * t); }
            /// <summary>
            /// This is the derivative of Velocity with respect to t: F·W·cos(W·t).
            /// </summary>
            public double Accelerate(double t) { return F * W * Math.Cos(W * t); }
            /// <summary>从半段起点走过t的位移</summary>
            public double Move(double t) { return W == 0 ? A * t : A * t + F / W * (1 - Math.Cos(W * t)); }
        }

        /// <summary>
        /// This is the owning model; ID and Prev find this point by its position in parent.Items.
        /// </summary>
        private ECAMModel parent;

        public ECAMEntity(ECAMModel _parent)
        {
            parent = _parent;
            Sin1 = new Sine();
            Sin2 = new Sine();
        }

        /// <summary>在凸轮表中的序号</summary>
        public int ID { get { return parent.Items.IndexOf(this); } }
        /// <summary>上一点，第一点没有</summary>
        public ECAMEntity Prev { get { int i = ID; return i > 0 ? parent.Items[i - 1] : null; } }
        public double X { get; set; }
        public double Y { get; set; }
        /// <summary>到达这一点时的速度比</summary>
        public double K { get; set; }
        public Types Type { get; set; }
        public Sine Sin1 { get; private set; }
        public Sine Sin2 { get; private set; }

        public string X_S { get { return X.ToString(); } }
        public string Y_S { get { return Y.ToString(); } }
        public string K_S { get { return K.ToString(); } }
        public string Type_S { get { return Type.ToString(); } }

        /// <summary>主轴在x（上一点到这一点之间）时从轴的位移</summary>
        public double GetMove(double x)
        {
            var prev = Prev;
            // The first point has no curve before it, so its Y is returned for any x.
            if (prev == null) return Y;
            if (Type == Types.常量)
                return X == prev.X ? Y : prev.Y + (Y - prev.Y) * (x - prev.X) / (X - prev.X);
            // Sin1 runs from prev.X to the midpoint and Sin2 from the midpoint to X, each from its
            // own start. The second half adds Sin1's full displacement so the curve joins at xm.
            double xm = (prev.X + X) / 2;
            return x < xm ? prev.Y + Sin1.Move(x - prev.X) : prev.Y + Sin1.Move(xm - prev.X) + Sin2.Move(x - xm);
        }

        /// <summary>主轴在x时的速度比</summary>
        public double GetVelocity(double x)
        {
            var prev = Prev;
            // The first point and constant segments return K as it is, with no interpolation.
            if (prev == null || Type == Types.常量) return K;
            double xm = (prev.X + X) / 2;
            return x < xm ? Sin1.Velocity(x - prev.X) : Sin2.Velocity(x - xm);
        }

        /// <summary>主轴在x时的加速度比，常量段为0</summary>
        public double GetAccelerate(double x)
        {
            var prev = Prev;
            if (prev == null || Type == Types.常量) return 0;
            double xm = (prev.X + X) / 2;
            return x < xm ? Sin1.Accelerate(x - prev.X) : Sin2.Accelerate(x - xm);
        }
    }
}
