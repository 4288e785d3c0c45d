/*
 * Shows a PID-regulator page: it binds the controller's settings and two live readings from the
 * device configuration XML, plots those readings over time, and sends start, stop, read and write
 * requests to the device. Init builds the combos, Settings and ActualValues from cfg.settings.
 * Every device operation after that uses the same steps: stop the periodic updater, open a feeder
 * from cfg, do the exchange inside try/finally so that feeder.Uninit always runs, then restart the
 * updater. UpdateTick reads the two actual values each second and appends them to TaskPoints and
 * ReferencePoints on the UI thread. The setpoint is special: when setpoint mode item 9.00 selects
 * value 5, it goes to register 0x1000 as a scaled integer and is left out of the XML exchange.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Configurator;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Wpf;
using DateTimeAxis = OxyPlot.Axes.DateTimeAxis;
using modernFVC.Common;
using modernFVC.ViewModels.m01;
using modernFVC.Views;
using modernFVC.Views.m01;
using MessageBox = System.Windows.MessageBox;
using System.Xml;

namespace modernFVC.ViewModels.VFD1
{
    /// <summary>
    /// Adds device I/O and two point series to BaseChartViewModel, which supplies the updater,
    /// UpdateTime, Visible, SetupNumber, ChartSettings, AutoScroll and the XML read/write helpers.
    /// </summary>
    public class PidViewModel : BaseChartViewModel
    {
        /// <summary>
        /// Holds the two live readings built by InitActualValues. UpdateTick and the chart depend
        /// on index 0 and index 1 being present.
        /// </summary>
        public ObservableCollection<XmlProperty<double>> ActualValues
        {
            get => actualValues;
            set
            {
                if (Equals(actualValues, value))
                    return;
                actualValues = value;
                OnPropertyChanged(nameof(ActualValues));
            }
        }

        /// <summary>
        /// Holds a mixed list of ComboModel and XmlProperty&lt;double&gt; items. Read, write and
        /// reload loops choose items by their runtime type, so a new entry must be one of the
        /// handled types to take part in device exchange.
        /// </summary>
        public ObservableCollection<object> Settings
        {
            get => settings;
            set
            {
                if (Equals(settings, value))
                    return;
                settings = value;
                OnPropertyChanged(nameof(Settings));
            }
        }

        /// <summary>
        /// Starts false and changes only in StartSignalSource_PropertyChanged, so the start button
        /// stays disabled until the start source combo raises its first change.
        /// </summary>
        public bool IsStartCommandEnable
        {
            get => isStartCommandEnable;
            set
            {
                if (isStartCommandEnable == value)
                    return;
                isStartCommandEnable = value;
                OnPropertyChanged(nameof(IsStartCommandEnable));
            }
        }

        public bool IsStopCommandEnable
        {
            get => isStopCommandEnable;
            set
            {
                if (isStopCommandEnable == value)
                    return;
                isStopCommandEnable = value;
                OnPropertyChanged(nameof(IsStopCommandEnable));
            }
        }


        public ICommand StartCommand
        {
            get => startCommand;
            set
            {
                if (Equals(startCommand, value))
                    return;
                startCommand = value;
                OnPropertyChanged(nameof(StartCommand));
            }
        }

        public ICommand StopCommand
        {
            get => stopCommand;
            set
            {
                if (Equals(stopCommand, value))
                    return;
                stopCommand = value;
                OnPropertyChanged(nameof(StopCommand));
            }
        }


        public ObservableCollection<DataPoint> TaskPoints
        {
            get => taskPoints;
            set
            {
                if (Equals(taskPoints, value))
                    return;
                taskPoints = value;
                OnPropertyChanged(nameof(TaskPoints));
            }
        }

        public ObservableCollection<DataPoint> ReferencePoints
        {
            get => referencePoints;
            set
            {
                if (Equals(referencePoints, value))
                    return;
                referencePoints = value;
                OnPropertyChanged(nameof(ReferencePoints));
            }
        }

        /// <summary>
        /// Built from parameter 0.01 in Init. Its selection decides whether the start and stop
        /// commands are enabled.
        /// </summary>
        public ComboModel StartSignalSource
        {
            get => startSignalSource;
            private set
            {
                if (Equals(startSignalSource, value))
                    return;
                startSignalSource = value;
                OnPropertyChanged(nameof(StartSignalSource));
            }
        }

        public ComboModel FrequencyXSource
        {
            get => frequencyXSource;
            private set
            {
                if (Equals(frequencyXSource, value))
                    return;
                frequencyXSource = value;
                OnPropertyChanged(nameof(FrequencyXSource));
            }
        }

        public ICommand WriteComboCommand
        {
            get => writeComboCommand;
            set
            {
                if (Equals(writeComboCommand, value))
                    return;
                writeComboCommand = value;
                OnPropertyChanged(nameof(WriteComboCommand));
            }
        }

        public ICommand WriteTextCommand
        {
            get => writeTextCommand;
            set
            {
                if (Equals(writeTextCommand, value))
                    return;
                writeTextCommand = value;
                OnPropertyChanged(nameof(WriteTextCommand));
            }
        }

        /// <summary>
        /// Exposed for binding, but Init never assigns it, so it stays null unless a subclass sets
        /// it.
        /// </summary>
        public ComboModel SetpointSourceSignalSource
        {
            get => setpointSourceSignalSource;
            private set
            {
                if (Equals(setpointSourceSignalSource, value))
                    return;
                setpointSourceSignalSource = value;
                OnPropertyChanged(nameof(SetpointSourceSignalSource));
            }
        }

        /// <summary>
        /// Both series are created empty at construction and are only appended to, never cleared,
        /// so they grow for as long as the updater runs.
        /// </summary>
        private ObservableCollection<DataPoint> taskPoints = new ObservableCollection<DataPoint>();
        private ObservableCollection<DataPoint> referencePoints = new ObservableCollection<DataPoint>();
        private ObservableCollection<XmlProperty<double>> actualValues;
        private ObservableCollection<object> settings;
        private bool isStartCommandEnable;
        private bool isStopCommandEnable;
        private ICommand startCommand;
        private ICommand stopCommand;
        /// <summary>
        /// Device configuration. Its settings document supplies every XML item, and OpenFeeder
        /// supplies the connection used for each exchange.
        /// </summary>
        protected Device cfg;
        /// <summary>
        /// Chart control whose first axis is auto-scrolled in UpdateTick.
        /// </summary>
        private Plot plot;
        private ComboModel startSignalSource;
        private ComboModel frequencyXSource;
        private ICommand writeComboCommand;
        private ICommand writeTextCommand;
        /// <summary>
        /// Set in InitSettings from item 9.01. The start command, WriteData and WriteXmlItem read
        /// its Value for the direct register write.
        /// </summary>
        private XmlProperty<double> SetpointParameter;

        private ComboModel setpointSourceSignalSource;
        /// <summary>
        /// Set in InitSettings from item 9.00. Start, ReadData, WriteData and WriteXmlItem test
        /// whether its selected value is 5, so InitSettings must have run before any of them.
        /// </summary>
        private ComboModel PIDControllerSetPointMode;
        private ComboModel PIDControllerFeedbackSource;

        /// <summary>
        /// Only stores its dependencies. All XML lookups happen later in Init, so cfg.settings must
        /// already be loaded when Init runs.
        /// </summary>
        public PidViewModel(Plot plot, Device cfg, UiThread uiThread)
                : base(uiThread)
        {
            this.cfg = cfg;
            this.plot = plot;
            Title = "ПИД-регулятор";
        }

        /// <summary>
        /// Start and stop are enabled together, only while the start source selection has value 2.
        /// Any property change on the combo re-evaluates this.
        /// </summary>
        private void StartSignalSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var isEnable = StartSignalSource.SelectedItem.Value == 2;
            IsStartCommandEnable = isEnable;
            IsStopCommandEnable = isEnable;
        }

        /// <summary>
        /// The order here matters: the combos must exist before the handler is attached, and
        /// Settings must be built before the commands can run, because the commands read the
        /// setpoint fields set by InitSettings.
        /// </summary>
        public override void Init()
        {
            base.Init();
            UpdateTime = TimeSpan.FromSeconds(1.0);
            // Parameters 0.01 and 0.03 are looked up document-wide. See InitCombo.
            StartSignalSource = InitCombo("0.01");
            FrequencyXSource = InitCombo("0.03");
            StartSignalSource.PropertyChanged += StartSignalSource_PropertyChanged;
            Settings = InitSettings();
            ActualValues = InitActualValues();
            StartCommand = InitStartCommand();
            StopCommand = InitStopCommand();
            // Writes only the clicked combo's element to setup 1. A null or non-ComboModel
            // parameter makes item.XmlElement throw inside WriteComboItem's try, and that error is
            // shown in the message window.
            WriteComboCommand = new ActionCommand(obj =>
            {
                var model = obj as ComboModel;
                WriteComboItem(model, SetupN.Setup1, new Progress<int>(), CancellationToken.None);
            }, true);
            // Passes the bound property's element to WriteXmlItem. The setup is always Setup1, and
            // no progress is reported.
            WriteTextCommand = new ActionCommand(obj =>
            {
                var model = obj as XmlProperty<double>;
                WriteXmlItem(model.XmlElement, SetupN.Setup1, new Progress<int>(), CancellationToken.None);
            }, true);
        }

        /// <summary>
        /// Virtual so that derived device pages can send a different start sequence.
        /// </summary>
        protected virtual ICommand InitStartCommand()
        {
            return new ActionCommand(v =>
            {
                // The updater is stopped first so that the polling tick and this command don't use
                // a feeder at the same time.
                UpdaterStop();
                // If the connection can't be opened, polling resumes only while the page is
                // visible and nothing is written.
                var feeder = cfg.OpenFeeder(null, false);

                if (feeder == null)
                {
                    if (Visible)
                        UpdaterStart(UpdateTime);
                    return;
                }

                if (feeder != null)
                {
                    try
                    {
                        // в регистр 0x2000 записываем запуск контроллера
                        feeder.WriteUInt16(0x2000, 1);

                        // Если в настройках выбран режим "Задание" то в 0x1000 регистр наша уставка
                        if (PIDControllerSetPointMode.SelectedItem.Value == 5)
                        {
                            // The setpoint is sent as hundredths: 50.5 becomes 5050.
                            // Convert.ToUInt16 rounds to the nearest integer and throws
                            // OverflowException below zero or above 655.35. That exception is
                            // caught below and shown to the user.
                            feeder.WriteUInt16(0x1000, Convert.ToUInt16((SetpointParameter.Value * 100)));
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // Runs whether the write succeeded or failed, so the connection is always
                        // released before polling restarts.
                        feeder.Uninit();
                    }
                }

                // Unlike the null-feeder branch, this restarts polling even when the page is not
                // visible.
                UpdaterStart(UpdateTime);
            }, true);
        }



        /// <summary>
        /// Follows the same stop, open, write, release, restart sequence as the start command, but
        /// writes only one register.
        /// </summary>
        protected virtual ICommand InitStopCommand()
        {
            return new ActionCommand(async v =>
            {
                UpdaterStop();
                var feeder = cfg.OpenFeeder(null, false);

                if (feeder == null)
                {
                    if (Visible)
                        UpdaterStart(UpdateTime);
                    return;
                }

                if (feeder != null)
                {
                    try
                    {
                        // в регистр 0x2000 записываем команда остановить ПИД
                        feeder.WriteUInt16(0x2000, 5);
                    }
                    catch (Exception ex)
                    {
                        MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        feeder.Uninit();
                    }
                }

                UpdaterStart(UpdateTime);
            }, true);
        }


        /// <summary>
        /// Builds a combo for the parameter with the given number. The PIDcontroller lookup must
        /// succeed, or the next line throws NullReferenceException.
        /// </summary>
        private ComboModel InitCombo(string paramNumber)
        {
            var element = cfg.settings.SelectSingleNode("//item[@id='PIDcontroller']") as XmlElement;
            // The leading // makes this query search the whole settings document, not only the
            // PIDcontroller group, so the first item with this number anywhere in the document is
            // used.
            var item = element.SelectSingleNode("//item[@number='" + paramNumber + "']") as XmlElement;

            // Combo values are stored as integers through the shared int serializers.
            return new ComboModel(item, XmlSerializers.IntSerializer, XmlSerializers.IntDeserializer);
        }

        /// <summary>
        /// Builds a double property titled from the item's name attribute. A missing item throws at
        /// GetAttribute.
        /// </summary>
        private XmlProperty<double> InitParam(string paramNumber)
        {
            var element = cfg.settings.SelectSingleNode("//item[@id='DIDO']") as XmlElement;
            // This also searches from the document root, so the DIDO group only has to exist.
            var item = element.SelectSingleNode("//item[@number='" + paramNumber + "']") as XmlElement;

            return new XmlProperty<double>
            {
                XmlElement = item,
                Title = item.GetAttribute("name"),
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            };
        }

        /// <summary>
        /// Attached to the setpoint mode combo in InitSettings. The result isn't stored, so a mode
        /// change has no effect here; the mode is read again wherever it is needed.
        /// </summary>
        private void PIDControllerSetPoint_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var isEnable = PIDControllerSetPointMode.SelectedItem.Value != 5 ? false : true;
        }
        private void PIDControllerFeedbackSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var isEnable = PIDControllerFeedbackSource.SelectedItem.Value != 5 ? false : true;
        }

        /// <summary>
        /// Builds the settings in display order: 9.00, 9.01, 9.02, 9.03, 9.05 to 9.07, 9.14 to
        /// 9.17, then 5.24. The first and third entries are also kept in fields because other
        /// methods need them.
        /// </summary>
        protected virtual ObservableCollection<object> InitSettings()
        {
            ObservableCollection<object> list = new ObservableCollection<object>();
            // Unlike InitCombo, these lookups go straight to the document root without a group
            // check, so each numbered item must exist or the model constructors receive null.
            var prop = cfg.settings.SelectSingleNode("//item[@number='9.00']") as XmlElement;
            PIDControllerSetPointMode = new ComboModel(prop, XmlSerializers.IntSerializer, XmlSerializers.IntDeserializer);
            PIDControllerSetPointMode.PropertyChanged += PIDControllerSetPoint_PropertyChanged;
            list.Add(PIDControllerSetPointMode);

            prop = cfg.settings.SelectSingleNode("//item[@number='9.01']") as XmlElement;
            // Stored in a field as well as added to the list, so the setpoint can be written
            // directly to a register when mode 5 is selected.
            SetpointParameter = new XmlProperty<double>
            {
                Title = DataFeeder.GetItemAttribute(prop, "name"),
                XmlElement = prop,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            };
            list.Add(SetpointParameter);

            prop = cfg.settings.SelectSingleNode("//item[@number='9.02']") as XmlElement;
            PIDControllerFeedbackSource = new ComboModel(prop, XmlSerializers.IntSerializer, XmlSerializers.IntDeserializer);
            PIDControllerFeedbackSource.PropertyChanged += PIDControllerFeedbackSource_PropertyChanged;
            list.Add(PIDControllerFeedbackSource);

            prop = cfg.settings.SelectSingleNode("//item[@number='9.03']") as XmlElement;
            list.Add(new ComboModel(prop, XmlSerializers.IntSerializer, XmlSerializers.IntDeserializer));

            prop = cfg.settings.SelectSingleNode("//item[@number='9.05']") as XmlElement;
            list.Add(new XmlProperty<double>
            {
                Title = DataFeeder.GetItemAttribute(prop, "name"),
                XmlElement = prop,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });

            prop = cfg.settings.SelectSingleNode("//item[@number='9.06']") as XmlElement;
            list.Add(new XmlProperty<double>
            {
                Title = DataFeeder.GetItemAttribute(prop, "name"),
                XmlElement = prop,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });

            prop = cfg.settings.SelectSingleNode("//item[@number='9.07']") as XmlElement;
            list.Add(new XmlProperty<double>
            {
                Title = DataFeeder.GetItemAttribute(prop, "name"),
                XmlElement = prop,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });

            prop = cfg.settings.SelectSingleNode("//item[@number='9.14']") as XmlElement;
            list.Add(new XmlProperty<double>
            {
                Title = DataFeeder.GetItemAttribute(prop, "name"),
                XmlElement = prop,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });

            prop = cfg.settings.SelectSingleNode("//item[@number='9.15']") as XmlElement;
            list.Add(new XmlProperty<double>
            {
                Title = DataFeeder.GetItemAttribute(prop, "name"),
                XmlElement = prop,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });

            prop = cfg.settings.SelectSingleNode("//item[@number='9.16']") as XmlElement;
            list.Add(new XmlProperty<double>
            {
                Title = DataFeeder.GetItemAttribute(prop, "name"),
                XmlElement = prop,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });

            prop = cfg.settings.SelectSingleNode("//item[@number='9.17']") as XmlElement;
            list.Add(new ComboModel(prop, XmlSerializers.IntSerializer, XmlSerializers.IntDeserializer));

            // Parameter 5.24 is resolved through InitParam, which looks in the DIDO group, not in
            // the PIDcontroller group.
            list.Add(InitParam("5.24"));

            return list;
        }

        /// <summary>
        /// Returns an empty list when the PIDcontroller group is missing. UpdateTick indexes
        /// entries 0 and 1, so both D0.15 and D0.16 must be found for the chart to work.
        /// </summary>
        protected virtual ObservableCollection<XmlProperty<double>> InitActualValues()
        {
            var list = new ObservableCollection<XmlProperty<double>>();
            var group = cfg.settings.SelectSingleNode("//item[@id='PIDcontroller']") as XmlElement;

            if (group == null)
                return list;

            AddActualValue(list, group, "D0.15");
            AddActualValue(list, group, "D0.16");

            return list;
        }

        /// <summary>
        /// Adds the item as a double property titled from its name attribute, or adds nothing when
        /// the number is not found. Missing readings are therefore skipped silently rather than
        /// raising an error.
        /// </summary>
        private void AddActualValue(ObservableCollection<XmlProperty<double>> values, XmlElement group,
                string number)
        {
            // The // prefix searches the whole document, so group only has to be non-null.
            var item = group.SelectSingleNode("//item[@number='" + number + "']") as XmlElement;

            if (item == null)
                return;

            values.Add(new XmlProperty<double>
            {
                Title = DataFeeder.GetItemAttribute(item, "name"),
                XmlElement = item,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            });
        }

        /// <summary>
        /// Called by the base updater every UpdateTime (one second). It reads only the actual
        /// values, deserializes them, and then appends one chart point per series.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            var result = false;
            // The second argument is true here, while the command and read/write paths pass false.
            var feeder = cfg.OpenFeeder(null, true);

            if (feeder == null)
                return result;

            // Setup1 reads from the "read" tag and any other setup from "read1". The same mapping
            // is used in ReadData and the write methods.
            var setup = SetupNumber == SetupN.Setup1 ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    var xmlItems = new List<XmlElement>();

                    foreach (var value in ActualValues)
                    {
                        xmlItems.Add(value.XmlElement);
                    }
                    token.ThrowIfCancellationRequested();
                    // The returned success flag becomes the tick's result, but the chart point
                    // below is added whatever this flag is.
                    result = feeder.ReadXmlData(xmlItems.ToArray(), token, SetupNumber == SetupN.Setup1, false);

                    foreach (var value in ActualValues)
                    {
                        value.Deserialize(setup);
                    }
                }
                catch (OperationCanceledException)
                {
                    // On cancellation or on any other error the method returns false before the UI
                    // update, so no point is added for that tick.
                    feeder.Uninit();

                    return false;
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    feeder.Uninit();

                    return false;
                }
                finally
                {
                    feeder.Uninit();
                }
            }

            // Chart collections are changed only on the UI thread. If uiThread is null, the values
            // are still read, but no point is plotted.
            uiThread?.Invoke(() =>
            {
                // Both points share one timestamp per series call. This throws if ActualValues has
                // fewer than two entries.
                AddPoint(TaskPoints, DateTime.Now, ActualValues[0].Value);
                AddPoint(ReferencePoints, DateTime.Now, ActualValues[1].Value);


                if (this.ChartSettings.IsAutoModeEnable)
                {
                    // Auto-scroll starts only when auto mode is on and the task series has at
                    // least three points.
                    if (TaskPoints.Count > 2)
                        AutoScroll(((PlotBase)plot).ActualModel.Axes[0]);
                }
            });

            return result;
        }

        /// <summary>
        /// Converts the timestamp to OxyPlot's double axis value so that it can sit on a
        /// DateTimeAxis.
        /// </summary>
        private void AddPoint(ObservableCollection<DataPoint> points, DateTime x, double y)
        {
            points.Add(new DataPoint(DateTimeAxis.ToDouble(x), y));
        }

        /// <summary>
        /// Refreshes the settings from the stored project values for the current setup without
        /// contacting the device. Only XmlProperty&lt;int&gt; and XmlProperty&lt;double&gt; entries
        /// are refreshed.
        /// </summary>
        public void ReloadFromProject()
        {
            string setupTag = ParamWrite.SetupTag(this.SetupNumber == SetupN.Setup1);

            foreach (object setting in this.Settings)
            {
                if (setting is XmlProperty<int>)
                    (setting as XmlProperty<int>).Deserialize(setupTag);
                else
                {
                    if (setting is XmlProperty<double>)
                        (setting as XmlProperty<double>).Deserialize(setupTag);
                }
            }
        }

        /// <summary>
        /// Reloads the settings each time the page becomes visible, before the base class reacts to
        /// the visibility change.
        /// </summary>
        protected override void VisibleChanged(bool visible)
        {
            if (visible)
                ReloadFromProject();

            base.VisibleChanged(visible);
        }

        /// <summary>
        /// Reads the actual values, the settings and both combos from the device into the selected
        /// setup, then deserializes them back into the bound models. Errors are shown to the user,
        /// and polling always restarts at the end.
        /// </summary>
        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var feeder = cfg.OpenFeeder(null, false);

            if (feeder == null)
            {
                if (Visible)
                    UpdaterStart(UpdateTime);
                return;
            }

            // Setup1 maps to "read" and every other setup to "read1".
            var setup = setupNumber == SetupN.Setup1 ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    var xmlItems = new List<XmlElement>();

                    foreach (var value in ActualValues)
                    {
                        xmlItems.Add(value.XmlElement);
                    }

                    // Only XmlProperty<int> and XmlProperty<double> settings are read. Entries of
                    // any other type are left out of the request.
                    foreach (var setting in Settings)
                    {
                        if (setting is XmlProperty<int>)
                        {
                            xmlItems.Add((setting as XmlProperty<int>).XmlElement);
                        }
                        else if (setting is XmlProperty<double>)
                        {
                            xmlItems.Add((setting as XmlProperty<double>).XmlElement);
                        }
                    }
                    // The two combos are not in Settings, so they are added here explicitly.
                    xmlItems.Add(StartSignalSource.XmlElement);
                    xmlItems.Add(FrequencyXSource.XmlElement);

                    // если установлен режим "Задание", то значение уставки считываться не будет
                    if (PIDControllerSetPointMode.SelectedItem.Value == 5)
                    {
                        // List.Remove drops only the first match and does nothing if the element
                        // isn't in the list.
                        xmlItems.Remove(SetpointParameter.XmlElement);
                    }
                    // This overload takes progress and the token. The Setup1 flag selects which
                    // setup the feeder reads into.
                    feeder.ReadXmlData(xmlItems.ToArray(), progress, SetupNumber == SetupN.Setup1, token, false);

                    foreach (var value in ActualValues)
                    {
                        value.Deserialize(setup);
                    }

                    foreach (var setting in Settings)
                    {
                        if (setting is XmlProperty<int>)
                        {
                            (setting as XmlProperty<int>).Deserialize(setup);
                        }
                        else if (setting is XmlProperty<double>)
                        {
                            (setting as XmlProperty<double>).Deserialize(setup);
                        }
                    }
                    //обходной маневр для устройств, не принимающих триггер READ
                    StartSignalSource.Deserialize("read");
                    FrequencyXSource.Deserialize("read");
                   
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    feeder.Uninit();
                }
            }

            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Writes all settings plus the two combos to the device for the chosen setup. If
        /// DeviceHelper reports a running-state condition, it returns before anything is written.
        /// </summary>
        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var feeder = cfg.OpenFeeder(null, false);

            if (feeder == null)
            {
                if (Visible)
                    UpdaterStart(UpdateTime);
                return;
            }

            // The serialize tag follows the same Setup1 to "read", otherwise "read1" mapping used
            // when reading.
            var setupTag = setupNumber == SetupN.Setup1 ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    // When this returns true, the method restarts polling and returns. The finally
                    // block still releases the feeder, and the UpdaterStart at the end is not
                    // reached a second time.
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    var xmlItems = new List<XmlElement>();

                    // Each setting is serialized into its XML element before the element is
                    // queued, so the device write sends the current UI values.
                    foreach (var setting in Settings)
                    {
                        var intProp = setting as XmlProperty<int>;
                        var doubleProp = setting as XmlProperty<double>;

                        if (intProp != null)
                        {
                            xmlItems.Add(intProp.XmlElement);
                            intProp.Serialize(setupTag);
                        }
                        else if (doubleProp != null)
                        {
                            xmlItems.Add(doubleProp.XmlElement);
                            doubleProp.Serialize(setupTag);
                        }
                    }
                    //обходной маневр для устройств, не принимающих триггер READ
                    StartSignalSource.Serialize("read");
                    FrequencyXSource.Serialize("read");


                    // The combos are serialized first and then queued, mirroring the settings
                    // loop.
                    xmlItems.Add(StartSignalSource.XmlElement);
                    xmlItems.Add(FrequencyXSource.XmlElement);
                    // если установлен режим "Задание", то значение уставки записывается в регистр 0x1000
                    if (PIDControllerSetPointMode.SelectedItem.Value == 5)
                    {
                        xmlItems.Remove(SetpointParameter.XmlElement);
                        // In mode 5 the setpoint goes to register 0x1000 in hundredths, for
                        // example 12.5 becomes 1250, before the XML write of the rest. A value
                        // outside 0 to 655.35 throws OverflowException and cancels the whole
                        // write.
                        feeder.WriteUInt16(0x1000, Convert.ToUInt16((SetpointParameter.Value * 100)));
                    }


                    // Sends every queued element in one call, with progress reporting and
                    // cancellation.
                    feeder.WriteXmlData(xmlItems.ToArray(), progress, SetupNumber == SetupN.Setup1, token);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    feeder.Uninit();
                }
            }

            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// async void, so callers can't await it or observe its completion. Only errors inside the
        /// inner try are shown to the user.
        /// </summary>
        public async void WriteXmlItem(XmlElement item,
                SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            // Awaits the updater's stop so that no tick is still using a feeder when this method
            // opens its own.
            await UpdaterStopAsync();
            SetupNumber = setupNumber;
            var feeder = cfg.OpenFeeder(null, false);

            if (feeder == null)
            {
                if (Visible)
                    UpdaterStart(UpdateTime);
                return;
            }

            var setupTag = setupNumber == SetupN.Setup1 ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    try
                    {
                        // The return inside the try still runs the outer finally, so the feeder is
                        // released on this path too.
                        if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                        {
                            UpdaterStart(UpdateTime);
                            return;
                        }

                        var xmlItems = new List<XmlElement>();

                        // Serializes every setting that is one of the three handled types before
                        // the write, but only the single requested element is queued.
                        foreach (var setting in Settings)
                        {
                            (setting as XmlProperty<double>)?.Serialize(setupTag);
                            (setting as XmlProperty<int>)?.Serialize(setupTag);
                            (setting as XmlPropertyCombo)?.Serialize(setupTag);
                        }
                        // These two combos are deserialized here, not serialized as in the other
                        // write paths, so their XML elements are not updated from the UI before
                        // the write.
                        StartSignalSource.Deserialize(setupTag);
                        FrequencyXSource.Deserialize(setupTag);
                        PIDControllerFeedbackSource.Serialize(setupTag);
                        xmlItems.Add(item);

                        // Compares by reference, so this branch is taken only when the command
                        // passed the setpoint property's own element.
                        if (item == this.SetpointParameter.XmlElement)
                        {
                            if (PIDControllerSetPointMode.SelectedItem.Value == 5)
                            {
                                feeder.WriteUInt16(0x1000, Convert.ToUInt16((SetpointParameter.Value * 100)));
                            }
                            else
                            {
                                feeder.WriteXmlData(xmlItems.ToArray(), progress, SetupNumber == SetupN.Setup1, token);
                            }
                        }
                        else
                        {
                            feeder.WriteXmlData(xmlItems.ToArray(), progress, SetupNumber == SetupN.Setup1, token);
                        }


                    }
                    catch (Exception ex)
                    {
                        MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                finally
                {
                    // The outer try/finally guarantees Uninit even when the inner catch has
                    // already handled an exception.
                    feeder.Uninit();
                }

                // Polling restarts only on the path where a feeder was opened; the null-feeder
                // path above handles its own restart.
                UpdaterStart(UpdateTime);
            }
        }

        /// <summary>
        /// Writes a single combo to the device. Every setting and both combos are serialized first,
        /// so their XML holds the current UI values, but only item's element is sent.
        /// </summary>
        public void WriteComboItem(ComboModel item,
               SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var feeder = cfg.OpenFeeder(null, false);

            if (feeder == null)
            {
                if (Visible)
                    UpdaterStart(UpdateTime);
                return;
            }

            var setupTag = setupNumber == SetupN.Setup1 ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    var xmlItems = new List<XmlElement>();



                    // Only XmlProperty<int> and XmlProperty<double> settings are serialized here;
                    // entries of any other type are left unchanged.
                    foreach (var setting in Settings)
                    {
                        (setting as XmlProperty<int>)?.Serialize(setupTag);
                        (setting as XmlProperty<double>)?.Serialize(setupTag);
                    }
                    StartSignalSource.Serialize(setupTag);
                    FrequencyXSource.Serialize(setupTag);

                    // A null item throws here, inside the try, so the message window shows the
                    // error and the feeder is still released.
                    xmlItems.Add(item.XmlElement);

                    feeder.WriteXmlData(xmlItems.ToArray(), progress, SetupNumber == SetupN.Setup1, token);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    feeder.Uninit();
                }
                UpdaterStart(UpdateTime);
            }
        }
    }
}
