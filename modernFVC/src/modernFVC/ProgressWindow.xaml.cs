/*
 * Runs a job on a background thread once the window has loaded, shows its progress through the
 * bound MinValue, MaxValue, Value and LabelText properties, and closes when the job ends or
 * throws. One constructor takes a job from the caller. The other uses Start as the job: Start
 * sizes the progress range from the element count and the read/write and all-setups flags, then
 * ThreadProc opens a data feeder on the device and reads or writes the elements. Each pass in
 * ThreadProc reports its progress into its own slice of that range. CancelCommand cancels the
 * shared token source, and its token is passed into every feeder call.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using modernFVC.Annotations;
using Configurator;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Windows.Input;
using modernFVC.ViewModels;
using System.Windows.Controls;
using modernFVC.Views;

namespace modernFVC
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window, INotifyPropertyChanged
    {
        private Device cfg;
        private readonly XmlElement[] _listElements;
        private readonly bool isRead;
        private DataFeeder df;
        private readonly bool _allSetups;

        private double _minValue;
        public double MinValue
        {
            get => _minValue;

            set
            {
                // The equality check raises PropertyChanged only when the value actually changes;
                // the other properties follow the same pattern.
                if (_minValue == value) return;
                _minValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// MaxValue starts at 1 so the range is not empty before a job sets its own.
        /// </summary>
        private double _maxValue = 1;
        public double MaxValue
        {
            get => _maxValue;

            set
            {
                if (_maxValue == value) return;
                _maxValue = value;
                OnPropertyChanged();
            }
        }

        private double _value;
        public double Value
        {
            get => _value;

            set
            {
                if (_value == value) return;
                _value = value;
                OnPropertyChanged();
            }
        }

        private string _labelText;
        /// <summary>
        /// Заголовок окна прогресса
        /// </summary>
        public string LabelText
        {
            get => _labelText;
            set
            {
                if (string.Equals(_labelText, value, StringComparison.Ordinal)) return;
                _labelText = value;
                OnPropertyChanged();
            }
        }

        private ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get => _cancelCommand;
            set
            {
                if (Equals(_cancelCommand, value)) return;
                _cancelCommand = value;
                OnPropertyChanged();
            }
        }

        private CancellationToken token;

        public ProgressWindow(string title, bool allSetups, Device cfg,
            XmlElement[] listElements, bool isRead, CancellationTokenSource source)
        {
            this.cfg = cfg;
            _allSetups = allSetups;
            _listElements = listElements;
            this.isRead = isRead;
            // Start is only invoked from the Loaded handler, not from this constructor.
            action = Start;
            LabelText = title;
            token = source.Token;
            // Cancelling only signals the token stored above; the feeder calls observe it through
            // that token.
            CancelCommand = new ActionCommand(v => { source.Cancel(); }, true);
            this.InitializeComponent();
            this.Loaded += ProgressWindow_Loaded;
            this.DataContext = this;
        }

        private Func<ProgressWindow, Task> action;

        /// <summary>
        /// This constructor leaves cfg, _listElements and the flags unset, so ThreadProc's null
        /// check would skip all feeder work if it were called from here.
        /// </summary>
        public ProgressWindow(string title, int min, int max, Func<ProgressWindow, Task> action, CancellationTokenSource source)
        {
            MinValue = min;
            MaxValue = max;


            this.action = action;
            InitializeComponent();
            token = source.Token;
            CancelCommand = new ActionCommand(v => { source.Cancel(); }, true);
            this.Loaded += ProgressWindow_Loaded;
            this.DataContext = this;
            LabelText = title;
       
        }

        private async void ProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The job runs on a thread-pool thread, and awaiting it brings any exception back
                // to this handler.
                await Task.Run(async () => await action(this));
            } catch (Exception ex)
            {
                // Any exception from the job is shown to the user, and the window still closes
                // afterwards.
                MessageWindow.Show(ex.Message,"Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                
            }

            // Close runs after the await, on both success and failure.
            Close();

        }

        private async Task Start(ProgressWindow progress)
        {
            MinValue = 0;

            // For example, 10 elements with a write on both setups give 10 * 2 * 2 = 40 as
            // MaxValue.
            if (isRead)
            {
                MaxValue = _listElements.Length;
            }
            else
            {
                // для записи умножаем на 2, так как запись == чтение + запись
                MaxValue = _listElements.Length*2;
            }

            if (_allSetups)
            {
                // для обеих уставок счетчик увеличиваем еще в 2 раза
                MaxValue = MaxValue * 2.0;
            }

            await ThreadProc();

        }


        public class DelayAction : ISpecificAction
        {
            /// <summary>
            /// Waits one second when the register address is 119; for any other address it returns
            /// at once.
            /// </summary>
            public async Task Do(int regAddress, int arrayId )
            {
                if (regAddress == 119)
                {
                    await Task.Delay(1000);
                }

    
                
            }
        }

        public async Task ThreadProc()
        {

           
            if (_listElements != null)
            {

                if (isRead)
                {
                    // Reading opens the feeder with OpenFeeder, while writing uses
                    // OpenFeederEnableEeprom.
                    df = cfg.OpenFeeder(null, false);
                }
                else
                {
                    df = cfg.OpenFeederEnableEeprom();
                }
                if (df != null)
                {
                    try
                    {

                        var delayAction = new DelayAction();

                        if (isRead)
                        {
                            df.ReadXmlData(_listElements, new Progress<int>(i => Value = i), true, token, false);

                            if (_allSetups)
                            {
                                // The second read pass differs only in its third argument and is
                                // shifted by half the range. For example, with 10 elements
                                // MaxValue is 20, so this pass reports i + 10.
                                df.ReadXmlData(_listElements, new Progress<int>(i => Value = i + MaxValue / 2), false, token, false);
                            }
                        }
                        else
                        {

                            if (!_allSetups)
                            {
                                // For a single setup, the write pass fills the first half of the
                                // range and the read-back fills the second. With 10 elements
                                // MaxValue is 20, so the read-back reports i + 10.
                                df.WriteXmlData(_listElements, new Progress<int>(i => Value = i), true, token, delayAction);
                                df.ReadXmlData(
                                            _listElements,
                                            new Progress<int>(i => Value = i + MaxValue * 1.0 / 2),
                                            true, token, false);

                            }
                            else
                            {

                                // With both setups the range is split into quarters: two writes,
                                // then two reads. For 10 elements MaxValue is 40, so the passes
                                // are offset by 0, 10, 20 and 30.
                                df.WriteXmlData(_listElements, new Progress<int>(i => Value = i), true, token, delayAction);
                                df.WriteXmlData(
                                            _listElements,
                                            new Progress<int>(i => Value = i + MaxValue * 1.0 / 4)
                                            , false, token, delayAction);

                                df.ReadXmlData(_listElements, new Progress<int>(i => Value = i + MaxValue * 2.0 / 4), true, token, false);
                                df.ReadXmlData(_listElements, new Progress<int>(i => Value = i + MaxValue * 3.0 / 4), false, token, false);

                            }
                        }
                    }                    
                    finally
                    {
                        // Uninit sits in finally so the feeder is released even when a pass throws
                        // or is cancelled.
                        df.Uninit();
                    }

                }

            }


            await Task.Delay(10);

        }


        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call means nothing is raised while no binding has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
