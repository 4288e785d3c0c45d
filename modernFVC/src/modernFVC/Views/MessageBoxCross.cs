/*
 * Adapts the IMessageBox interface to MessageWindow. Each Show overload passes its arguments
 * unchanged to the matching MessageWindow.Show, running it through the injected UiThread's Invoke,
 * and returns the result the lambda captured.
 */
using Configurator;
using modernFVC.ViewModels;
using System.Windows;


namespace modernFVC.Views
{

    public class MessageBoxCross : IMessageBox
    {
        /// <summary>
        /// Set once by the constructor and used by every overload to run the window call.
        /// </summary>
        UiThread uiThread;
        public MessageBoxCross(UiThread uiThread)
        {
            this.uiThread = uiThread;
        }

        public MessageBoxResult Show(string messageBoxText)
        {
            // res starts as Cancel, so Cancel is what comes back if the lambda has not assigned it
            // by the time Invoke returns.
            MessageBoxResult res = MessageBoxResult.Cancel;
            uiThread.Invoke(() => res = MessageWindow.Show(messageBoxText));
            return res;
        }

        public MessageBoxResult Show(string messageBoxText, string caption)
        {
            MessageBoxResult res = MessageBoxResult.Cancel;
            uiThread.Invoke(() => res = MessageWindow.Show(messageBoxText,caption));
            return res;

        }


        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            MessageBoxResult res = MessageBoxResult.Cancel; ;
            uiThread.Invoke(() => res = MessageWindow.Show(messageBoxText, caption, button));
            return res;
        }

        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage boxImage)
        {
            MessageBoxResult res = MessageBoxResult.Cancel; ;
            uiThread.Invoke(() => res = MessageWindow.Show(messageBoxText,caption, button,boxImage));
            return res;
        }
    }
}
