/*
 * Shows a topmost window while an asynchronous operation runs, stepping an integer Value from 0 to
 * 99 in a loop until the operation ends. The constructor stores the operation. When the window
 * loads, a background task starts stepping Value and the operation is awaited. Whatever the
 * outcome, the finally block cancels the loop and closes the window. Value raises PropertyChanged
 * and the window is its own DataContext, so bindings in its markup follow the steps.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace LcpStand
{
    /// <summary>
    /// Логика взаимодействия для WaitWindow.xaml
    /// </summary>
    public partial class WaitWindow : Window,INotifyPropertyChanged
    {


        public event PropertyChangedEventHandler PropertyChanged;
        private Func<Task> action;

        private int _value;
        public int Value
        {
            get=>_value;
            set
            {
                if (_value == value)
                {
                    return;
                }
                _value = value;
                OnPropertyChanged();
            }
        }

        public WaitWindow(Func<Task> action)
        {

            this.action = action;
            InitializeComponent();
            Loaded += WaitWindow_Loaded;       
            DataContext = this;
            Topmost = true;

        }

        private async void WaitWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var tokenSource = new System.Threading.CancellationTokenSource();
            // Runs the stepping loop on a thread-pool thread, so Value changes are raised off the
            // UI thread.
            var task = Task.Factory.StartNew(async () => await loop(tokenSource.Token));
            try
            {
                // The finally block below runs even if the operation throws, so the window still
                // closes.
                await action();
            }
            finally
            {
                tokenSource.Cancel();
                task.Wait();
                Close();
            }
        }

        private async Task loop(System.Threading.CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                await UpdateCircle();
            }
        }

        private async Task UpdateCircle()
        {
            // Wraps 99 + 1 = 100 back to 0, so Value cycles through 0..99; each step then waits at
            // least 10 ms.
            Value += 1;
            if (Value >= 100)
            {
                Value = 0;
            }
            await Task.Delay(10);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }

    
}
