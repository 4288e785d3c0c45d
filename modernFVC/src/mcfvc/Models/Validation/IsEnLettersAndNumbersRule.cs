/*
 * Validation rule that accepts only ASCII letters and digits.
 */
namespace mcfvc.Models.Validation
{
    public class IsEnLettersAndNumbersRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public bool Check(string value)
        {
            // Null is treated as an empty string, which the pattern accepts because * allows zero
            // characters.
            if (value == null)
            {
                value = string.Empty;
            }

            System.Text.RegularExpressions.Regex pattern = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9]*$");
            return pattern.IsMatch(value);
        }
    }
}
