using System;
using System.Linq;

namespace mcfvc.Models.Validation
{
    /// <summary>
    /// Length bound is inclusive. With Min 3, "ab" fails and "abc" passes.
    /// </summary>
    public class LengthRule : IValidationRule<string>
    {
        private int length;
        RangeType type;

        public string ValidationMessage { get; set; }

        /// <summary>
        /// При type = RangeType.Min, length устанавливает минимально допустимую длину строки.
        /// При type = RangeType.Max, length устанавливает максимально допустимую длину строки
        /// </summary>
        /// <param name="length"></param>
        /// <param name="type"></param>
        public LengthRule(int length, RangeType type)
        {
            this.length = length;
            this.type = type;
        }

        public bool Check(string value)
        {

            // Empty input passes even with a minimum, so pair this rule with IsNotNullOrEmptyRule
            // when input is required.
            if (String.IsNullOrEmpty(value))
            {
                return true;
            }

            switch (type)
            {
                case RangeType.Min:
                    return value.Length >= length;
                case RangeType.Max:
                    return value.Length <= length;
            }
            // A RangeType other than Min or Max always fails.
            return false;
        }

    }

}
