/*
 * Holds a fixed list of number strings and reports whether a value is missing from it, using
 * exact, case-sensitive string equality.
 */
using modernFVC.ViewModels;
using System.Linq;

namespace modernFVC.Views
{

internal class SingleSetupFilter : IFilter
{
    public string[] Numbers { get; private set; }

    public SingleSetupFilter(params string[] numbers)
    {
        Numbers = numbers;
    }

    public bool CheckNotContain(string value)
    {
        return !Numbers.Contains(value);
    }
}
}
