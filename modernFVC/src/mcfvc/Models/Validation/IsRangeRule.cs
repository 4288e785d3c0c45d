/*
 * Rule that passes when the string parses as an Int32 inside an inclusive range; the minimum is
 * either fixed or read from another object's Value.
 */
using System;

namespace mcfvc.Models.Validation
{
    public class IsRangeRule : IValidationRule<string>
    {
        private int min;

        private int max;

        private ValidatableObject<string> minObject;

        public string ValidationMessage { get; set; }

        public IsRangeRule(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// The minimum is parsed from that object's Value on every check; if it does not parse, the
        /// check fails.
        /// </summary>
        public IsRangeRule(ValidatableObject<string> min, int max)
        {
            this.minObject = min;
            this.max = max;
        }

        public bool Check(string value)
        {
            // Null or empty input fails, unlike the pattern rules.
            if (String.IsNullOrEmpty(value))
            {
                return false;
            }

            bool success;
            int currentValue;
            success = Int32.TryParse(value, out currentValue);
            if (minObject != null)
            {
                int minValue;
                // Example with min "5" and max 10: "7" passes, while "12" and "x" fail.
                if (success && Int32.TryParse(minObject.Value, out minValue) && currentValue >= minValue && currentValue <= max)
                {
                    return true;
                }
            }
            else if (success && currentValue >= min && currentValue <= max)
            {
                return true;
            }

            return false;
        }
    }
}
