/*
 * Static numeric helpers with no state beyond one constant coefficient table, so they can be
 * called in any order. The standard normal CDF is built from rational polynomial approximations,
 * and its inverse is refined by one pass through that CDF. Normalize squashes the inverse, scaled
 * by a temperature, through a logistic curve. gammln evaluates a series over fixed coefficients,
 * and ScaleFloatToRange maps a value between spans.
 */
using System;
using UnityEngine;
using Random = System.Random;

namespace URandom
{
    public static class NormalDistribution
    {

        /// <summary>
        /// Calculates the standard normal cumulative distribution at the given value
        /// </summary>
        /// <returns>A double precision value between 0 and 1</returns>
        /// <param name="u">The value to evaluate</param>
        public static double StdNormalCDF(double u)
        {
            double sqrt2 = 1.41421356237309505;		// Square root of 2
            double y, z;

            // constants
            double[] a = { 1.161110663653770e-002,
		                   3.951404679838207e-001,
                           2.846603853776254e+001,
                           1.887426188426510e+002,
                           3.209377589138469e+003 };
            double[] b = { 1.767766952966369e-001,
		                   8.344316438579620e+000,
                           1.725514762600375e+002,
                           1.813893686502485e+003,
                           8.044716608901563e+003 };
            double[] c = { 2.15311535474403846e-8,
		                   5.64188496988670089e-1,
                           8.88314979438837594e+0,
                           6.61191906371416295e+1,
                           2.98635138197400131e+2,
                           8.81952221241769090e+2,
                           1.71204761263407058e+3,
                           2.05107837782607147e+3,
                           1.23033935479799725E+3 };
            double[] d = { 1.00000000000000000e+0,
		                   1.57449261107098347e+1,
                           1.17693950891312499e+2,
                           5.37181101862009858e+2,
                           1.62138957456669019e+3,
                           3.29079923573345963e+3,
                           4.36261909014324716e+3,
                           3.43936767414372164e+3,
                           1.23033935480374942e+3 };
            double[] p = { 1.63153871373020978E-2,
		                   3.05326634961232344e-1,
                           3.60344899949804439e-1,
                           1.25781726111229246e-1,
                           1.60837851487422766e-2,
                           6.58749161529837803e-4 };
            double[] q = { 1.00000000000000000e+0,
		                   2.56852019228982242e+0,
                           1.87295284992346047e+0,
                           5.27905102951428412e-1,
                           6.05183413124413191e-2,
                           2.33520497626869185e-3 };

            // NaN inputs produce NaN output
            if (System.Double.IsNaN(u))
            {
                return System.Double.NaN;
            }

            y = System.Math.Abs(u);

            // The cutoff is about 0.663; u = 0 lands here, giving y = 0 and a result of exactly
            // 0.5.
            if (y <= 0.46875 * sqrt2)
            {
                // evaluate erf() for |u| <= 0.46875 * sqrt2
                z = y * y;
                // Both polynomials are evaluated in nested (Horner) form; the ratio times the
                // signed u is added to 0.5, so negative u gives a value below 0.5.
                y = u * ((((a[0] * z + a[1]) * z + a[2]) * z + a[3]) * z + a[4]) / ((((b[0] * z + b[1]) * z + b[2]) * z + b[3]) * z + b[4]);
                return 0.5 + y;
            }

            // evaluate erfc() for |u| > 0.46875 * sqrt2
            z = System.Math.Exp(-y * y / 2) / 2;

            // Inputs from about 0.663 up to 4 use the c/d ratio; larger ones use the p/q series in
            // 2 / y² instead.
            if (y <= 4.0)
            {
                // The c/d ratio is evaluated at |u| divided by the square root of 2 and then
                // scaled by z = exp(-u²/2) / 2.
                y = y / sqrt2;
                y = ((((((((c[0] * y + c[1]) * y + c[2]) * y + c[3]) * y + c[4]) * y + c[5]) * y + c[6]) * y + c[7]) * y + c[8]) /
                    ((((((((d[0] * y + d[1]) * y + d[2]) * y + d[3]) * y + d[4]) * y + d[5]) * y + d[6]) * y + d[7]) * y + d[8]);
                y = z * y;
            }
            else
            {
                z = z * sqrt2 / y;
                y = 2 / (y * y);
                y = y * (((((p[0] * y + p[1]) * y + p[2]) * y + p[3]) * y + p[4]) * y + p[5]) /
                    (((((q[0] * y + q[1]) * y + q[2]) * y + q[3]) * y + q[4]) * y + q[5]);
                y = z * (0.5641895835477563 - y);
            }

            // invert tail for positive input
            return (u < 0.0) ? y : (1 - y);
        }

