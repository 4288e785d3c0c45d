/*
 * Rule that passes only for a string containing a non-whitespace character; null, whitespace-only
 * text and any value that is not a string all fail.
 */
namespace mcfvc.Models.Validation
{
    public class IsNotNullOrEmptyRule <T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }

            return !string.IsNullOrWhiteSpace(value as string);
        }
    }
}
