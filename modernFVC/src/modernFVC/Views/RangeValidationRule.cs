/*
 * Validates a string against one bound. The check passes when the value is at least RangeValue if
 * IsMin is set, and at most RangeValue otherwise.
 */
using FvcLcpLib.Common;
using mcfvc.Models.Validation;

namespace modernFVC.Views
{
public class RangeValidationRule : IValidationRule<string>
{
    public string ValidationMessage { get; set; }
    public double RangeValue { get; set; }
    public bool IsMin { get; set; }

    public RangeValidationRule(double rangeValue, bool isMin)
    {
        RangeValue = rangeValue;
        IsMin = isMin;
    }

    public bool Check(string value)
    {
        double res = value.ToDouble();

        // With RangeValue 10 and IsMin true, a converted 12 passes and 8 fails. A value equal to
        // the bound passes in both modes.
        if (IsMin)
            return res >= RangeValue;
        else
            return res <= RangeValue;
    }
}
}
