namespace modernFVC.UISettings
{
    /// <summary>
    /// What the program remembers between runs; no code reads a setting yet.
    /// </summary>
    public class Settings
    {
    }
}
