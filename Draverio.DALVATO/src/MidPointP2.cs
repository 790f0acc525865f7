/*
 * Writes n points strictly between (x0, y0) and (x1, y1) on a parabola that starts with slope k0.
 * It uses fixed-point reals held as an integer part plus a non-negative fraction scaled by about
 * 2^31. The private helpers carry and borrow between the two parts. Execute derives per-step
 * increments with them, then steps along a slope that grows by a constant amount.
 */
namespace Draverio.DALVATO
{
    public class MidPointP2
    {
        /// <summary>
        /// Negative values are floored so the fraction stays non-negative: -1.25 gives i0 = -2 and
        /// a fraction of 0.75.
        /// </summary>
        private void Float_To_I2Real(float f, out int i0, out int i1)
        {
            i0 = (int)f;
            if (f == i0) { i1 = 0; return; }
            if (f < 0) { i0 = i0 - 1; }
            i1 = (int)((f - i0) * int.MaxValue);
        }
        private void I2Real_To_Float(int i0, int i1, out float f)
        {
            f = (float)i0; 
            f += (i1) / (float)int.MaxValue;
        }
        private void I2Real_Add(ref int i0, ref int i1, int j0, int j1)
        {
            i0 += j0;
            i1 += j1;
            // Fractions stay below 2^31, so a sum that sets bit 31 carries one into the integer
            // part.
            if ((i1 & 0x80000000) != 0)
            {
                i0 += 1;
                i1 = i1 & int.MaxValue;
            }
        }
        private void I2Real_Sub(ref int i0, ref int i1, int j0, int j1)
        {
            i0 -= j0;
            i1 -= j1;
            // A negative difference borrows one; its low 31 bits equal the difference plus 2^31.
            if ((i1 & 0x80000000) != 0)
            {
                i0 -= 1;
                i1 = i1 & int.MaxValue;
            }
        }
        private void I2Real_Mul(ref int i0, ref int i1, int j0, int j1)
        {
            long temp;
            long t1;
            temp = 0;
            t1 = 0;

            temp += (long)i0 * j0;
            t1 += (long)i0 * j1;
            t1 += (long)i1 * j0;
            t1 += ((long)i1 * j1) >> 31;

            i0 = (int)(temp + (t1 >> 31));
            i1 = (int)(t1 & int.MaxValue);
        }
        private void I2Real_Mul_I(ref int i0, ref int i1, int j)
        {
            long temp;

            temp = i1;
            temp *= j;
            i0 *= j;
            i0 += (int)(temp >> 31);
            i1 = (int)(temp & int.MaxValue);
        }
        private void I2Real_Div(ref int i0, ref int i1, int j0, int j1)
        {
            long temp;
            long divisor;

            temp = i0;
            divisor = j0;
            temp = temp << 31;
            temp = temp | (long)i1;
            divisor = divisor << 31;
            divisor = divisor | (long)j1;

            // A zero divisor leaves the dividend untouched, so when x1 equals x0, step_y stays y1
            // - y0.
            if (divisor == 0)
            {
                return;
            }

            i0 = (int)(temp / divisor);
            i1 = (int)((temp % divisor) * (float)int.MaxValue / divisor);
            if (i1 < 0)
            {
                i1 = i1 + int.MaxValue;
                i0 = i0 - 1;
            }
        }
        private void I2Real_Div_I(ref int i0, ref int i1, int j)
        {
            if (j == 0) { return; }
            long dividend;
            dividend = i1;
            dividend += (long)i0 << 31;

            i0 = (int)(dividend / ((long)j << 31));
            dividend = dividend % ((long)j << 31);
            if (dividend < 0)
            {
                dividend += ((long)j << 31);
                i0 = i0 - 1;
            }
            dividend /= j;
            i1 = (int)(dividend & int.MaxValue);
        }

        public void Execute(int x0, int y0, float k0, int x1, int y1, int n, int[] data)
        {
            int index = 0;
            int x = 0;
            int x_pt = 0;
            int step_x = x1 - x0;
            int step_x_pt = 0;
            int y = 0;
            int y_pt = 0;
            int step_y = y1 - y0;
            int step_y_pt = 0;

            // step_y becomes the chord slope, and step_x becomes the x distance per step over n +
            // 1 intervals.
            I2Real_Div(ref step_y, ref step_y_pt, step_x, step_x_pt);
            I2Real_Div_I(ref step_x, ref step_x_pt, n + 1);

            int k0_i, k0_pt;
            // dk0 = 2(chord - k0)/(n + 1), so the slope grows linearly and its average over the
            // span equals the chord slope.
            int dk0_i = step_y;
            int dk0_pt = step_y_pt;
            Float_To_I2Real(k0, out k0_i, out k0_pt);
            I2Real_Sub(ref dk0_i, ref dk0_pt, k0_i, k0_pt);
            I2Real_Mul_I(ref dk0_i, ref dk0_pt, 2);
            I2Real_Div_I(ref dk0_i, ref dk0_pt, n + 1);
            I2Real_Mul(ref k0_i, ref k0_pt, step_x, step_x_pt);
            I2Real_Mul(ref dk0_i, ref dk0_pt, step_x, step_x_pt);
            x = x0;
            x_pt = 0;
            y = y0;
            y_pt = 0;
            // Half an increment moves k0 to the slope at the middle of the first step. Example: x0
            // = y0 = 0, x1 = y1 = 4, k0 = 0 and n = 3 give (1,0), (2,1), (3,2), the floors of y =
            // x²/4.
            I2Real_Div_I(ref dk0_i, ref dk0_pt, 2);
            I2Real_Add(ref k0_i, ref k0_pt, dk0_i, dk0_pt);
            I2Real_Mul_I(ref dk0_i, ref dk0_pt, 2);

            while (n-- > 0)
            {
                I2Real_Add(ref x, ref x_pt, step_x, step_x_pt);
                I2Real_Add(ref y, ref y_pt, k0_i, k0_pt);
                // Only integer parts are stored, two per point, so data needs 2n entries.
                data[index++] = x;
                data[index++] = y;
                I2Real_Add(ref k0_i, ref k0_pt, dk0_i, dk0_pt);
            }
        }
    }
}
