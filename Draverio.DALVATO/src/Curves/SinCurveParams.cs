/*
 * Holds the five constants of a sinusoidal motion segment and evaluates position, velocity and
 * acceleration at x; each output is the derivative of the one before it.
 */
using System;

namespace Draverio.DALVATO.Curves
{
    public class SinCurveParams
    {
        private double f;
        private double w;
        private double u;
        private double a;
        private double b;

        public SinCurveParams(double _f, double _w, double _u, double _a, double _b)
        {
            f = _f;
            w = _w;
            u = _u;
            a = _a;
            b = _b;
        }

        public double F { get { return f; } }

        public double W { get { return w; } }

        public double U { get { return u; } }

        public double A { get { return a; } }

        public double B { get { return b; } }

        public double GetMove(double x)
        {
            // Divides by w, so w must be nonzero; with f=2, w=1, u=0, a=0, b=0 the move at x=0 is
            // -2.
            return -f / w * Math.Cos(w * (x - u)) + a * x + b;
        }

        public double GetVelocity(double x)
        {
            return f * Math.Sin(w * (x - u)) + a;
        }

        public double GetAccelerate(double x)
        {
            return f * w * Math.Cos(w * (x - u));
        }

    }
}
