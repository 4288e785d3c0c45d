/*
 * Checks that a string parses as a number. When Mul is 1 or more, the string must also be a whole
 * number containing no '.' or ','.
 */
using mcfvc.Models.Validation;
using System;
using System.Linq;

namespace modernFVC.Views
{
public class MulValidationRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }
        public double Mul { get; set; }
        public MulValidationRule(double mul)
        {
            Mul = mul;
        }

        public bool Check(string value)
        {
            // A null input becomes empty so the Contains calls below can run. Empty text then
            // fails either parse.
            string str = "";
            if (!string.IsNullOrEmpty(value))
                str = value;

            if (Mul >= 1)
            {
                // NumberStyles.Any lets int.TryParse accept text such as "1,000". The separator
                // check rejects it, so with Mul 2, "3" passes and "3.5" fails.
                var hasDotSeparator = str.Contains('.') || str.Contains(',');
                var result = int.TryParse(str, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out int _);
                return !hasDotSeparator && result;
            }

            return double.TryParse(str, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out _);
        }
    }
}