        /// <summary>
        /// Works on the smaller tail pLoq = min(p, 1 - p) and flips the sign for p above 0.5.
        /// Example: p = 0.5 gives q = 0 in the central branch, a zero correction and a result of 0.
        /// </summary>
        public static double StdNormalINV(double p)
        {
            // constants 
            double[] a = { -3.969683028665376e+001, 2.209460984245205e+002, -2.759285104469687e+002, 1.383577518672690e+002, -3.066479806614716e+001, 2.506628277459239e+000 };
            double[] b = { -5.447609879822406e+001, 1.615858368580409e+002, -1.556989798598866e+002, 6.680131188771972e+001, -1.328068155288572e+001 };
            double[] c = { -7.784894002430293e-003, -3.223964580411365e-001, -2.400758277161838e+000, -2.549732539343734e+000, 4.374664141464968e+000, 2.938163982698783e+000 };
            double[] d = { 7.784695709041462e-003, 3.224671290700398e-001, 2.445134137142996e+000, 3.754408661907416e+000 };

            // Check for invalid inputs and special cases

            if ((double.IsNaN(p)) || (p > 1.0) || (p < 0.0))
            {
                // NaN or p outside 0..1 gives NaN; the exact endpoints return negative and
                // positive infinity before any logarithm is taken.
                return double.NaN;
            }

            if (p == 0.0)
            {
                return -double.PositiveInfinity;
            }

            if (p == 1.0)
            {
                return double.PositiveInfinity;
            }

            // evaluate inverse erf

            double pLow = 2.4250000000000000E-2;	// Break-Point

            double q;
            double t;

            double pLoq = (p < (1.0 - p)) ? p : (1.0 - p);

            // Tails with pLoq at or below about 0.024 use the logarithmic branch, where sqrt(-2 ln
            // pLoq) grows as pLoq shrinks.
            if (pLoq > pLow)
            {
                // q between low and high
                q = (pLoq - 0.5);
                // pLoq never exceeds 0.5, so q here is zero or negative, matching the lower-tail
                // value the final sign flip expects.
                t = q * q;
                q = q * (((((a[0] * t + a[1]) * t + a[2]) * t + a[3]) * t + a[4]) * t + a[5]) / (((((b[0] * t + b[1]) * t + b[2]) * t + b[3]) * t + b[4]) * t + 1);
            }
            else
            {
                // q below low or above high
                t = Math.Sqrt(-2 * Math.Log(pLoq));
                q = (((((c[0] * t + c[1]) * t + c[2]) * t + c[3]) * t + c[4]) * t + c[5]) / ((((d[0] * t + d[1]) * t + d[2]) * t + d[3]) * t + 1);
            }

            // correct q

            t = StdNormalCDF(q) - pLoq;
            // The CDF error at q is rescaled and applied once, so the accuracy of the inverse
            // depends on StdNormalCDF.
            t = t * 2.506628274631 * Math.Exp(q * q / 2);
            q = q - t / (1 + q * t / 2);

            return (p > .5) ? -q : q;
        }
        // Temperature is used to vary the distribution
        // Larger numbers (up to 1) result in a flatter distribution (more variance)
        // Smaller numbers broaden the results (Normal distribution)
        public static double Normalize(double rn, float temperature)
        {
            // rn 0 and 1 become infinities, which the logistic step turns into 0 and 1; rn 0.5
            // gives 0.5.
            double retVal = StdNormalINV(rn);
            // An inverse value of 1 gives about 0.73 at temperature 1 but about 0.62 at
            // temperature 2, so larger temperatures pull results toward 0.5; a temperature of 0
            // gives infinities, or NaN when rn is 0.5.
            retVal = retVal / temperature;
            retVal = 1.0 / (1.0 + Math.Exp(-retVal));
            return retVal;
        }

    }
    public static class SpecialFunctions
    {
        private static double[] cof = new double[6] { 76.18009172947146, -86.50532032941678, 24.01409824083091, -1.231739572450155, 0.1208650973866179E-02, -0.5395239384953E-05 };

        public static double gammln(double xx)
        {
            double tmp = xx + 5.5;
            tmp -= (xx + 0.5) * System.Math.Log(tmp);
            double ser = 1.000000000190015;
            double x = xx;
            for (int j = 0; j <= 5; j++)
            {
                // x is pre-incremented, so the j-th term divides by xx + j + 1; for xx = 1 the
                // denominators run 2 through 7.
                ser += cof[j] / ++x;
            }
            return -tmp + System.Math.Log(2.5066282746310007 * ser / xx);
        }
        public static float ScaleFloatToRange(float x, float newMin, float newMax, float oldMin, float oldMax)
        {
            // Divides x by the ratio of the old span to the new span, then adds newMin. Example: x
            // 5, old 0..10, new 0..1 gives 5 / 10 + 0 = 0.5.
            return (x / ((oldMax - oldMin) / (newMax - newMin))) + newMin;
        }
    }
}
