/*
 * Float counterpart of the double comparison helpers with a looser default tolerance, covering
 * zero, equality and or-equal checks plus invariant-culture formatting.
 */
using System;
using System.Globalization;

namespace Jalmenex.Base.Extensions
{
    public static class FloatExtension
    {
        public static bool IsZero(this float val, float threshold = FLOAT_THRESHOLD)
        {
            return IsEqual(val, 0, threshold);
        }

        public static bool IsEqual(this float val, float val2, float threshold = FLOAT_THRESHOLD)
        {
            // The subtraction is done in float; e.g. 1.000001f and 1f differ by about 1e-6, which
            // is below 1e-5, so they are equal.
            return Math.Abs(val - val2) < threshold;
        }

        public static bool IsNotEqual(this float val, float val2, float threshold = FLOAT_THRESHOLD)
        {
            return !IsEqual(val, val2, threshold);
        }

        public static bool IsLessOrEqual(this float val, float val2, float threshold = FLOAT_THRESHOLD)
        {
            return (val < val2) || IsEqual(val, val2, threshold);
        }

        public static bool IsMoreOrEqual(this float val, float val2, float threshold = FLOAT_THRESHOLD)
        {
            return (val > val2) || IsEqual(val, val2, threshold);
        }

        #region converting

        /// <summary>
        /// Converts the numeric value of this instance to its equivalent string.
        /// </summary>
        public static string ToInvariantString(this float val)
        {
            return val.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToPrecisionString(this float value, int precision)
        {
            // Fixed-point format with the given number of decimals, e.g. precision 3 turns 1.5f
            // into 1.500.
            return value.ToString(string.Format("F{0}", precision), CultureInfo.InvariantCulture);
        }
        #endregion

        #region const
        /// <summary>
        /// 精度
        /// </summary>
        internal const float FLOAT_THRESHOLD = 0.00001F;
        #endregion
    }
}
