/*
 * Polls a device for a user-chosen set of trend values, plots them live, and can export the
 * collected points to a text file. When the view becomes visible, a background loop starts. Every
 * UpdateTime it opens the feeder from cfg and reads the trends' XML elements; on success it posts
 * a UI-thread step that appends a time-stamped point to each enabled trend and may auto-scroll the
 * first axis. Series in the shared plotSeries collection are matched to trends by Title, and
 * InvalidatePlotFlag is bumped after each series change. Start, stop, read and write operations
 * stop the loop before using the feeder themselves and, on their normal path, restart it after
 * releasing the feeder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Configurator;
using Microsoft.Win32;
using modernFVC.Common;
using modernFVC.Models;
using modernFVC.Views;
using modernFVC.Views.m01;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Wpf;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Point = System.Windows.Point;
using Timer = System.Timers.Timer;

namespace modernFVC.ViewModels
{
    public class ChartsViewModel : BaseChartViewModel
    {
        private ICommand updateLinesVisibilityCommand;
        /// <summary>
        /// Change counter rather than a real value: UpdateTrand increments it after every series
        /// change, so each increment raises PropertyChanged for InvalidatePlotFlag.
        /// </summary>
        private int invalidatePlotFlag;
        private ICommand updateLinesColorCommand;
        private ObservableCollection<Trand<double>> trands;
        private int rowCount;
        private bool saveStorageEnable;
        private ICommand _saveStorageCommand;
        private string storagePath;
        /// <summary>
        /// Starts true, so auto-scrolling is active until something sets it false; LiveModeCommand
        /// sets it back to true.
        /// </summary>
        private bool isLiveMode = true;
        private ICommand liveModeCommand;
        private int _writePeriod;
        private bool _isStartCommandEnable;
        private bool _isStopCommandEnable;
        private ICommand _startCommand;
        private ICommand _stopCommand;
        private ICommand _selectCommand;
        private ComboModel _startSignalSource;
        private Visibility _startSignalSourceVisible;
        /// <summary>
        /// The series collection passed in by the caller. This class adds and removes LineSeries in
        /// it, keyed by Title, so a title shared by two trends would map both to the first matching
        /// series.
        /// </summary>
        private Collection<Series> plotSeries;
        private Device cfg;
        private Plot plot;
        /// <summary>
        /// OxyPlot time value, set when a storage file is chosen. SaveFile drops every point with
        /// an earlier X, so an export starts at the moment saving was switched on; until then it is
        /// 0 and no point is dropped.
        /// </summary>
        private double startTime;
        /// <summary>
        /// Replaced on every _UpdaterStart; _UpdaterStop cancels only the most recently created
        /// source.
        /// </summary>
        private CancellationTokenSource _updaterTokenSource;
        /// <summary>
        /// The tick currently running inside the polling loop. It is recreated on each iteration
        /// and is what _UpdaterStop waits on.
        /// </summary>
        private Task _updaterTask;

        public ICommand UpdateLinesVisibilityCommand
        {
            get => updateLinesVisibilityCommand;
            set
            {
                if (Equals(updateLinesVisibilityCommand, value)) return;
                updateLinesVisibilityCommand = value;
                OnPropertyChanged(nameof(UpdateLinesVisibilityCommand));
            }
        }

        public int InvalidatePlotFlag
        {
            get => invalidatePlotFlag;
            set
            {
                if (invalidatePlotFlag == value) return;
                invalidatePlotFlag = value;
                OnPropertyChanged(nameof(InvalidatePlotFlag));
            }
        }

        public ICommand UpdateLinesColorCommand
        {
            get => updateLinesColorCommand;
            set
            {
                if (Equals(updateLinesColorCommand, value)) return;
                updateLinesColorCommand = value;
                OnPropertyChanged(nameof(UpdateLinesColorCommand));
            }
        }

        public ObservableCollection<Trand<double>> Trands
        {
            get => trands;
            set
            {
                if (Equals(trands, value)) return;
                trands = value;
                OnPropertyChanged(nameof(Trands));
            }
        }

        public int RowCount
        {
            get => rowCount;
            set
            {
                if (rowCount == value) return;
                rowCount = value;
                OnPropertyChanged(nameof(RowCount));
            }
        }

        public bool SaveStorageEnable
        {
            get => saveStorageEnable;
            set
            {
                if (saveStorageEnable == value) return;
                saveStorageEnable = value;
                OnPropertyChanged(nameof(SaveStorageEnable));
            }
        }

        public ICommand SaveStorageCommand
        {
            get => _saveStorageCommand;
            set
            {
                if (Equals(_saveStorageCommand, value)) return;
                _saveStorageCommand = value;
                OnPropertyChanged(nameof(SaveStorageCommand));
            }
        }

        public string StoragePath
        {
            get => storagePath;
            set
            {
                if (string.Equals(storagePath, value, StringComparison.Ordinal)) return;
                storagePath = value;
                OnPropertyChanged(nameof(StoragePath));
            }
        }

        public bool IsLiveMode
        {
            get => isLiveMode;
            set
            {
                if (isLiveMode == value) return;
                isLiveMode = value;
                OnPropertyChanged(nameof(IsLiveMode));
            }
        }

        public ICommand LiveModeCommand
        {
            get => liveModeCommand;
            set
            {
                if (Equals(liveModeCommand, value)) return;
                liveModeCommand = value;
                OnPropertyChanged(nameof(LiveModeCommand));
            }
        }

        /// <summary>
        /// Period in seconds between polling ticks, mirrored into UpdateTime (for example 5 gives a
        /// 5 s delay). The loop reads UpdateTime on each iteration, so a new value applies from the
        /// next delay onward.
        /// </summary>
        public int WritePeriod
        {
            get => _writePeriod;
            set
            {
                if (_writePeriod == value) return;
                _writePeriod = value;
                UpdateTime = TimeSpan.FromSeconds(value);
                OnPropertyChanged(nameof(WritePeriod));
            }
        }

        public bool IsStartCommandEnable
        {
            get => _isStartCommandEnable;
            set
            {
                if (_isStartCommandEnable == value) return;
                _isStartCommandEnable = value;
                OnPropertyChanged(nameof(IsStartCommandEnable));
            }
        }

        public bool IsStopCommandEnable
        {
            get => _isStopCommandEnable;
            set
            {
                if (_isStopCommandEnable == value) return;
                _isStopCommandEnable = value;
                OnPropertyChanged(nameof(IsStopCommandEnable));
            }
        }

        public ICommand StartCommand
        {
            get => _startCommand;
            set
            {
                if (Equals(_startCommand, value)) return;
                _startCommand = value;
                OnPropertyChanged(nameof(StartCommand));
            }
        }

        public ICommand StopCommand
        {
            get => _stopCommand;
            set
            {
                if (Equals(_stopCommand, value)) return;
                _stopCommand = value;
                OnPropertyChanged(nameof(StopCommand));
            }
        }

        public ICommand SelectCommand
        {
            get => _selectCommand;
            set
            {
                if (Equals(_selectCommand, value)) return;
                _selectCommand = value;
                OnPropertyChanged(nameof(SelectCommand));
            }
        }

        public ComboModel StartSignalSource
        {
            get => _startSignalSource;
            private set
            {
                if (Equals(_startSignalSource, value)) return;
                _startSignalSource = value;
                OnPropertyChanged(nameof(StartSignalSource));
            }
        }

        public Visibility StartSignalSourceVisible
        {
            get => _startSignalSourceVisible;
            private set
            {
                if (_startSignalSourceVisible == value) return;
                _startSignalSourceVisible = value;
                OnPropertyChanged(nameof(StartSignalSourceVisible));
            }
        }

        public ICommand WriteComboItemCommand { get; }

        /// <summary>
        /// Keeps the plot, the series collection and the device configuration for later use. The
        /// commands are built in Init, except WriteComboItemCommand.
        /// </summary>
        public ChartsViewModel(Plot plot, Collection<Series> plotSeries, Device cfg, UiThread uiThread)
            : base(uiThread)
        {
            this.plotSeries = plotSeries;
            this.cfg = cfg;
            this.plot = plot;
            Title = "Графики";
            // Writes the bound combo's element to Setup1 with a no-op progress reporter and no way
            // to cancel.
            WriteComboItemCommand = new ActionCommand(obj =>
            {
                WriteComboItem(obj as ComboModel, SetupN.Setup1, new Progress<int>(), CancellationToken.None);
            });
        }

        /// <summary>
        /// Builds all commands and sets the timer interval to one second. Only for DeviceType.FVC
        /// is StartSignalSource created and watched, and Start/Stop left disabled until it reports
        /// value 2. Other device types get both commands enabled and the combo hidden, with
        /// StartSignalSource left null.
        /// </summary>
        public override void Init()
        {
            base.Init();
            UpdateLinesVisibilityCommand = InitUpdateLinesVisibilityCommand();
            UpdateLinesColorCommand = InitUpdateLinesColorCommand();
            Trands = new ObservableCollection<Trand<double>>();
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            SaveStorageCommand = InitSaveStorageCommand();
            StartCommand = InitStartCommand();
            StopCommand = InitStopCommand();
            SelectCommand = InitSelectCommand();
            LiveModeCommand = InitLiveModeCommand();
            if (cfg.DeviceType == DeviceType.FVC)
            {
                StartSignalSource = InitCombo(cfg.DeviceType == DeviceType.FVC5 ? "0.01" : "1.01");
                StartSignalSource.PropertyChanged += StartSignalSource_PropertyChanged;
                StartSignalSourceVisible = Visibility.Visible;
            }
            else
            {
                IsStartCommandEnable = true;
                IsStopCommandEnable = true;
                StartSignalSourceVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Wraps the settings item whose number attribute equals paramNumber in a ComboModel that
        /// converts its value with the integer XML (de)serializers.
        /// </summary>
        protected virtual ComboModel InitCombo(string paramNumber)
        {
            return new ComboModel(
                (XmlElement)cfg.settings.SelectSingleNode("//item[@number='" + paramNumber + "']"),
                XmlSerializers.IntSerializer,
                XmlSerializers.IntDeserializer);
        }

        /// <summary>
        /// Start and Stop are enabled together, and only while the selected item's value equals 2.
        /// </summary>
        private void StartSignalSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var val = StartSignalSource.SelectedItem.Value == 2;
            IsStartCommandEnable = val;
            IsStopCommandEnable = val;
        }

        public ICommand InitSaveStorageCommand()
        {
            return new ActionCommand(state =>
            {
                SaveStorageChecked((bool)state);
            });
        }

        /// <summary>
        /// Checking opens a save dialog with a default name built from port name, address and
        /// current time. Confirming stores the path and sets startTime to now; cancelling unchecks
        /// SaveStorageEnable again. Unchecking writes the enabled trends to StoragePath and reports
        /// success.
        /// </summary>
        public void SaveStorageChecked(bool state)
        {
            if (state)
            {
                var saveFileDialog = new SaveFileDialog()
                {
                    FileName = string.Format("{0},{1}_{2:yyyy-MM-dd_HH-mm-ss}", cfg.port.portname, cfg.address, DateTime.Now),
                    Filter = "Файл архива(*.csv)|*.csv",
                    DefaultExt = "csv",
                    AddExtension = true
                };

                var res = saveFileDialog.ShowDialog();
                if (res == true)
                {
                    StoragePath = saveFileDialog.FileName;
                    startTime = DateTimeAxis.ToDouble(DateTime.Now);
                }
                else
                {
                    SaveStorageEnable = false;
                }
            }
            else
            {
                SaveFile(Trands.Where(x => x.Enable), StoragePath);
                MessageWindow.Show("Файл архива успешно сохранен!\r\n" + StoragePath);
            }
        }

        /// <summary>
        /// Visibility and colour changes both go through UpdateTrand, which reapplies colour and
        /// adds or removes the series according to Enable.
        /// </summary>
        protected virtual ICommand InitUpdateLinesVisibilityCommand()
        {
            return new ActionCommand(trand => { UpdateTrand((Trand<double>)trand); });
        }

        protected virtual ICommand InitUpdateLinesColorCommand()
        {
            return new ActionCommand(trand => { UpdateTrand((Trand<double>)trand); });
        }

        /// <summary>
        /// Stops polling first so the command's own feeder use does not overlap a tick. It then
        /// writes a device-type-specific start value and restores the polling period from
        /// WritePeriod. If opening the feeder fails, the command returns with polling still
        /// stopped. A write exception is shown, and the feeder is still released before polling
        /// restarts.
        /// </summary>
        protected virtual ICommand InitStartCommand()
        {
            return new ActionCommand(v =>
            {
                _UpdaterStop();
                var feederRes = cfg.OpenFeeder(null, false, false);
                if (feederRes.IsError) return;
                var feeder = feederRes.Data;
                if (feeder != null)
                {
                    try
                    {
                        if (cfg.DeviceType == DeviceType.FVC)
                        {
                            feeder.WriteUInt16(0x2001, 1, 0);
                        }
                        else if (cfg.DeviceType == DeviceType.FVC4)
                        {
                            feeder.WriteUInt16(0x2001, 1, 0);
                        }
                        else if (cfg.DeviceType == DeviceType.FVC5)
                        {
                            feeder.WriteUInt16(0x2000, 1, 0);
                        }
                        else
                        {
                            // Device types other than the three FVC variants are started through a
                            // command word rather than a register write.
                            feeder.WriteCommandWord(0x047c, 0x0000);
                        }
                    }
                    catch (Exception e)
                    {
                        MessageWindow.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    feeder.Uninit();
                }

                UpdateTime = TimeSpan.FromSeconds(_writePeriod);
                _UpdaterStart();
            });
        }

        /// <summary>
        /// Performs one UI refresh without reading the device. Because UpdateTrands runs again,
        /// each enabled trend gets another point holding its current Value at the present time.
        /// </summary>
        protected virtual ICommand InitLiveModeCommand()
        {
            return new ActionCommand(v =>
            {
                IsLiveMode = true;

                if (uiThread != null)
                {
                    uiThread(UpdateTrands);
                    uiThread(() =>
                    {
                        // Auto-scroll needs auto mode, at least one trend with more than two
                        // points, and live mode; otherwise the axis is left where the user put it.
                        if (ChartSettings.IsAutoModeEnable &&
                            Trands.FirstOrDefault(x => x.DataPoints.Count > 2) != null)
                        {
                            if (IsLiveMode)
                            {
                                AutoScroll(plot.ActualModel.Axes[0]);
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Mirrors the start command with device-specific stop values. Unlike start, it does not
        /// reset UpdateTime before polling resumes.
        /// </summary>
        protected virtual ICommand InitStopCommand()
        {
            return new ActionCommand(v =>
            {
                _UpdaterStop();
                var feederRes = cfg.OpenFeeder(null, false, false);
                if (feederRes.IsError) return;
                var feeder = feederRes.Data;
                if (feeder != null)
                {
                    try
                    {
                        if (cfg.DeviceType == DeviceType.FVC)
                        {
                            feeder.WriteUInt16(0x2001, 6, 0);
                        }
                        else if (cfg.DeviceType == DeviceType.FVC4)
                        {
                            feeder.WriteUInt16(0x2001, 6, 0);
                        }
                        else if (cfg.DeviceType == DeviceType.FVC5)
                        {
                            feeder.WriteUInt16(0x2000, 5, 0);
                        }
                        else
                        {
                            feeder.WriteCommandWord(0x046c, 0);
                        }
                    }
                    catch (Exception e)
                    {
                        MessageWindow.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    feeder.Uninit();
                }

                _UpdaterStart();
            });
        }

        /// <summary>
        /// Opens the parameter selector as a modal dialog. Only when it reports new trends is the
        /// collection replaced and the plot series resynchronised on the UI thread.
        /// </summary>
        private ICommand InitSelectCommand()
        {
            return new ActionCommand(v =>
            {
                var window = new ChartsParamsSelectorWindow(cfg, Trands);
                window.ShowDialog();
                if (window.IsNewTrands())
                {
                    Trands = new ObservableCollection<Trand<double>>(window.GetData());

                    if (uiThread != null)
                    {
                        uiThread(UpdateTrandsData);
                    }
                }
            });
        }

        /// <summary>
        /// Hiding the view while saving is enabled writes the archive file, then stops polling.
        /// Showing it reloads the start-signal combo first for FVC devices, then starts polling.
        /// </summary>
        protected override void VisibleChanged(bool visible)
        {
            base.VisibleChanged(visible);

            if (!visible && SaveStorageEnable)
            {
                SaveFile(Trands.Where(x => x.Enable), StoragePath);
            }

            if (visible)
            {
                if (cfg.DeviceType == DeviceType.FVC)
                {
                    StartSignalSource.Deserialize();
                    _UpdaterStart();
                }
                else
                {
                    _UpdaterStart();
                }
            }
            else
            {
                _UpdaterStop();
            }
        }

        /// <summary>
        /// Runs on the polling loop's thread. The data read happens here, while point appending and
        /// scrolling are marshalled through uiThread, which works with the UI-bound Trands and
        /// plot. A false return ends the polling loop.
        /// </summary>
        private bool _UpdateTick(CancellationToken token)
        {
            var success = Update(token);
            if (success)
            {
                if (uiThread != null)
                {
                    uiThread(UpdateTrands);
                    uiThread(() =>
                    {
                        if (ChartSettings.IsAutoModeEnable &&
                            Trands.FirstOrDefault(x => x.DataPoints.Count > 2) != null)
                        {
                            if (IsLiveMode)
                            {
                                AutoScroll(plot.ActualModel.Axes[0]);
                            }
                        }
                    });
                }
            }

            return success;
        }

        /// <summary>
        /// Builds an array parallel to Trands, leaving null entries for trends without an XML
        /// element, and asks the feeder to read it. It returns false if the feeder cannot be opened
        /// or the read throws; in the throwing case the feeder is released before returning.
        /// </summary>
        public bool Update(CancellationToken token)
        {
            var success = false;
            var fvcXmlElements = new XmlElement[Trands.Count];
            for (var i = 0; i < Trands.Count; i++)
            {
                if (Trands[i].XmlElement != null) fvcXmlElements[i] = (XmlElement)Trands[i].XmlElement;
            }

            var feederRes = cfg.OpenFeeder(null, false, false);
            if (feederRes.IsError) return success;
            var feeder = feederRes.Data;
            if (feeder != null)
            {
                try
                {
                    success = feeder.ReadXmlData(fvcXmlElements, new Progress<int>(v =>
                    {
                    }), true, token);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    feeder.Uninit();
                    return false;
                }

                feeder.Uninit();
            }

            return success;
        }

        /// <summary>
        /// Every trend is deserialized, but only enabled ones get a point. All points from one call
        /// share the same timestamp, which SaveFile relies on when it lines values up in rows by
        /// exact X.
        /// </summary>
        private void UpdateTrands()
        {
            var now = DateTime.Now;
            foreach (var trand in Trands)
            {
                trand.Deserialize();

                if (!trand.Enable) continue;             
                trand.DataPoints.Add(new DataPoint(DateTimeAxis.ToDouble(now), trand.Value));            
            }
        }

        /// <summary>
        /// First removes series whose title matches no current trend, collecting them before
        /// removal because plotSeries cannot be changed while it is being enumerated. Then
        /// UpdateTrand adds or refreshes a series for each trend.
        /// </summary>
        private void UpdateTrandsData()
        {
            var changedSeries = new List<Series>();
            foreach (var plot in plotSeries)
            {
                var trand = Trands.FirstOrDefault(it => it.Title == plot.Title);
                if (trand == null)
                {
                    changedSeries.Add(plot);
                }
            }

            foreach (var item in changedSeries)
            {
                plotSeries.Remove(item);
            }

            foreach (var trand in Trands)
            {
                UpdateTrand(trand);
            }
        }

        /// <summary>
        /// A missing series is created with its ItemsSource bound to the trend's own DataPoints
        /// collection, so points appended later reach the plot after the next invalidation. A
        /// disabled trend has its points cleared and its series removed. Re-enabling it later
        /// creates a fresh, empty series.
        /// </summary>
        private void UpdateTrand(Trand<double> trand)
        {
            var plot = plotSeries.FirstOrDefault(x => x.Title == trand.Title);
            if (plot == null)
            {
                plot = new LineSeries
                {
                    Title = trand.Title,
                    MarkerType = MarkerType.Circle,
                    MarkerFill = Colors.White,
                    MarkerStroke = Color.FromRgb(0x96, 0xCC, 0xC8),
                    MarkerStrokeThickness = 1
                };

                plot.IsEnabled = true;

                plotSeries.Add(plot);
                plot.ItemsSource = trand.DataPoints;
            }

            plot.Color = trand.Color;

            if (!trand.Enable)
            {
                trand.DataPoints.Clear();
                var index = plotSeries.IndexOf(plotSeries.FirstOrDefault(x => x.Title == trand.Title));
                plotSeries.RemoveAt(index);               
                plot = null;
            }

            InvalidatePlotFlag++;
        }

        /// <summary>
        /// Produces a tab-separated text with a header row ("Время" plus trend titles), then one
        /// row per distinct timestamp at or after startTime, sorted ascending. Each row is
        /// formatted as HH:mm:ss followed by each trend's Y at exactly that X.
        /// </summary>
        private void SaveFile(IEnumerable<Trand<double>> trands, string filePath, string separator = "\t")
        {
            if (filePath == null) return;
            var result = "";

            //запись заголовка
            var titles = trands.Select(x => x.Title).ToList();
            result += "Время" + separator;
            result += string.Join(separator, titles.ToArray());

            var xVals = trands.SelectMany(x => x.DataPoints.Select(y => y.X)).ToList();
            xVals.Sort();

            foreach (var xVal in xVals.Distinct().Where(x => x >= startTime))
            {
                // DataPoint is a struct, so a trend with no point at this X yields the default
                // point and writes 0. For example, trends A and B sampled at t1 but only A at t2
                // give the row "t2<tab>a2<tab>0".
                var data = trands.Select(x =>
                    x.DataPoints.FirstOrDefault(y => y.X == xVal)).Select(d => d.Y);

                result += "\r\n";
                result += (DateTimeAxis.ToDateTime(xVal)).ToString("HH:mm:ss") + separator;
                result += string.Join(separator, data.ToArray());
            }

            // Encoding.Unicode writes UTF-16 little-endian text with a byte-order mark,
            // overwriting any existing file.
            File.WriteAllText(filePath, result, Encoding.Unicode);
        }

        /// <summary>
        /// Starts a loop on the thread pool. Each iteration runs one tick synchronously, leaves the
        /// loop when the tick fails, and otherwise waits UpdateTime. Cancelling the token ends the
        /// loop either at the while check or by cancelling the pending delay.
        /// </summary>
        private void _UpdaterStart()
        {
            _updaterTokenSource = new CancellationTokenSource();
            var token = _updaterTokenSource.Token;
            Task.Factory.StartNew(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    var success = false;
                    _updaterTask = new Task(() =>
                    {
                        success = _UpdateTick(token);
                    });
                    _updaterTask.RunSynchronously();
                    if (!success)
                    {
                        break;
                    }

                    await Task.Delay(UpdateTime, token);
                }
            }, token);
        }

        /// <summary>
        /// Cancels the current loop and waits up to 10 seconds for an in-flight tick, so callers
        /// can use the feeder afterwards without a tick running alongside them. Any exception from
        /// cancelling or waiting is logged and shown rather than rethrown.
        /// </summary>
        private void _UpdaterStop()
        {
            try
            {
                _updaterTokenSource?.Cancel();
                _updaterTask?.Wait(10000);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                MessageWindow.Show(e.Message);
            }
        }

        /// <summary>
        /// Only FVC devices have the start-signal parameter. The method reads it for the given
        /// setup, passing whether that setup is Setup1, and then refreshes the combo from the
        /// element it read.
        /// </summary>
        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            if (cfg.DeviceType != DeviceType.FVC)
            {
                return;
            }

            _UpdaterStop();

            SetupNumber = setupNumber;

            var feederRes = cfg.OpenFeeder(null, false, false);
            if (feederRes.IsError) return;
            var feeder = feederRes.Data;
            if (feeder != null)
            {
                try
                {
                    feeder.ReadXmlData(new[] { StartSignalSource.XmlElement }, progress, setupNumber == SetupN.Setup1, token);
                    StartSignalSource.Deserialize();
                }
                catch (Exception e)
                {
                    MessageWindow.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                feeder.Uninit();
            }

            _UpdaterStart();
        }

        /// <summary>
        /// Serializes the combo's current selection into its XML element before writing that single
        /// element to the device for the given setup.
        /// </summary>
        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            if (cfg.DeviceType != DeviceType.FVC)
            {
                return;
            }

            _UpdaterStop();

            SetupNumber = setupNumber;

            var feederRes = cfg.OpenFeeder(null, false, false);
            if (feederRes.IsError) return;
            var feeder = feederRes.Data;
            if (feeder != null)
            {
                try
                {
                    // If the running-state check reports true, nothing is written and polling
                    // resumes. In that case the feeder is released first.
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        feeder.Uninit();
                        _UpdaterStart();
                        return;
                    }

                    List<XmlElement> data = new List<XmlElement>();
                    StartSignalSource.Serialize();
                    data.Add(StartSignalSource.XmlElement);
                    feeder.WriteXmlData(data.ToArray(), progress, setupNumber == SetupN.Setup1, token);
                }
                catch (Exception e)
                {
                    MessageWindow.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                feeder.Uninit();
            }

            _UpdaterStart();
        }

        /// <summary>
        /// Writes the given combo's element rather than StartSignalSource's, using the same stop,
        /// running-state check, write, release and restart sequence as WriteData. It has no
        /// device-type check.
        /// </summary>
        public void WriteComboItem(ComboModel item, SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            _UpdaterStop();

            SetupNumber = setupNumber;

            var feederRes = cfg.OpenFeeder(null, false, false);
            if (feederRes.IsError) return;
            var feeder = feederRes.Data;
            if (feeder != null)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        feeder.Uninit();
                        _UpdaterStart();
                        return;
                    }

                    List<XmlElement> data = new List<XmlElement>();
                    StartSignalSource.Serialize();
                    data.Add(item.XmlElement);
                    feeder.WriteXmlData(data.ToArray(), progress, setupNumber == SetupN.Setup1, token);
                }
                catch (Exception e)
                {
                    MessageWindow.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                feeder.Uninit();

                _UpdaterStart();
            }
        }
    }
}
