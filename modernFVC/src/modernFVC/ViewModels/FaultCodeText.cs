namespace modernFVC.ViewModels
{
    /// <summary>A fault code as the parameter lists show coded values: "[code]-text".</summary>
    public static class FaultCodeText
    {
        public static string Format(string code, string description)
        {
            return "[" + code + "]-" + description;
        }
    }
}
