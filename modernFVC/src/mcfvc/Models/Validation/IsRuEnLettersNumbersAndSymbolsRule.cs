/*
 * Rule that accepts Latin and Cyrillic letters, digits, period, comma, underscore and space.
 */
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace mcfvc.Models.Validation
{
    public class IsRuEnLettersNumbersAndSymbolsRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public bool Check(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            // Null counts as empty and passes; ё and Ё lie outside the а-я and А-Я ranges, so they
            // fail.
            Regex pattern = new Regex(@"^[a-zA-Zа-яА-Я0-9.,_ ]*$");
            return pattern.IsMatch(value);
        }
    }
}
