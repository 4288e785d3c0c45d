/*
 * Holds a fixed list of parameter numbers; CheckNotContain is true unless a value exactly equals
 * some entry, using case-sensitive ordinal comparison, and is always true for an empty list.
 */
namespace modernFVC.ViewModels
{
    public class WriteFilter : IFilter
    {
        public string[] Numbers { get; private set; }

        public WriteFilter(params string[] numbers)
        {
            Numbers = numbers;
        }

        public bool CheckNotContain(string value)
        {
            foreach (var item in Numbers)
            {
                if (item == value)
                {
                    return false;
                }
            }
            return true;
        }
    }

}
