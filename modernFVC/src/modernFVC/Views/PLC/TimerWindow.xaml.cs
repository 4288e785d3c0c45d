/*
 * Shows one Timer in a dialog bound to the window itself. It calls Deserialize on the TimeOut part
 * with the write tag. OK calls Serialize on the whole Timer with that tag and closes; Cancel and
 * the close hotkey only close.
 */
using System.Windows;
using System.Windows.Controls;
using modernFVC.Common.PLC;

namespace modernFVC.Views.PLC
{
    /// <summary>
    /// Логика взаимодействия для TimerWindow.xaml
    /// </summary>
    public partial class TimerWindow
    {
        public Timer Timer { get; set; }
        private string _writeTag;
        public TimerWindow(Timer timer, string writeTag)
        {
            InitializeComponent();
            Timer = timer;
            _writeTag = writeTag;
            DataContext = this;
            Title = $"Таймер {timer.Number}";
            // Here only TimeOut is deserialized, but Ok_OnClick serializes the whole Timer with
            // the same tag.
            timer.TimeOut.Deserialize(writeTag);
        }

        #region HotKeys
        private void CloseButton_Click(object sender, RoutedEventArgs e) { Close(); }
        #endregion

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            Timer.Serialize(_writeTag);
            Close();
        }
    }
}
