/*
 * Tolerance-based comparisons for doubles, where equality means an absolute difference strictly
 * below a threshold and the or-equal checks accept either the strict comparison or that equality,
 * plus culture-independent string conversion.
 */
using System;
using System.Globalization;

namespace Jalmenex.Base.Extensions
{
    public static class DoubleExtension
    {
        public static bool IsZero(this double val, double threshold = DOUBLE_THRESHOLD)
        {
            return IsEqual(val, 0, threshold);
        }

        public static bool IsEqual(this double val, double val2, double threshold = DOUBLE_THRESHOLD)
        {
            // Strict less-than, so a difference exactly equal to the threshold counts as unequal
            // and NaN is never equal to anything; e.g. 1.00000005 and 1.0 differ by 5e-8 and are
            // equal under the default.
            return Math.Abs(val - val2) < threshold;
        }

        public static bool IsNotEqual(this double val, double val2, double threshold = DOUBLE_THRESHOLD)
        {
            return !IsEqual(val, val2, threshold);
        }

        /// <summary>
        /// No tolerance here, unlike the or-equal variants.
        /// </summary>
        public static bool IsLess(this double val, double val2)
        {
            return (val < val2);
        }

        public static bool IsLessOrEqual(this double val, double val2, double threshold = DOUBLE_THRESHOLD)
        {
            return (val < val2) || IsEqual(val, val2, threshold);
        }

        public static bool IsMore(this double val, double val2)
        {
            return (val > val2);
        }

        public static bool IsMoreOrEqual(this double val, double val2, double threshold = DOUBLE_THRESHOLD)
        {
            return (val > val2) || IsEqual(val, val2, threshold);
        }

        #region converting

        /// <summary>
        /// Converts the numeric value of this instance to its equivalent string.
        /// </summary>
        public static string ToInvariantString(this double val)
        {
            return val.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToPrecisionString(this double value, int precision)
        {
            // Builds a fixed-point format such as F2, so 3.14159 with precision 2 gives 3.14 with
            // a dot as separator.
            return value.ToString(string.Format("F{0}", precision), CultureInfo.InvariantCulture);
        }

        #endregion

        #region const

        /// <summary>
        /// 精度
        /// </summary>
        internal const double DOUBLE_THRESHOLD = 0.0000001;

        #endregion
    }
}
