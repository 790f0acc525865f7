/*
 * Builds a two-piece sine-based curve between two key points that matches each point's position
 * and velocity K, split at xm. Evaluation picks the first piece for x up to and including xm and
 * the second piece beyond it. It then delegates position, velocity and acceleration to that
 * piece's SinCurveParams.
 */
using System;

namespace Draverio.DALVATO.Curves
{
    /// <summary>
    /// 表示正弦曲线请求的方法。
    /// </summary>
    public class SinParams
    {
        private double xm;
        private SinCurveParams sin0, sin1;

        /// <summary>
        /// 初始化 Draverio.DALVATO.Curves.SinParams 类的新实例。
        /// </summary>
        public SinParams(KeyPoint kp0, KeyPoint kp1)
        {
            double x0 = kp0.X;
            double y0 = kp0.Y;
            double vk0 = kp0.K;
            double x1 = kp1.X;
            double y1 = kp1.Y;
            double vk1 = kp1.K;
            // 先求解 Sin0 的四个参数。
            double a = 4 * (x0 - x1);
            double b = -4 * (y0 - y1) - 2 * (vk0 - vk1) * (x0 - x1);
            double c = (vk1 - vk0) * (y1 - y0);
            // Solves a·s² + b·s + c = 0 with the + root first. If the resulting split point xm is
            // NaN or not strictly between x0 and x1, the − root is tried instead. A negative
            // discriminant makes both roots NaN.
            double sin0 = (-b + Math.Sqrt(b * b - 4 * a * c)) / (2 * a) - vk0;
            double cos0 = vk0 + sin0;
            xm = (y1 - y0) / (2 * cos0) + x0;
            if (double.IsNaN(xm) || xm <= x0 || xm >= x1)
            {
                sin0 = (-b - Math.Sqrt(b * b - 4 * a * c)) / (2 * a) - vk0;
                cos0 = vk0 + sin0;
                xm = (y1 - y0) / (2 * cos0) + x0;
            }
            double k = (vk1 + sin0 + cos0) / 2;
            double m = (sin0 + cos0 - vk1) / 2;
            double n = y0 - cos0 * x0;
            double p = y1 - k * x1;
            // 再求解 Sin1 的四个参数。
            double q = (x0 + xm) / 2;
            // f reduces to π/(xm−x0) and fp to π/(x1−xm). With x0=0, xm=10 and x1=30 this gives
            // q=5, f=π/10, ff=0 and fp=π/20.
            double f = -Math.PI / (2 * (x0 - q));
            double ff = (3 * xm - x1) / 2;
            double fp = 3 * Math.PI / (2 * (x1 - ff));
            // 参数无效时，退化为直线方程。
            if (double.IsNaN(xm) || double.IsNaN(q) || double.IsNaN(f) || double.IsNaN(ff) || double.IsNaN(fp) ||
                double.IsNaN(k) || double.IsNaN(m) || double.IsNaN(n) || double.IsNaN(p) ||
                double.IsInfinity(xm) || double.IsInfinity(q) || double.IsInfinity(f) || double.IsInfinity(ff) || 
                double.IsInfinity(fp) || double.IsInfinity(k) || double.IsInfinity(m) || double.IsInfinity(n) || 
                double.IsInfinity(p))
            {
                // The fallback sets xm to the midpoint and gives both pieces the chord slope
                // (y1−y0)/(x1−x0) with its matching intercept. It also zeroes sin0, m, q and ff,
                // and sets f and fp to 1.
                xm = (x1 + x0) / 2;
                ff = m = q = sin0 = 0;
                f = fp = 1;
                cos0 = k = (y1 - y0) / (x1 - x0);
                n = p = y1 - cos0 * x1;
            }
            this.sin0 = new SinCurveParams(sin0, f, q, cos0, n);
            sin1 = new SinCurveParams(m, fp, ff, k, p);
        }

        /// <summary>
        /// 获取速度缺省为匀速的横坐标点。
        /// </summary>
        public double GetMiddleX()
        {
            return xm;
        }
        /// <summary>
        /// 获取特定横坐标的曲线的方程式。
        /// </summary>
        public SinCurveParams GetSin(double x)
        {
            // A point exactly at xm belongs to the first piece.
            if (x <= xm)
            {
                return sin0;
            }
            else
            {
                return sin1;
            }
        }
        /// <summary>
        /// 获取特定横坐标的纵坐标。
        /// </summary>
        public double GetMove(double x)
        {
            return GetSin(x).GetMove(x);
        }
        /// <summary>
        /// 获取特定横坐标的速度值。
        /// </summary>
        public double GetVelocity(double x)
        {
            return GetSin(x).GetVelocity(x);
        }
        /// <summary>
        /// 获取特定横坐标的加速度值。
        /// </summary>
        public double GetAccelerate(double x)
        {
            return GetSin(x).GetAccelerate(x);
        }

    }
}
