/*
 * Plain data holder with a single settable Name string and no behaviour.
 */
namespace modernFVC.Views
{
    public class WiFiAccessPoint
    {
        public string Name { get; set; }
    }
}
