/*
 * Edits a device's PID controller settings and plots two of its live readings against time. Every
 * parameter is an XML element in the device configuration, looked up by its `number` attribute and
 * wrapped in a property or combo model. The read, write and command methods all follow the same
 * pattern. Each one stops the periodic updater, opens a feeder from the device, moves values
 * between the models and the XML elements using a "read" or "read1" key chosen by setup number,
 * transfers those elements through the feeder, releases the feeder and restarts the updater.
 * `Init` must run before any of this, because it builds the collections and combos that every
 * other method reads.
 */
using Configurator;
using modernFVC.Common;
using modernFVC.Models;
using modernFVC.Services;
using modernFVC.Views;
using modernFVC.Views.m01;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace modernFVC.ViewModels.m01
{
    /// <summary>
    /// Chart view model whose base class supplies the updater loop, `UpdateTime`, `SetupNumber`,
    /// `ChartSettings` and `AutoScroll` used below.
    /// </summary>
    public class PidViewModel : BaseChartViewModel
    {
        #region Поля

        /// <summary>
        /// Live readings polled on each updater tick. Their order is fixed by `InitActualValues`,
        /// and `UpdateTick` plots entries 0 and 1.
        /// </summary>
        private ObservableCollection<XmlProperty<double>> _actualValues;
        /// <summary>
        /// Editable parameters of mixed model types. Each loop over this collection dispatches on
        /// the runtime type of the entry.
        /// </summary>
        private ObservableCollection<object> _settings;
        private bool _isStartCommandEnable;
        private bool _isStopCommandEnable;
        private ICommand _startCommand;
        private ICommand _stopCommand;
        /// <summary>
        /// Device whose `settings` XML holds every parameter element and which opens the feeder for
        /// each transfer.
        /// </summary>
        protected Device cfg;
        /// <summary>
        /// Chart control; `UpdateTick` reads its first axis from `ActualModel` for auto-scrolling.
        /// </summary>
        private Plot plot;

        private ComboModel _commandMode;
        private ComboModel _frequenceSourceMode;
        /// <summary>
        /// Model for parameter 13.01, kept separately so the start and write paths can clamp it and
        /// send it directly to register 0x2008.
        /// </summary>
        private XmlProperty<double> sourceValueProperty;
        /// <summary>
        /// Model for parameter 13.00. The item it has selected decides whether 13.01 goes through
        /// the XML batch or through the direct register write.
        /// </summary>
        private XmlPropertyCombo _ustavkaSourceSignalSource;
        #endregion

        #region Конструктор
        /// <summary>
        /// Stores the device and plot and builds the three per-item write commands. All three
        /// target `SetupN.First`, use a fresh progress object and cannot be cancelled. The
        /// collections and combos are only built later, in `Init`.
        /// </summary>
        public PidViewModel(Plot plot, Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            this.plot = plot;
            Title = "ПИД-регулятор";

            // The command parameter is expected to be a `ComboModel`; it is written alone as a
            // single-element batch.
            WriteComboItemCommand = new ActionCommand(obj =>
            {
                WriteComboItem(
                    (obj as ComboModel), 
                    SetupN.First,
                    new Progress<int>(),
                    CancellationToken.None);
            }, true);

            // The parameter is expected to be an `XmlPropertyCombo`, and only its XML element is
            // passed on to `WriteXmlItem`.
            WriteXmlComboCommand = new ActionCommand(obj =>
            {
                WriteXmlItem(
                    (obj as XmlPropertyCombo).XmlElement, 
                    SetupN.First,
                    new Progress<int>(),
                    CancellationToken.None);
            }, true);

            // The parameter is expected to be an `XmlProperty<double>`. When it is the 13.01
            // model, `WriteXmlItem` applies the clamped direct-register path.
            WriteXmlTextCommand = new ActionCommand(obj =>
            {
                WriteXmlItem(
                    (obj as XmlProperty<double>).XmlElement, 
                    SetupN.First,
                    new Progress<int>(),
                    CancellationToken.None);
            }, true);
        }
        #endregion
        #region Свойства
        /// <summary>
        /// Setters in this class skip notification when the new value equals the stored one, so
        /// reassigning the same collection does not rebind the view.
        /// </summary>
        public ObservableCollection<XmlProperty<double>> ActualValues
        {
            get => _actualValues;
            set
            {
                if (Equals(_actualValues, value))
                    return;
                _actualValues = value;
                OnPropertyChanged(nameof(ActualValues));
            }
        }

        public ObservableCollection<object> Settings
        {
            get => _settings;
            set
            {
                if (Equals(_settings, value))
                    return;
                _settings = value;
                OnPropertyChanged(nameof(Settings));
            }
        }

        /// <summary>
        /// Set together with `IsStopCommandEnable` by the two combo handlers, so both buttons are
        /// enabled or disabled as a pair.
        /// </summary>
        public bool IsStartCommandEnable
        {
            get => _isStartCommandEnable;
            set
            {
                if (_isStartCommandEnable == value)
                    return;
                _isStartCommandEnable = value;
                OnPropertyChanged(nameof(IsStartCommandEnable));
            }
        }

        public bool IsStopCommandEnable
        {
            get => _isStopCommandEnable;
            set
            {
                if (_isStopCommandEnable == value)
                    return;
                _isStopCommandEnable = value;
                OnPropertyChanged(nameof(IsStopCommandEnable));
            }
        }

        public ICommand StartCommand
        {
            get => _startCommand;
            set
            {
                if (Equals(_startCommand, value))
                    return;
                _startCommand = value;
                OnPropertyChanged(nameof(StartCommand));
            }
        }

        public ICommand StopCommand
        {
            get => _stopCommand;
            set
            {
                if (Equals(_stopCommand, value))
                    return;
                _stopCommand = value;
                OnPropertyChanged(nameof(StopCommand));
            }
        }

        public ICommand WriteComboItemCommand { get; }

        public ICommand WriteXmlComboCommand { get; }

        public ICommand WriteXmlTextCommand { get; }

        /// <summary>
        /// Chart series fed from `ActualValues[0]`. Its point count also gates auto-scrolling in
        /// `UpdateTick`.
        /// </summary>
        private ObservableCollection<DataPoint> _taskPoints = new ObservableCollection<DataPoint>();
        public ObservableCollection<DataPoint> TaskPoints
        {
            get => _taskPoints;
            set
            {
                if (Equals(_taskPoints, value))
                    return;
                _taskPoints = value;
                OnPropertyChanged(nameof(TaskPoints));
            }
        }

        /// <summary>
        /// Chart series fed from `ActualValues[1]`.
        /// </summary>
        private ObservableCollection<DataPoint> _referencePoints = new ObservableCollection<DataPoint>();
        public ObservableCollection<DataPoint> ReferencePoints
        {
            get => _referencePoints;
            set
            {
                if (Equals(_referencePoints, value))
                    return;
                _referencePoints = value;
                OnPropertyChanged(nameof(ReferencePoints));
            }
        }
        /// <summary>
        /// Private setter: the combo is created once in `Init` and its change handler is attached
        /// to that instance.
        /// </summary>
        public ComboModel CommandMode
        {
            get => _commandMode;
            private set
            {
                if (Equals(_commandMode, value))
                    return;
                _commandMode = value;
                OnPropertyChanged(nameof(CommandMode));
            }
        }
        public ComboModel FrequenceSourceMode
        {
            get => _frequenceSourceMode;
            private set
            {
                if (Equals(_frequenceSourceMode, value))
                    return;
                _frequenceSourceMode = value;
                OnPropertyChanged(nameof(FrequenceSourceMode));
            }
        }
        /// <summary>
        /// Created inside `InitSettings` and also held as the first entry of `Settings`.
        /// </summary>
        public XmlPropertyCombo UstavkaSourceSignalSource
        {
            get => _ustavkaSourceSignalSource;
            private set
            {
                if (Equals(_ustavkaSourceSignalSource, value))
                    return;
                _ustavkaSourceSignalSource = value;
                OnPropertyChanged(nameof(UstavkaSourceSignalSource));
            }
        }
        #endregion

        #region Публичные методы
        /// <summary>
        /// Each time the view becomes visible, every model reloads its value from its XML element.
        /// The key is always "read", whatever the current setup number.
        /// </summary>
        protected override void VisibleChanged(bool visible)
        {
            base.VisibleChanged(visible);
            if (visible)
            {
                FrequenceSourceMode.Deserialize("read");
                CommandMode.Deserialize("read");
                // Entries are tested as `XmlProperty<double>` first, then as `XmlPropertyCombo`.
                // An entry matching neither type is left unchanged.
                foreach (var item in Settings)
                {
                    if (item is XmlProperty<double> p)
                        p.Deserialize("read");
                    else
                    if (item is XmlPropertyCombo xp)
                        xp.Deserialize("read");
                }
            }
        }

        /// <summary>
        /// The order matters. `Settings` must exist before the start command can read
        /// `UstavkaSourceSignalSource`. Both combos must also be assigned before either raises a
        /// change, because each handler reads both of them.
        /// </summary>
        public override void Init()
        {
            base.Init();
            Settings = InitSettings();
            ActualValues = InitActualValues();
            StartCommand = InitStartCommand();
            StopCommand = InitStopCommand();

            CommandMode = InitCombo("1.01");
            CommandMode.PropertyChanged += CommandMode_PropertyChanged;
            FrequenceSourceMode = InitCombo("1.02");
            FrequenceSourceMode.PropertyChanged += FrequenceSourceMode_PropertyChanged;
        }

        /// <summary>
        /// Runs on any property change of the combo. It enables start and stop only when the
        /// command-mode item value is 2 and the frequency-source item value is 8. For example,
        /// values 2 and 7 disable both buttons.
        /// </summary>
        private void CommandMode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            bool res = (CommandMode.SelectedItem.Value == 2) && (FrequenceSourceMode.SelectedItem.Value == 8);
            IsStartCommandEnable = res;
            IsStopCommandEnable = res;
        }

        /// <summary>
        /// Same rule as the command-mode handler, so a change in either combo brings both buttons
        /// to the same state.
        /// </summary>
        private void FrequenceSourceMode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            bool res = (CommandMode.SelectedItem.Value == 2) && (FrequenceSourceMode.SelectedItem.Value == 8);
            IsStartCommandEnable = res;
            IsStopCommandEnable = res;
        }
        #endregion
        /// <summary>
        /// Finds the first `item` element anywhere in the settings document whose `number`
        /// attribute equals `paramNumber`, for example "1.01", and wraps it with integer
        /// serializers.
        /// </summary>
        protected virtual ComboModel InitCombo(string paramNumber)
        {
            return new ComboModel((XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='" + paramNumber + @"']"), XmlSerializers.IntSerializer, XmlSerializers.IntDeserializer);
        }

        #region Инициализация команд
        /// <summary>
        /// Builds the start command. It writes 1 to register 0x2001 and then, when parameter 13.00
        /// selects the item with value 6, sends parameter 13.01 to register 0x2008.
        /// </summary>
        protected virtual ICommand InitStartCommand()
        {
            return new ActionCommand(v =>
            {
                // Polling is stopped first so the tick does not use the device during the direct
                // writes. If the feeder fails to open, the command returns and polling stays
                // stopped.
                UpdaterStop();
                var res = cfg.OpenFeeder(null, false, false);
                if (res.IsError)
                    return;
                var feeder = res.Data;
                if (feeder != null)
                {
                    try
                    {
                        feeder.WriteUInt16(0x2001, 0x0001, 0x00);
                        // `Value` of the 13.00 combo is used as an index into `Items`, and the
                        // `Value` of that item is compared with 6.
                        if (UstavkaSourceSignalSource.Items[UstavkaSourceSignalSource.Value].Value == 6)
                        {
                            // The value is clamped to the range 0..100 in the model itself, so the
                            // displayed value also changes to the clamped number.
                            if (sourceValueProperty.Value > 100)
                            {
                                sourceValueProperty.Value = 100;
                            }
                            if (sourceValueProperty.Value < 0)
                            {
                                sourceValueProperty.Value = 0;
                            }
                            // Sent in tenths. For example, 42.5 becomes 425 and 150 is first
                            // clamped to 100, giving 1000. `Convert.ToUInt16` rounds to the
                            // nearest integer, so 12.34 gives 123.
                            feeder.WriteUInt16(0x2008, Convert.ToUInt16(sourceValueProperty.Value * 10), 0x00);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // Exceptions are shown in a message box and then execution falls through, so
                    // the feeder is released and polling restarts on both the success and the
                    // error path.
                    feeder.Uninit();
                }
                UpdaterStart(UpdateTime);
            }, true);
        }

        /// <summary>
        /// Builds the stop command, which writes 6 to register 0x2001 with the same stop, open,
        /// release and restart sequence as the start command.
        /// </summary>
        protected virtual ICommand InitStopCommand()
        {
            return new ActionCommand(async v =>
            {
                UpdaterStop();
                var res = cfg.OpenFeeder(null, false, false);
                if (res.IsError)
                    return;
                var feeder = res.Data;
                if (feeder != null)
                {
                    try
                    {
                        feeder.WriteUInt16(0x2001, 0x0006, 0x00);
                    }
                    catch (Exception ex)
                    {
                        MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    feeder.Uninit();
                }
                UpdaterStart(UpdateTime);
            }, true);
        }

        /// <summary>
        /// Builds nine models in a fixed order: 13.00 as a combo, 13.01 as a number, 13.03 as a
        /// combo, then 13.11 to 13.16 as numbers. Each model's title comes from the element's
        /// `name` attribute.
        /// </summary>
        protected virtual ObservableCollection<object> InitSettings()
        {
            ObservableCollection<object> ret = new ObservableCollection<object>();
            var element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='13.00']");
            // Stored in the property as well as in the list, so the start command and the write
            // methods can test its selected item.
            UstavkaSourceSignalSource = new XmlPropertyCombo(GetItemValues1(element))
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer,
            };
            ret.Add(UstavkaSourceSignalSource);
            element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='13.01']");
            // Stored in the field as well as in the list, so the special register path can
            // recognise its element.
            sourceValueProperty = new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            };
            ret.Add(sourceValueProperty);
            element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='13.03']");
            ret.Add(new XmlPropertyCombo(GetItemValues1(element))
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer,
            });
            element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='13.11']");
            ret.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });
            element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='13.12']");
            ret.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });
            element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='13.13']");
            ret.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });
            element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='13.14']");
            ret.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });
            element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='13.15']");
            ret.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });
            element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='13.16']");
            ret.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });
            return ret;
        }

        protected virtual ObservableCollection<XmlProperty<double>> InitActualValues()
        {
            ObservableCollection<XmlProperty<double>> ret = new ObservableCollection<XmlProperty<double>>();
            // The order of this list sets the chart series: C0.00 feeds `TaskPoints`, C0.09 feeds
            // `ReferencePoints`, and C0.01 is only displayed.
            var element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='C0.00']");
            ret.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });
            element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='C0.09']");
            ret.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });
            element = (XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='C0.01']");
            ret.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(element, @"name"),
                XmlElement = element,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });
            return ret;
        }
        #endregion
        #region Обновление данных основного параметра
        /// <summary>
        /// One updater tick. It reads the actual-value elements through the feeder, reloads their
        /// models and appends a time-stamped point to each chart series on the UI thread. It
        /// returns the feeder's read result, or false on an open error, a cancellation or an
        /// exception.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            bool res = false;
            var openRes = cfg.OpenFeeder(null, false, false);
            if (openRes.IsError)
                return res;
            var feeder = openRes.Data;
            // Setup First uses the "read" key and any other setup uses "read1". The same choice is
            // passed to the feeder as a boolean.
            string param = SetupNumber == SetupN.First ? @"read" : @"read1";
            if (feeder != null)
            {
                try
                {
                    List<XmlElement> itemsForRead = new List<XmlElement>();
                    foreach (var item in ActualValues)
                    {
                        itemsForRead.Add(item.XmlElement);
                    }
                    // Checked before the read so that a cancelled tick never starts a transfer.
                    token.ThrowIfCancellationRequested();
                    res = feeder.ReadXmlData(itemsForRead.ToArray(), token, SetupNumber == SetupN.First);
                    foreach (var item in ActualValues)
                    {
                        item.Deserialize(param);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Each early exit releases the feeder itself, because the release after the
                    // try block is not reached on these paths.
                    feeder.Uninit();
                    return false;
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    feeder.Uninit();
                    return false;
                }
                feeder.Uninit();
            }
            // Points are added on the UI thread because the series collections are bound to the
            // chart. If `uiThread` is null, no points are added.
            uiThread?.Invoke(() =>
            {
                AddPoint(TaskPoints, DateTime.Now, ActualValues[0].Value);
                AddPoint(ReferencePoints, DateTime.Now, ActualValues[1].Value);
                // Auto-scroll moves the first axis of the plot model only once more than two
                // points exist, for example starting with the third point.
                if (ChartSettings.IsAutoModeEnable && TaskPoints.Count > 2)
                {
                    AutoScroll(plot.ActualModel.Axes[0]);
                }
            });
            return res;
        }
        #endregion
        #region Методы чтения и записи параметров
        /// <summary>
        /// Converts the time to the numeric axis scale used by OxyPlot date-time axes before
        /// storing the point.
        /// </summary>
        private void AddPoint(ObservableCollection<DataPoint> points, DateTime x, double y)
        {
            points.Add(new DataPoint(DateTimeAxis.ToDouble(x), y));
        }

        /// <summary>
        /// Чтение необходимого параметра
        /// </summary>
        /// <param name="setupNumber">Номер сетапа</param>
        /// <param name="progress">Прогресс</param>
        /// <param name="token">Токен отмены</param>
        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            // Sets `SetupNumber` for later ticks, then reads the actual values, the numeric
            // settings and both combos in one batch and reloads their models.
            UpdaterStop();
            SetupNumber = setupNumber;
            var openRes = cfg.OpenFeeder(null, false, false);
            if (openRes.IsError)
                return;
            var feeder = openRes.Data;
            string param = setupNumber == SetupN.First ? @"read" : @"read1";
            if (feeder != null)
            {
                try
                {
                    List<XmlElement> itemsForRead = new List<XmlElement>();
                    foreach (var item in ActualValues)
                    {
                        itemsForRead.Add(item.XmlElement);
                    }
                    // Only entries that are `XmlProperty<int>` or `XmlProperty<double>` join the
                    // read batch; entries matching neither type are skipped.
                    foreach (var item in Settings)
                    {
                        if (item is XmlProperty<int> p)
                            itemsForRead.Add((item as XmlProperty<int>).XmlElement);
                        else
                        if (item is XmlProperty<double> pd)
                            itemsForRead.Add((item as XmlProperty<double>).XmlElement);
                    }
                    itemsForRead.Add(CommandMode.XmlElement);
                    itemsForRead.Add(FrequenceSourceMode.XmlElement);
                    // When 13.00 selects the item with value 6, the 13.01 element is taken out of
                    // the batch, so its model keeps the value already in its XML element.
                    if (UstavkaSourceSignalSource.Items[UstavkaSourceSignalSource.Value].Value == 6)
                    {
                        itemsForRead.Remove(sourceValueProperty.XmlElement);
                    }
                    feeder.ReadXmlData(itemsForRead.ToArray(), progress, setupNumber == SetupN.First, token);
                    foreach (var item in ActualValues)
                    {
                        item.Deserialize(param);
                    }
                    foreach (var item in Settings)
                    {
                        if (item is XmlProperty<int> p)
                            p.Deserialize(param);
                        else
                        if (item is XmlProperty<double> pd)
                            pd.Deserialize(param);
                    }
                    // The two combos always deserialize with the "read" key, while the other
                    // models use the setup-dependent key.
                    CommandMode.Deserialize(@"read");
                    FrequenceSourceMode.Deserialize(@"read");
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                feeder.Uninit();
            }
            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Запись параметра
        /// </summary>
        /// <param name="setupNumber">Номер сетапа</param>
        /// <param name="progress">Прогресс</param>
        /// <param name="token">Токен отмены</param>
        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            // Copies the numeric settings and both combos into their XML elements, then writes
            // them to the device in one batch. When 13.00 selects the item with value 6, 13.01
            // goes to its register directly.
            UpdaterStop();

            SetupNumber = setupNumber;
            var openRes = cfg.OpenFeeder(null, false, false);
            if (openRes.IsError)
                return;
            var feeder = openRes.Data;
            string param = setupNumber == SetupN.First ? @"read" : @"read1";
            if (feeder != null)
            {
                try
                {

                    // If the helper reports the device's running state as true, the write is
                    // abandoned, the feeder is released and polling restarts.
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        feeder.Uninit();
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    List<XmlElement> itemsForWrite = new List<XmlElement>();

                    // Each model writes its value into its XML element under the setup key, and
                    // that element joins the batch.
                    foreach (var item in Settings)
                    {
                        if (item is XmlProperty<int> p)
                        {
                            itemsForWrite.Add(p.XmlElement);
                            p.Serialize(param);
                        }
                        else
                        if (item is XmlProperty<double> pd)
                        {
                            itemsForWrite.Add(pd.XmlElement);
                            pd.Serialize(param);
                        }
                    }
                    // The combos always use the "read" key, matching how `ReadData` reloads them.
                    CommandMode.Serialize(@"read");
                    FrequenceSourceMode.Serialize(@"read");
                    itemsForWrite.Add(CommandMode.XmlElement);
                    itemsForWrite.Add(FrequenceSourceMode.XmlElement);
                    // The 13.01 model was already serialized above. Clamping here changes the
                    // model, and the element is then removed from the batch so only the direct
                    // register write carries it, in tenths (for example 73.0 becomes 730).
                    if (UstavkaSourceSignalSource.Items[UstavkaSourceSignalSource.Value].Value == 6)
                    {
                        if (sourceValueProperty.Value > 100)
                        {
                            sourceValueProperty.Value = 100;
                        }
                        if (sourceValueProperty.Value < 0)
                        {
                            sourceValueProperty.Value = 0;
                        }
                        itemsForWrite.Remove(sourceValueProperty.XmlElement);
                        feeder.WriteUInt16(0x2008, Convert.ToUInt16(sourceValueProperty.Value * 10), 0x00);
                    }
                    // The batch is written after any direct register write, so 0x2008 is set
                    // before the XML parameters.
                    feeder.WriteXmlData(itemsForWrite.ToArray(), progress, setupNumber == SetupN.First, token);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                feeder.Uninit();
            }
            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Writes only the given combo's element. Every numeric setting and both combos are still
        /// copied into their XML elements first, so the XML matches the view even though only one
        /// element is sent.
        /// </summary>
        public void WriteComboItem(ComboModel item, SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var openRes = cfg.OpenFeeder(null, false, false);
            if (openRes.IsError)
                return;
            var feeder = openRes.Data;
            string param = setupNumber == SetupN.First ? @"read" : @"read1";
            if (feeder != null)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        feeder.Uninit();
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    List<XmlElement> itemsForWrite = new List<XmlElement>();
                    // Serialization alone; none of these elements is added to the batch.
                    foreach (var ite in Settings)
                    {
                        if (ite is XmlProperty<int> p)
                        {
                            p.Serialize(param);
                        }
                        else
                        if (ite is XmlProperty<double> pd)
                        {
                            pd.Serialize(param);
                        }
                    }
                    CommandMode.Serialize(@"read");
                    FrequenceSourceMode.Serialize(@"read");
                    // The batch holds just this one element. A null `item` would make
                    // `item.XmlElement` throw, and that exception is shown in the message box.
                    itemsForWrite.Add(item.XmlElement);
                    feeder.WriteXmlData(itemsForWrite.ToArray(), progress, setupNumber == SetupN.First, token);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                feeder.Uninit();
            }
            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Writes one XML element using the same stop, serialize, write and restart sequence as
        /// `WriteComboItem`. The 13.01 element is the exception: it is routed by the selected item
        /// of 13.00.
        /// </summary>
        public void WriteXmlItem(XmlElement item, SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var openRes = cfg.OpenFeeder(null, false, false);
            if (openRes.IsError)
                return;
            var feeder = openRes.Data;
            string param = setupNumber == SetupN.First ? @"read" : @"read1";
            if (feeder != null)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        feeder.Uninit();
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    List<XmlElement> itemsForWrite = new List<XmlElement>();
                    foreach (var ite in Settings)
                    {
                        if (ite is XmlProperty<int> p)
                        {
                            p.Serialize(param);
                        }
                        else
                        if (ite is XmlProperty<double> pd)
                        {
                            pd.Serialize(param);
                        }
                    }
                    CommandMode.Serialize(@"read");
                    FrequenceSourceMode.Serialize(@"read");
                    itemsForWrite.Add(item);
                    // Compared by reference, so only the exact element held by
                    // `sourceValueProperty` takes this branch.
                    if (item == sourceValueProperty.XmlElement)
                    {
                        // With the item value 6 selected, the clamped 13.01 value goes to register
                        // 0x2008 in tenths, for example -5 becomes 0, and the XML batch is not
                        // written.
                        if (UstavkaSourceSignalSource.Items[UstavkaSourceSignalSource.Value].Value == 6)
                        {
                            if (sourceValueProperty.Value > 100)
                            {
                                sourceValueProperty.Value = 100;
                            }
                            if (sourceValueProperty.Value < 0)
                            {
                                sourceValueProperty.Value = 0;
                            }
                            feeder.WriteUInt16(0x2008, Convert.ToUInt16(sourceValueProperty.Value * 10), 0x00);
                        }
                        else
                        {
                            // With any other source selected, 13.01 is written through the normal
                            // one-element XML batch.
                            feeder.WriteXmlData(itemsForWrite.ToArray(), progress, setupNumber == SetupN.First, token);
                        }
                    }
                    else
                    {
                        feeder.WriteXmlData(itemsForWrite.ToArray(), progress, setupNumber == SetupN.First, token);
                    }
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                feeder.Uninit();
            }
            UpdaterStart(UpdateTime);
        }
        #endregion
    }
}
