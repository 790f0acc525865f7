/*
 * Holds the coefficients of y = A3·x³ + A2·x² + A1·x + A0 and evaluates its first and second
 * derivatives. The two-point constructor fits the cubic through two key points so that its slope
 * at each point equals that point's K.
 */
namespace Draverio.DALVATO.Curves
{
#pragma warning disable 1591

    /// <summary>
    /// 表示三次曲线请求的方法。
    /// </summary>
    public class Polygon3Params
    {

        private double a3;
        private double a2;
        private double a1;
        private double a0;

        /// <summary>
        /// 初始化 Draverio.DALVATO.Curves.Polygon3Params 类的新实例。
        /// </summary>
        public Polygon3Params()
        {
        }

        /// <summary>
        /// 根据两个已知的关键点初始化 Draverio.DALVATO.Curves.Polygon3Params 类的新实例。
        /// </summary>
        public Polygon3Params(KeyPoint p0, KeyPoint p1)
        {
            double x0 = p0.X;
            double y0 = p0.Y;
            double k0 = p0.K;
            double x1 = p1.X;
            double y1 = p1.Y;
            double k1 = p1.K;
            double x05 = x0 * x0;
            double x03 = x05 * x0;
            double x15 = x1 * x1;
            double x13 = x15 * x1;
            // Each row lists the coefficients of a3, a2, a1 and a0, followed by the negated
            // right-hand side. The first two rows force y(x0)=y0 and y(x1)=y1, and the last two
            // force y'(x0)=k0 and y'(x1)=k1. x05 and x15 hold the squares, and x03 and x13 the
            // cubes.
            GaussLinear gl = new GaussLinear(
                new double[][]
                {
                    new double[]{ x03, x05, x0, 1, -y0 },
                    new double[]{ x13, x15, x1, 1, -y1 },
                    new double[]{ x05 * 3, x0 * 2, 1, 0, -k0 },
                    new double[]{ x15 * 3, x1 * 2, 1, 0, -k1 }
                });
            var ans = gl.Caculate();
            a3 = ans[0];
            a2 = ans[1];
            a1 = ans[2];
            a0 = ans[3];
        }

        /// <summary>
        /// 获取或设置该三次曲线方程的 x³ 的系数。
        /// </summary>
        public double A3
        {
            get { return a3; }
            set { a3 = value; }
        }
        /// <summary>
        /// 获取或设置该三次曲线方程的 x² 的系数。
        /// </summary>
        public double A2
        {
            get { return a2; }
            set { a2 = value; }
        }
        /// <summary>
        /// 获取或设置该三次曲线方程的 x 的系数。
        /// </summary>
        public double A1
        {
            get { return a1; }
            set { a1 = value; }
        }
        /// <summary>
        /// 获取或设置该三次曲线方程的常数项系数。
        /// </summary>
        public double A0
        {
            get { return a0; }
            set { a0 = value; }
        }

        /// <summary>
        /// 获取该曲线方程的速度。
        /// </summary>
        public double GetVelocity(double x)
        {
            // First derivative: with a3=1 and the other coefficients 0, x=2 gives 12.
            return 3 * a3 * x * x + 2 * a2 * x + a1;
        }
        /// <summary>
        /// 获取该曲线方程的加速度。
        /// </summary>
        public double GetAccelerate(double x)
        {
            // Second derivative: the same cubic at x=2 gives 12.
            return 6 * a3 * x + 2 * a2;
        }

    }

#pragma warning restore 1591
}
