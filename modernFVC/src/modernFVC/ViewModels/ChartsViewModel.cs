/*
 * Drives a live chart page: it polls a device's configured parameters in the background, appends
 * each reading as a time-stamped point to a Trand, and keeps one OxyPlot series for every enabled
 * Trand. Polling runs in the loop started by _UpdaterStart, which calls Update on a worker thread
 * and then hands UpdateTrands and auto-scrolling to the UI thread. The commands that talk to the
 * device (start, stop, read and write) call _UpdaterStop first and _UpdaterStart afterwards, so
 * the loop is paused while the command holds the feeder. Trands and plotSeries are the shared
 * state, matched to each other by Title. Recorded points can be written to a tab-separated file.
 */
using System;
using System.Collections.Generic; 
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows; 
using System.Windows.Input; 
using System.Windows.Media;
using Configurator;
using System.Threading;
using System.Xml;
using modernFVC.Models;
using modernFVC.Common;
using modernFVC.Views;
using Microsoft.Win32;
using OxyPlot;
using OxyPlot.Wpf;

namespace modernFVC.ViewModels
{
    public class ChartsViewModel : BaseChartViewModel
    {
        private ICommand _UpdateLinesVisibilityCommand;

        public ICommand UpdateLinesVisibilityCommand
        {
            get => _UpdateLinesVisibilityCommand;
            set
            {
                if (Equals(_UpdateLinesVisibilityCommand, value))
                {
                    return;
                }

                _UpdateLinesVisibilityCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Incremented after every series change so that PropertyChanged fires and bound views can
        /// redraw, even though no data property changed; only the change matters, not the number.
        /// </summary>
        private int _InvalidatePlotFlag;

        public int InvalidatePlotFlag
        {
            get => _InvalidatePlotFlag;
            set
            {
                if (_InvalidatePlotFlag == value)
                {
                    return;
                }

                _InvalidatePlotFlag = value;
                OnPropertyChanged();
            }
        }

        private ICommand _UpdateLinesColorCommand;

        public ICommand UpdateLinesColorCommand
        {
            get => _UpdateLinesColorCommand;
            set
            {
                if (Equals(_UpdateLinesColorCommand, value))
                {
                    return;
                }

                _UpdateLinesColorCommand = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<Trand<double>> _Trands;

        public ObservableCollection<Trand<double>> Trands
        {
            get => _Trands;
            set
            {
                if (Equals(_Trands, value))
                {
                    return;
                }

                _Trands = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When true, hiding the page writes the enabled trands to StoragePath (see
        /// VisibleChanged); the save command sets it back to false if the file dialog is cancelled.
        /// </summary>
        private bool _SaveStorageEnable;

        public bool SaveStorageEnable
        {
            get => _SaveStorageEnable;
            set
            {
                if (_SaveStorageEnable == value)
                {
                    return;
                }

                _SaveStorageEnable = value;
                OnPropertyChanged();
			}
        }										

        private ICommand _SaveStorageCommand;

        public ICommand SaveStorageCommand
        {
            get => _SaveStorageCommand;
            set
            {
                if (Equals(_SaveStorageCommand, value))
                {
                    return;
                }

                _SaveStorageCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stays null until a save dialog succeeds, and SaveFile returns without writing while it
        /// is null.
        /// </summary>
        private string _StoragePath;

        public string StoragePath
        {
            get => _StoragePath;
            set
            {
                if (string.Equals(_StoragePath, value, StringComparison.Ordinal))
                {
                    return;
                }

                _StoragePath = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts true; both auto-scroll paths check it, so a false value stops the time axis from
        /// following new points.
        /// </summary>
        private bool _IsLiveMode = true;
	    public bool IsLiveMode
		{
		    get => _IsLiveMode;
		    set
		    {
		        if (_IsLiveMode == value)
		        {
		            return;
		        }

		        _IsLiveMode = value;
		        OnPropertyChanged();
		    }
		}

        private ICommand _LiveModeCommand;

        public ICommand LiveModeCommand
		{
		    get => _LiveModeCommand;
		    set
		    {
		        if (Equals(_LiveModeCommand, value))
		        {
		            return;
		        }

		        _LiveModeCommand = value;
		        OnPropertyChanged();
			}
        }

        private ICommand _StartCommand;
        private ICommand _StopCommand;
        /// <summary>
        /// Backing value for WritePeriod, in seconds; the start command also reads it directly to
        /// reset UpdateTime.
        /// </summary>
        private int _writePeriod;

        /// <summary>
        /// Setting 5 makes UpdateTime 5 seconds, which is the pause the polling loop takes after
        /// each tick that returns true.
        /// </summary>
        public int WritePeriod
        {
            get => _writePeriod;
            set
            {
                if (_writePeriod == value)
                {
                    return;
                }

                _writePeriod = value;
                UpdateTime = TimeSpan.FromSeconds(value);
                OnPropertyChanged();
            }
        }

        public ICommand StartCommand
        {
            get => _StartCommand;
            set
            {
                if (Equals(_StartCommand, value))
                {
                    return;
                }

                _StartCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand StopCommand
        {
            get => _StopCommand;
            set
            {
                if (Equals(_StopCommand, value))
                {
                    return;
                }

                _StopCommand = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// For KFK devices this and IsStopCommandEnable follow the start-signal combo; for every
        /// other type Init sets both to true once.
        /// </summary>
        private bool _isStartCommandEnable;
        public bool IsStartCommandEnable
        {
            get => _isStartCommandEnable;
            set
            {
                if (_isStartCommandEnable == value) return;
                _isStartCommandEnable = value;
                OnPropertyChanged();
            }
        }

        private bool _isStopCommandEnable;
        public bool IsStopCommandEnable
        {
            get => _isStopCommandEnable;
            set
            {
                if (_isStopCommandEnable == value) return;
                _isStopCommandEnable = value;
                OnPropertyChanged();
            }
        }

        private ICommand _selectCommand;
        public ICommand SelectCommand
        {
            get => _selectCommand;
            set
            {
                if (Equals(_selectCommand, value)) return;
                _selectCommand = value;
                OnPropertyChanged();
            }
        }

        private ComboModel _startSignalSource;
        public ComboModel StartSignalSource
        {
            get => _startSignalSource;
            private set
            {
                if (Equals(_startSignalSource, value)) return;
                _startSignalSource = value;
                OnPropertyChanged();
            }
        }

        private Visibility _startSignalSourceVisible;
        public Visibility StartSignalSourceVisible
        {
            get => _startSignalSourceVisible;
            private set
            {
                if (_startSignalSourceVisible == value) return;
                _startSignalSourceVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set once in the constructor, so it has no setter and raises no change notification.
        /// </summary>
        public ICommand WriteComboItemCommand { get; }

        #region private fields

        /// <summary>
        /// Source of the random line colours that InitTrands uses when no matching colour list is
        /// supplied.
        /// </summary>
        readonly System.Random _rand = new System.Random();
        private Collection<OxyPlot.Wpf.Series> plotSeries;
        /// <summary>
        /// Passed to InitTrands; it is used only when its count equals the number of catalog
        /// entries.
        /// </summary>
        private List<Color> Colors;
        private readonly Device cfg;
        private readonly Plot plot;

        #endregion

        /// <summary>
        /// plotSeries is the plot's own series collection, and UpdateTrand adds and removes entries
        /// in it directly. The command writes whatever ComboModel it is given as a Setup1 write,
        /// with an empty progress reporter and no cancellation.
        /// </summary>
        public ChartsViewModel(Plot plot, Collection<OxyPlot.Wpf.Series> plotSeries, Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.plotSeries = plotSeries;
            this.cfg = cfg;
            this.plot = plot;
            Title = "Графики";
            WriteComboItemCommand = new ActionCommand(obj =>
            {
                WriteComboItem(obj as ComboModel, SetupN.Setup1, new Progress<int>(), CancellationToken.None);
            });
        }

        /// <summary>
        /// Commands are created before Trands because UpdateTrand, called here for each enabled
        /// trand, creates the series that the commands later update.
        /// </summary>
        public override void Init()
        {
            base.Init();

            UpdateLinesVisibilityCommand = InitUpdateLinesVisibilityCommand();
            UpdateLinesColorCommand = InitUpdateLinesColorCommand();

            Trands = InitTrands(Colors);
            // Each enabled trand gets its series here. UpdateTrand may switch a trand back off if
            // the catalog refuses one more enabled line.
            foreach (var item in Trands.Where(x => x.Enable).ToList())
            {
                UpdateTrand(item);
            }

            timer.Interval = TimeSpan.FromMilliseconds(1000);
            SaveStorageCommand = InitSaveStorageCommand();
            StartCommand = InitStartCommand();
            StopCommand = InitStopCommand();
            LiveModeCommand = InitLiveModeCommand();
            SelectCommand = InitSelectCommand();
            // Only KFK devices show the start-signal combo, and their Start and Stop buttons are
            // left disabled until the combo's handler enables them.
            if (cfg.DeviceType == DeviceType.KFK)
            {
                // Inside this branch the type is always KFK, so the parameter is always "1.01".
                StartSignalSource = InitCombo(cfg.DeviceType == DeviceType.KTM ? "0.01" : "1.01");
                // From here on, any property change on the combo re-evaluates whether Start and
                // Stop are allowed.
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
        /// The XPath selects the first item element anywhere in the settings whose number attribute
        /// equals paramNumber, and it is read and written as an integer.
        /// </summary>
        protected virtual ComboModel InitCombo(string paramNumber)
        {
            return new ComboModel(
                (XmlElement)cfg.settings.SelectSingleNode("//item[@number='" + paramNumber + "']"),
                XmlSerializers.IntSerializer,
                XmlSerializers.IntDeserializer);
        }

        /// <summary>
        /// Any property change re-checks the selection: a selected value of 2 enables both Start
        /// and Stop, and any other value disables both.
        /// </summary>
        private void StartSignalSource_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var isEnable = StartSignalSource.SelectedItem.Value == 2;
            IsStartCommandEnable = isEnable;
            IsStopCommandEnable = isEnable;
        }

        /// <summary>
        /// Builds one trand per catalog entry, in catalog order, and colour i goes with entry i.
        /// For example, a catalog of 4 entries with a null colour list gets 4 new random colours.
        /// </summary>
        protected virtual ObservableCollection<Trand<double>> InitTrands(List<Color> Colors)
        {
            var trands = new ObservableCollection<Trand<double>>();


            var plotList = ChartCatalog.Build(cfg.settings);
            // A null list also takes this branch, because null never equals the count, even when
            // the count is 0.
            if (Colors?.Count != plotList.Count)
            {
                Colors = new List<Color>();
                for (int i = 0; i < plotList.Count; i++)
                {
                    Colors.Add(Color.FromRgb((byte)_rand.Next(256), (byte)_rand.Next(256), (byte)_rand.Next(256)));
                }
            }

            for (int i = 0; i < plotList.Count; i++)
            {
                var item = plotList[i];
                // Each trand starts at 0.0, takes its code from the element's "hex" attribute and
                // is enabled only if the catalog marks it ByDefault.
                trands.Add(new Trand<double>
                {
                    Title = item.Name,
                    XmlElement = item.XmlElement,
                    Value = 0.0,
                    Deserializer = XmlSerializers.DoubleDeserializer,
                    Code = DataFeeder.GetItemAttribute(item.XmlElement, "hex"),
                    Color = Colors[i],
                    Enable = item.ByDefault
                });
            }
            return trands;
        }

        public ICommand InitSaveStorageCommand()
        {
            // state is the toggle's new checked value: true starts recording by choosing a file,
            // and false saves the enabled trands to the chosen file.
            return new ActionCommand(state =>
            {
                if ((bool)state)
                {
                    var dlg = new SaveFileDialog();

                    // The suggested name is the port name, a comma, the device address, an
                    // underscore and the current local time, so repeated saves get different
                    // names.
                    dlg.FileName = $"{cfg.port.portname},{cfg.address}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}";
                    dlg.Filter = "Файл архива(*.csv)|*.csv";
                    dlg.DefaultExt = "csv";
                    dlg.AddExtension = true;

                    bool? result = dlg.ShowDialog();
                    if (result != true)
                    {
                        // Without a path there is nothing to record to, so the toggle goes back off.
                        SaveStorageEnable = false;
                        return;
                    }

                    StoragePath = dlg.FileName;
                }
                else
                {
                    // Writes every point collected so far for the enabled trands. SaveFile returns
                    // without writing if StoragePath is still null, but the success message is
                    // still shown.
                    SaveFile(Trands.Where(x => x.Enable), StoragePath);
                    MessageWindow.Show("Файл архива успешно сохранен!\r\n" + StoragePath);
                }
            }, true);
        }

        /// <summary>
        /// The visibility and colour commands do the same thing, because UpdateTrand re-applies
        /// both the enabled state and the colour of a trand.
        /// </summary>
        protected virtual ICommand InitUpdateLinesVisibilityCommand()
        {
            return new ActionCommand(trand =>
            {
                UpdateTrand((Trand<double>)trand);
            }, true);
        }

        protected virtual ICommand InitUpdateLinesColorCommand()
        {
            return new ActionCommand(trand =>
            {
                UpdateTrand((Trand<double>)trand);
            }, true);
        }

        /// <summary>
        /// Pauses polling, sends a start value chosen by device type, always releases the feeder,
        /// and then resumes polling at the configured period.
        /// </summary>
        protected virtual ICommand InitStartCommand()
        {
            return new ActionCommand(v =>
            {
                _UpdaterStop();
                DataFeeder feeder = cfg.OpenFeeder();
                if (feeder != null)
                {
                    try
                    {
                        // The register and value differ by device type; any type not listed falls
                        // through to a command-word write.
                        if (cfg.DeviceType == DeviceType.KFK | cfg.DeviceType==DeviceType.KFK_LN)
                            feeder.WriteUInt16(0x2001, 1);
                        else
                            if (cfg.DeviceType == DeviceType.KTF)
                            feeder.WriteUInt16(0x2001, 1);
                        else
                            if (cfg.DeviceType == DeviceType.KTM)
                            feeder.WriteUInt16(0x2000, 1);
                        else
                            feeder.WriteCommandWord(1148, 0);
                    }
                    catch (System.Exception ex)
                    {
                        // A failed write is reported but does not stop polling from being
                        // restarted below.
                        MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        feeder.Uninit();
                    }
                }
                // Resets the polling pause from _writePeriod so that a freshly started device is
                // polled at the chosen period.
                UpdateTime = TimeSpan.FromSeconds(_writePeriod);
                _UpdaterStart();
            }, true);
        }

        /// <summary>
        /// Switches back to live mode, appends a reading at once and scrolls the time axis to the
        /// newest data.
        /// </summary>
        protected virtual ICommand InitLiveModeCommand()
        {
            return new ActionCommand(v =>
            {
                IsLiveMode = true;

                uiThread?.Invoke(UpdateTrands);
                uiThread?.Invoke(() =>
                {
                    // Scrolling waits until at least one trand has more than two points, and uses
                    // the first axis of the rendered model.
                    if (ChartSettings.IsAutoModeEnable && Trands.FirstOrDefault(x => x.DataPoints.Count > 2) != null && IsLiveMode)
                    {
                        AutoScroll(plot.ActualModel.Axes[0]);
                    }
                });
            }, true);
        }

        /// <summary>
        /// Mirrors the start command with the stop values, but leaves UpdateTime unchanged.
        /// </summary>
        protected virtual ICommand InitStopCommand()
        {
            return new ActionCommand(v =>
            {
                _UpdaterStop();
                DataFeeder feeder = cfg.OpenFeeder();
                if (feeder != null)
                {
                    try
                    {
                        if (cfg.DeviceType == DeviceType.KFK | cfg.DeviceType == DeviceType.KFK_LN)
                            feeder.WriteUInt16(0x2001, 6);
                        else 
                            if (cfg.DeviceType == DeviceType.KTF)
                            feeder.WriteUInt16(0x2001, 6);
                        else 
                            if (cfg.DeviceType == DeviceType.KTM)
                            feeder.WriteUInt16(0x2000, 5);
                        else
                            feeder.WriteCommandWord(1132, 0);
                    }
                    catch (System.Exception ex)
                    {
                        MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        feeder.Uninit();
                    }
                }
                _UpdaterStart();
            }, true);
        }

        /// <summary>
        /// Opens a modal selector seeded with the enabled trands; the series are rebuilt only when
        /// the window reports a new set.
        /// </summary>
        private ICommand InitSelectCommand()
        {
            return new ActionCommand(v =>
            {
                var window = new ChartsParamsSelectorWindow(cfg, Trands.Where(x => x.Enable));
                window.ShowDialog();
                if (window.IsNewTrands())
                {
                    // The whole collection is replaced, so bindings to Trands see a new instance
                    // through OnPropertyChanged.
                    Trands = new ObservableCollection<Trand<double>>(window.GetData());
                    uiThread?.Invoke(UpdateTrandsData);
                }
            }, true);
        }

        /// <summary>
        /// Hiding the page saves any active recording and stops polling; showing it refreshes the
        /// KFK combo from its stored value and starts polling.
        /// </summary>
        protected override void VisibleChanged(bool visible)
        {
            base.VisibleChanged(visible);

            // The save runs before polling stops, so it covers points collected up to this moment.
            if (!visible && SaveStorageEnable)
            {
                SaveFile(Trands.Where(x => x.Enable), StoragePath);
            }

            if (visible)
            {
                if (cfg.DeviceType == DeviceType.KFK)
                    StartSignalSource.Deserialize("read");
                _UpdaterStart();
            }
            else
            {
                _UpdaterStop();
            }
        }

        /// <summary>
        /// Runs on the polling thread: the device read happens here, and chart changes are handed
        /// to the UI thread only after a successful read.
        /// </summary>
        private bool _UpdateTick(System.Threading.CancellationToken token)
		{
            var result = Update(token);
		    if (result)
		    {
		        uiThread?.Invoke(UpdateTrands);
		        uiThread?.Invoke(() =>
		        {
		            if (ChartSettings.IsAutoModeEnable && Trands.FirstOrDefault(x => x.DataPoints.Count > 2) != null && IsLiveMode)
		            {
		                AutoScroll(plot.ActualModel.Axes[0]);
		            }
		        });
		    }
            return result;
        }

        /// <summary>
        /// Обновление данных
        /// </summary>
        public bool Update(System.Threading.CancellationToken token)
        {
            // Returns true only if the feeder opened and ReadXmlData reported success. A null
            // feeder or an exception gives false, which makes the loop wait RetryAfterFailure.
            var result =false;
            // The array has one slot per trand in the same order, and the slot stays null for a
            // trand that has no XML element.
            var xmlElements = new System.Xml.XmlElement[Trands.Count];
            for (int i = 0; i < Trands.Count; i++)
            {
                if ((Trands[i].XmlElement) != null)
                {
                    xmlElements[i] = Trands[i].XmlElement;
                }
            }
            var feeder = cfg.OpenFeeder();
            if (feeder != null)
            {
                try
                {
                    // Progress is ignored, and the flag is passed as true, the same value ReadData
                    // passes for Setup1.
                    result = feeder.ReadXmlData(xmlElements, new System.Progress<int>((int v) =>
                    {
                    }), true, token);
                }
                catch (Exception ex)
                {
                    // The error is only written to the console, so polling carries on and retries
                    // after the failure delay.
                    System.Console.WriteLine(ex);
                    feeder.Uninit();
                    return false;
                }
                finally
                {
                    feeder.Uninit();
                }
            }
            return result;
        }

        /// <summary>
        /// Обновление трендов
        /// </summary>
        private void UpdateTrands()
        {
            // All trands share one timestamp per tick, which lets SaveFile line up their rows by
            // exact X equality.
            var now = DateTime.Now;
            foreach (var item in Trands)
            {
                // Every trand takes its newly read value, but only enabled trands record a point.
                item.Deserialize("read");
                if (item.Enable)
                {
                    item.DataPoints.Add(new DataPoint(OxyPlot.Axes.DateTimeAxis.ToDouble(now), item.Value));
                }
            }
        }

        /// <summary>
        /// Обновление тренда
        /// </summary>
        /// <param name="trand"></param>
        private void UpdateTrand(Trand<double> trand)
        {
            string error;
            // The catalog is given the count of the other enabled trands; for example, enabling a
            // fourth line while three are on passes 3. If it refuses, the trand is switched back
            // off and its series is left as it was.
            if (trand.Enable && !ChartCatalog.CanEnable(Trands.Where(x => x.Enable && x != trand).Count(), out error))
            {
                trand.Enable = false;
                MessageWindow.Show(error, "Графики");
                InvalidatePlotFlag++;
                return;
            }

            // Title is the only key between a trand and its series, so two trands with the same
            // title would share one series.
            var seria = plotSeries.FirstOrDefault(x => x.Title == trand.Title);
            if (seria == null)
            {
                seria = new OxyPlot.Wpf.LineSeries
                {
                    Title = trand.Title,
                    MarkerType = MarkerType.Circle,
                    MarkerFill = System.Windows.Media.Colors.White,
                    MarkerStroke = System.Windows.Media.Color.FromRgb(150, 204, 200),
                    MarkerStrokeThickness = 1
                };
                seria.IsEnabled = true;
                plotSeries.Add(seria);

                // The series is bound to the trand's point collection once, at creation, so later
                // additions to DataPoints appear without rebinding.
                seria.ItemsSource = trand.DataPoints;
            }
            // The colour is re-applied on every call, which is how the colour command takes
            // effect.
            seria.Color = trand.Color;
            // A disabled trand loses its collected points as well as its series, so switching it
            // on again starts from an empty line.
            if (!trand.Enable)
            {
                trand.DataPoints.Clear();
                int index = plotSeries.IndexOf(plotSeries.FirstOrDefault(x => x.Title == trand.Title));
                plotSeries.RemoveAt(index);
                seria = null;
            }

            InvalidatePlotFlag++;
        }

        /// <summary>
        /// Сохранение данных в файл
        /// </summary>
        /// <param name="filePath">Путь к файлу</param>
        /// <param name="separator">Символ разделения данных, по умолчанию табуляция</param>
        private void SaveFile(IEnumerable<Trand<double>> trands, string filePath, string separator = "\t")
        {
            // Without a path there is no file to write, so nothing happens.
            if (filePath == null) return;

            string file = "";
            var headers =
                trands.Select(x => x.Title).ToList();

            file += "Время" + separator;
            file += string.Join(separator, headers.ToArray());

            // Rows are the union of all timestamps: points at 1 and 2 in one trand and at 2 and 3
            // in another give sorted values 1, 2, 2, 3 and three distinct rows.
            var xVals =
                trands.SelectMany(x => x.DataPoints.Select(y => y.X)).ToList();
            xVals.Sort();
            foreach (var xVal in xVals.Distinct())
            {
                // A trand with no point at that exact X contributes the Y of default(DataPoint).
                var items =
                    trands.Select(x => x.DataPoints.FirstOrDefault(y => y.X == xVal)).Select(x => x.Y);
                file += "\r\n";
                // Only the time of day is written, so recordings that span midnight or have two
                // samples in the same second show repeated times.
                file += OxyPlot.Axes.DateTimeAxis.ToDateTime(xVal).ToString("HH:mm:ss") + separator;
                file += string.Join(separator, items.ToArray());
            }
            // Encoding.Unicode writes UTF-16 little-endian, and any existing file is overwritten.
            System.IO.File.WriteAllText(filePath, file, System.Text.Encoding.Unicode);
        }

        private void UpdateTrandsData()
        {
            // Series whose title no longer matches any trand are collected first and removed
            // afterwards, because plotSeries cannot be changed while it is being enumerated.
            var changedSeries = new List<OxyPlot.Wpf.Series>();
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

            // UpdateTrand then creates series for new enabled trands and removes those that are
            // disabled.
            foreach (var trand in Trands)
            {
                UpdateTrand(trand);
            }
        }

        /// <summary>
        /// Only KFK devices have the start-signal parameter. Other types return without stopping
        /// polling.
        /// </summary>
        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            if (cfg.DeviceType != DeviceType.KFK)
            {
                return;
            }

            // Polling is paused so that this read does not overlap a polling tick on the device.
            _UpdaterStop();

            SetupNumber = setupNumber;

            var feeder = cfg.OpenFeeder();
            if (feeder != null)
            {
                try
                {
                    // Only the start-signal element is read; the flag is true only for Setup1.
                    feeder.ReadXmlData(new[] { StartSignalSource.XmlElement }, progress, setupNumber == SetupN.Setup1, token);
                    StartSignalSource.Deserialize("read");
                }
                catch (Exception e)
                {
                    MessageWindow.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // This runs after the catch as well, because the catch reports the error and does
                // not rethrow.
                feeder.Uninit();
            }

            _UpdaterStart();
        }

        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            if (cfg.DeviceType != DeviceType.KFK)
            {
                return;
            }

            // Writes the current start-signal selection through the same path as the write
            // command.
            WriteComboItem(StartSignalSource, setupNumber, progress, token);
        }

        /// <summary>
        /// Polling is paused during the write; a running drive takes no write, and the feeder is
        /// released either way.
        /// </summary>
        public void WriteComboItem(ComboModel item, SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            _UpdaterStop();

            SetupNumber = setupNumber;

            var feeder = cfg.OpenFeeder();
            if (feeder != null)
            {
                try
                {
                    if (!Views.m01.DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        // Serialize runs before the write so that item.XmlElement carries the
                        // combo's current value.
                        item.Serialize("read");
                        feeder.WriteXmlData(new[] { item.XmlElement }, progress, setupNumber == SetupN.Setup1, token);
                    }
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
        /// Holds the tick that is running at the moment, so that _UpdaterStop can wait for it to
        /// finish.
        /// </summary>
        private System.Threading.Tasks.Task _updaterTask;
        private System.Threading.CancellationTokenSource _updaterTokenSource;
        private void _UpdaterStart()
        {
            // Every start creates a new token source, and _UpdaterStop cancels only the most
            // recent one.
            _updaterTokenSource = new System.Threading.CancellationTokenSource();
            var token = _updaterTokenSource.Token;
            System.Threading.Tasks.Task.Factory.StartNew(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    bool success = false;

                    // The tick is wrapped in a Task object and run synchronously on the loop's
                    // thread, only so that _updaterTask has something _UpdaterStop can wait on.
                    _updaterTask = new System.Threading.Tasks.Task(() =>
                    {
                        // The flag is set only for the duration of the tick, and the finally block
                        // clears it even if the tick throws.
                        DataFeeder.InBackground = true;
                        try
                        {
                            success = _UpdateTick(token);
                        }
                        finally
                        {
                            DataFeeder.InBackground = false;
                        }
                    });
                    _updaterTask.RunSynchronously();
                    // Cancelling the token makes the delay throw, which ends the loop without
                    // another tick.
                    await System.Threading.Tasks.Task.Delay(success ? UpdateTime : RetryAfterFailure, token);
                }
            }, token);
        }

        private void _UpdaterStop()
        {
            try
            {
                _updaterTokenSource?.Cancel();
                // Waits at most 10 seconds for the current tick; any exception from cancelling or
                // waiting is ignored, so stopping does not throw.
                _updaterTask?.Wait(10000);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
