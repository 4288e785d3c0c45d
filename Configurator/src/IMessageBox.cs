using System.Windows;

namespace Configurator
{
    /// <summary>
    /// Shows a message to the user; DataFeeder reports through it without knowing the window.
    /// </summary>
    public interface IMessageBox
    {
        MessageBoxResult Show(string messageBoxText);
        MessageBoxResult Show(string messageBoxText, string caption);
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button);
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage boxImage);
    }
}
