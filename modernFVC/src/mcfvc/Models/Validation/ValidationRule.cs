/*
 * Declares a generic rule contract with an editable message and a check method, plus a Min/Max
 * range selector.
 */
namespace mcfvc.Models.Validation;

public interface IValidationRule<T>
{
    public string ValidationMessage { get; set; }
    bool Check(T value);
}

public enum RangeType
{
    Min,
    Max
}
