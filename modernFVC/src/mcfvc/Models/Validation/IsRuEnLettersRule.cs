/*
 * Rule that accepts only Latin and Cyrillic letters and spaces.
 */
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace mcfvc.Models.Validation
{
    public class IsRuEnLettersRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public bool Check(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            // Null counts as empty and passes; ё and Ё fall outside these ranges.
            Regex pattern = new Regex(@"^[a-zA-Zа-яА-Я ]*$");
            return pattern.IsMatch(value);
        }
    }
}
