namespace modernFVC.ViewModels
{
    /// <summary>
    /// ToString returns Text so lists show the option text rather than the type name.
    /// </summary>
    public class ItemValue
    {
        public int Value { get; set; }
        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
