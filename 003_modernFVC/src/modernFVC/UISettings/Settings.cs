namespace modernFVC.UISettings
{
    /// <summary>
    /// What the program remembers between runs.
    /// </summary>
    public class Settings
    {
        /// <summary>The project last opened or saved; the file dialogs start beside it.</summary>
        public string LastProjectPath { get; set; }
    }
}
