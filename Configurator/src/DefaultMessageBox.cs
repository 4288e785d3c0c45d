/*
 * Implements IMessageBox by forwarding each of its four overloads, from text alone up to text,
 * caption, buttons and icon, unchanged to the matching WPF MessageBox.Show call and returning that
 * call's MessageBoxResult.
 */
using System.Windows;

namespace Configurator {
    public class DefaultMessageBox : IMessageBox {
        public MessageBoxResult Show(string messageBoxText) {
            return MessageBox.Show(messageBoxText);
        }

        public MessageBoxResult Show(string messageBoxText, string caption) {
            return MessageBox.Show(messageBoxText, caption);
        }

        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) {
            return MessageBox.Show(messageBoxText, caption, button);
        }

        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage boxImage) {
            return MessageBox.Show(messageBoxText, caption, button, boxImage);
        }
    }
}
