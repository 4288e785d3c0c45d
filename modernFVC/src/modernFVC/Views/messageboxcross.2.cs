/*
 * Implements IMessageBox by passing each call to the matching MessageWindow.Show overload inside
 * UiThread.Invoke and returning the button result that the lambda stored.
 */
using System.Windows;
using Configurator;
using modernFVC.ViewModels;

namespace modernFVC.Views
{
    public class MessageBoxCross : IMessageBox
    {
        //UiThread - для возможности работы из дочерних потоков 
        private UiThread uiThread;

        public MessageBoxCross(UiThread uiThread)
        {
            this.uiThread = uiThread;
        }

        public MessageBoxResult Show(string messageBoxText)
        {
            // res starts as Cancel and is what comes back if the lambda has not assigned it by the
            // time Invoke returns; the other overloads follow the same pattern.
            var res = MessageBoxResult.Cancel;
            uiThread.Invoke(() => { res = MessageWindow.Show(messageBoxText); });
            return res;
        }

        public MessageBoxResult Show(string messageBoxText, string caption)
        {
            var res = MessageBoxResult.Cancel;
            uiThread.Invoke(() => { res = MessageWindow.Show(messageBoxText, caption); });
            return res;
        }

        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var res = MessageBoxResult.Cancel;
            uiThread.Invoke(() => { res = MessageWindow.Show(messageBoxText, caption, button); });
            return res;
        }

        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button,
            MessageBoxImage boxImage)
        {
            var res = MessageBoxResult.Cancel;
            uiThread.Invoke(() => { res = MessageWindow.Show(messageBoxText, caption, button, boxImage); });
            return res;
        }
    }
}
