/*
 * Keeps one Settings object in memory and moves it to and from the JSON file at the constructor's
 * path. LoadSettings replaces it from disk and returns it; both SaveSettings overloads make an
 * object current and overwrite the file.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace modernFVC.UISettings
{
    /// <summary>
    /// Keeps <see cref="Settings"/> in a JSON file. A missing or unreadable file gives the defaults.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        private readonly string path;

        public SettingsManager(string path)
        {
            this.path = path;
        }

        public Settings Settings { get; private set; } = new Settings();

        public Settings LoadSettings()
        {
            try
            {
                // A missing file leaves the current Settings as they are. JSON that deserializes
                // to null gives a fresh Settings.
                if (File.Exists(path))
                    Settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path)) ?? new Settings();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Settings = new Settings();
            }
            return Settings;
        }

        public void SaveSettings(Settings settings)
        {
            Settings = settings;
            File.WriteAllText(path, JsonConvert.SerializeObject(settings, Formatting.Indented));
        }

        public void SaveSettings()
        {
            SaveSettings(Settings);
        }
    }
}
