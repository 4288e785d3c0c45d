/*
 * Rule that passes when the checked string equals either a fixed string or, with the second
 * constructor, another object's current Value.
 */
namespace mcfvc.Models.Validation
{
    public class IsEqualRule : IValidationRule<string>
    {
        private string equalValue;

        private Models.Validation.ValidatableObject<string> ValidatableObj;

        public string ValidationMessage { get; set; }

        public IsEqualRule(string equalValue)
        {
            this.equalValue = equalValue;
        }

        public IsEqualRule(Models.Validation.ValidatableObject<string> ValidatableObj)
        {
            this.ValidatableObj = ValidatableObj;
        }

        public bool Check(string value)
        {
            // The other object's Value is re-read on every check, so later edits to that object
            // are taken into account.
            if (ValidatableObj != null)
            {
                equalValue = ValidatableObj.Value;
            }
            // Null input compares as an empty string; == on strings is ordinal and case-sensitive.
            if (value == null)
            {
                value = string.Empty;
            }
            return equalValue == value;
        }
    }
}
