/*
 * Solves a square linear system by Gaussian elimination with row swaps, then back substitution.
 * The system is held as an augmented matrix whose rows hold count coefficients and then a
 * constant, and each row means coefficients·x + constant = 0, which is why the result is negated.
 * Rows are filled by a constructor or SetEquation, and Caculate then rewrites the matrix in place.
 */
using System;

namespace Draverio.DALVATO
{
    public class GaussLinear
        : IDisposable
    {
        private int count;
        private double[][] a;

        public GaussLinear(int _count)
        {
            count = _count;
            a = new double[count][];
            for (int i = 0; i < count; i++)
            {
                a[i] = new double[count + 1];
            }
        }

        /// <summary>
        /// Copies count + 1 values from each row, so every input row must be at least that long or
        /// Array.Copy throws.
        /// </summary>
        public GaussLinear(double[][] _a)
        {
            count = _a.Length;
            a = new double[count][];
            for (int i = 0; i < count; i++)
            {
                a[i] = new double[count + 1];
                Array.Copy(_a[i], a[i], count + 1);
            }
        }

        public void Dispose()
        {
            a = null;
            count = 0;
        }

        public int Count { get { return count; } }

        public void SetEquation(int line, double[] _a)
        {
            Array.Copy(_a, a[line], count + 1);
        }
        protected bool IsZero(double d)
        {
            return Math.Abs(d) <= 0.00000001;
        }
        /// <summary>
        /// Returns all NaN if some column has no entry above the IsZero threshold on or below the
        /// diagonal. Example: rows [1,1,-3] and [1,-1,-1] reduce to [0,-2,2], giving y = 1; row 0
        /// then becomes [1,0,-2], giving x = 2.
        /// </summary>
        public double[] Caculate()
        {
            double[] result = new double[count];
            double[] bas = null;
            for (int i = 0; i < count; i++)
            {
                result[i] = double.NaN;
            }
            for (int i = 0; i < count; i++)
            {
                // Uses the first row at or below i with a nonzero entry in column i as the pivot,
                // swapping row references.
                for (int j = i; j < count; j++)
                {
                    if (!IsZero(a[j][i]))
                    {
                        bas = a[j]; a[j] = a[i]; a[i] = bas; 
                        break;
                    }
                }
                if (IsZero(a[i][i])) { return result; }
                for (int j = i + 1; j < count; j++)
                {
                    if (!IsZero(a[j][i]))
                    {
                        double k = a[j][i] / a[i][i];
                        for (int l = i; l < (count + 1); l++)
                        {
                            a[j][l] = a[j][l] - a[i][l] * k;
                        }
                    }
                }
            }
            for (int i = count - 1; i >= 0; i--)
            {
                // Later columns of row i were already cleared, so a[i][count] is the reduced
                // constant; the loop below folds x[i] into the rows above.
                result[i] = - a[i][count] / a[i][i];
                for (int j = 0; j < i; j++)
                {
                    if(!IsZero(a[j][i]))
                    {
                        double k = a[j][i] / a[i][i];
                        for(int l = i; l < (count + 1); l++)
                        {
                            a[j][l] = a[j][l] - k * a[i][l];
                        }
                    }
                }
            }
            return result;
        }

    }
}
