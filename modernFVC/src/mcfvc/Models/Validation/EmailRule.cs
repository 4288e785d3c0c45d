/*
 * Checks that a string has the form of an email address; null always fails.
 */
namespace mcfvc.Models.Validation
{
    public class EmailRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public bool Check(string value)
        {
            if (value == null)
                return false;

            // The anchors make the pattern cover the whole string, so a domain with no dot after
            // the @ fails, and each dot suffix needs 2 to 10 word characters.
            System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,10})+)$");
            System.Text.RegularExpressions.Match match = regEx.Match(value);
            return match.Success;
        }
    }
}
