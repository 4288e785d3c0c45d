/*
 * Rule that passes when the string differs from a fixed value; null is not normalised here, so
 * null and an empty string count as different.
 */
namespace mcfvc.Models.Validation
{
    public class IsNotEqualRule : IValidationRule<string>
    {
        private string equalValue;

        public string ValidationMessage { get; set; }

        public IsNotEqualRule(string equalValue)
        {
            this.equalValue = equalValue;
        }

        public bool Check(string value)
        {
            return equalValue != value;
        }
    }
}
