/*
 * Exposes an array of number strings and a bool check named for a value not being contained.
 */
namespace modernFVC.ViewModels
{
    public interface IFilter
    {
        string[] Numbers { get; }

        bool CheckNotContain(string value);
    }
}
