/*
 * Rule that accepts only ASCII digits 0-9, with no sign or separator.
 */
namespace mcfvc.Models.Validation
{
    public class IsNumbersRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public bool Check(string value)
        {
            // Null is treated as empty, and empty input passes.
            if (value == null)
            {
                value = string.Empty;
            }

            System.Text.RegularExpressions.Regex pattern = new System.Text.RegularExpressions.Regex(@"^[0-9]*$");
            return pattern.IsMatch(value);
        }
    }
}
