/*
 * Exposes a Settings property, a loader that returns Settings, and two save overloads: one takes a
 * Settings instance, the other takes nothing.
 */
using modernFVC.Project;
using modernFVC.ViewModels;
using System.Xml.Serialization;

namespace modernFVC.UISettings;

public interface ISettingsManager
{
    Settings Settings { get; }
    Settings LoadSettings();
    void SaveSettings(Settings settings);
    void SaveSettings();
}
