using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace modernFVC.Views
{
    /// <summary>
    /// Reads the "range" attribute of a parameter, "min-max", e.g. "0-650", "-10-20" or "0,5-2,5".
    /// A bound that is not a number is taken as the number of another parameter (brackets
    /// allowed, e.g. "0-[4-14]") whose "read" value gives the bound. A range that cannot be
    /// resolved gives (0, 0), which the editors treat as no range.
    /// </summary>
    public static class ParamRange
    {
        private static readonly Regex Pattern = new Regex(@"^\s*(?<lo>-?[^-–—]+?)\s*[-–—]\s*(?<hi>.+?)\s*$");
        private static readonly Regex Number = new Regex(@"^[+-]?\d+([.,]\d+)?");

        public static Tuple<double, double> Parse(string range, Func<string, string> getParamRead)
        {
            var none = new Tuple<double, double>(0, 0);
            var match = Pattern.Match(range ?? "");
            if (!match.Success)
            {
                return none;
            }

            double? lo = Bound(match.Groups["lo"].Value, getParamRead);
            double? hi = Bound(match.Groups["hi"].Value, getParamRead);
            return lo.HasValue && hi.HasValue ? new Tuple<double, double>(lo.Value, hi.Value) : none;
        }

        private static double? Bound(string text, Func<string, string> getParamRead)
        {
            var number = Number.Match(text);
            if (!number.Success || text.StartsWith("[") || text.IndexOf('x') >= 0)
            {
                var read = getParamRead?.Invoke(text.Trim('[', ']', ' '));
                number = Number.Match(read ?? "");
                if (!number.Success)
                {
                    return null;
                }
            }

            return double.Parse(number.Value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
