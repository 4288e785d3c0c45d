/*
 * Backs the PID controller tab. It binds nine settings items, three actual-value items and two
 * mode combos to entries of the device settings XML, moves them between that XML and the device
 * through a DataFeeder, and plots two of the actual values over time. ReadData, WriteData and
 * WriteXmlItem each stop the background updater, open a feeder, release it in finally and restart
 * the updater. UpdateTick reads only the actual values on each periodic pass and appends chart
 * points on the UI thread. RefreshHints turns parameter values stored in the XML into notes, hints
 * and write permissions through PidAdvice, so the values ReadData stores feed it. Init must run
 * before the other methods, because they use the collections and combos it creates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using modernFVC.Common;
using Configurator;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using modernFVC.Views;
using modernFVC.Views.m01;
using modernFVC.Perform;

namespace modernFVC.ViewModels.m01
{
    public class PidViewModel : BaseChartViewModel
    {
        /// <summary>
        /// The order of these items matters: UpdateTick plots index 0 as the task curve and index 1
        /// as the reference curve.
        /// </summary>
        private ObservableCollection<XmlProperty<double>> actualValues;
        /// <summary>
        /// Holds both combo items and double items, which is why the element type is object; the
        /// loops below sort them with type checks.
        /// </summary>
        private ObservableCollection<object> settings;

        private ICommand startCommand;
        private ICommand stopCommand;

        /// <summary>
        /// Supplies the settings XML document (cfg.settings) that every item binds to, and opens
        /// the feeders used for all device reads and writes.
        /// </summary>
        protected Device cfg;

        /// <summary>
        /// Used only to reach the first axis of the plot's actual model when auto-scrolling.
        /// </summary>
        private Plot plot;

        #region Адреса, с которыми работает PID-вкладка дополнительно к обычному чтению

        /// <summary>
        /// The first four addresses are only read: ReadData stores them in the XML, and
        /// RefreshHints turns them into notes through ParameterValue.
        /// </summary>
        private const int StartSourceAddress = 257;
        private const int FrequencySourceAddress = 258;

        private const int Ai1SignalTypeAddress = 1321;

        private const int Ai1LowerLimitAddress = 1330;

        /// <summary>
        /// Its project value selects whether the setpoint may be written and which of the two
        /// setpoint registers receives it.
        /// </summary>
        private const int SetpointModeAddress = 3328;
        /// <summary>
        /// Declared ushort because it is passed straight to WriteUInt16; it is also read back
        /// through ParameterValue to get the shown setpoint.
        /// </summary>
        private const ushort PanelSetpointAddress = 3329;                    // Регистр 3329, Уставка ПИД-регулятора
        private const ushort SetpointAlternateAddress = 12296;
        /// <summary>
        /// Its project value decides whether the feedback value may be written to
        /// FeedbackRs485Address.
        /// </summary>
        private const int FeedbackSourceAddress = 3331;                      // источник обратной связи
        private const ushort FeedbackRs485Address = 12297;

        #endregion

        /// <summary>Фактические значения ПИД-регулятора</summary>
        public ObservableCollection<XmlProperty<double>> ActualValues
        {
            get { return actualValues; }
            set
            {
                // Equals compares by reference here, so assigning the same collection raises no
                // change notification, while a new collection with equal contents does.
                if (Equals(actualValues, value)) return;
                actualValues = value;
                OnPropertyChanged("ActualValues");
            }
        }

        /// <summary>Настройки ПИД-регулятора</summary>
        public ObservableCollection<object> Settings
        {
            get { return settings; }
            set
            {
                if (Equals(settings, value)) return;
                settings = value;
                OnPropertyChanged("Settings");
            }
        }

        /// <summary>Включение ПИД-регулятора – записью 1 в регистр 8193</summary>
        public ICommand StartCommand
        {
            get { return startCommand; }
            set
            {
                if (Equals(startCommand, value)) return;
                startCommand = value;
                OnPropertyChanged("StartCommand");
            }
        }

        /// <summary>Выключение ПИД-регулятора – записью 6 в регистр 8193</summary>
        public ICommand StopCommand
        {
            get { return stopCommand; }
            set
            {
                if (Equals(stopCommand, value)) return;
                stopCommand = value;
                OnPropertyChanged("StopCommand");
            }
        }

        /// <summary>
        /// Сообщения под блоком настроек PID –
        /// см. <see cref="PidAdvice.Build"/>
        /// </summary>
        public ObservableCollection<PidNote> Notes
        {
            get { return notes; }
            set
            {
                // HasNotes is computed from Notes.Count, so replacing the collection also raises a
                // change for HasNotes.
                if (Equals(notes, value)) return;
                notes = value;
                OnPropertyChanged("HasNotes");
                OnPropertyChanged("Notes");
            }
        }

        private ObservableCollection<PidNote> notes = new ObservableCollection<PidNote>();

        /// <summary>
        /// Reads Notes.Count directly, so it throws if Notes is ever set to null.
        /// </summary>
        public bool HasNotes { get { return Notes.Count > 0; } }

        /// <summary>Уставка ПИД-регулятора в физических единицах – отображается на экране</summary>
        public double Setpoint
        {
            get { return setpoint; }
            set
            {
                // Exact double comparison: only a bit-identical value skips the notification.
                if (setpoint == value) return;
                setpoint = value;
                OnPropertyChanged("Setpoint");
            }
        }

        private double setpoint;

        /// <summary>Подсказка под уставкой, см. <see cref="PidAdvice.SetpointHint"/></summary>
        public string SetpointHint
        {
            get { return setpointHint; }
            set
            {
                // An ordinal comparison, so a change in letter case alone still counts as a
                // change.
                if (string.Equals(setpointHint, value, StringComparison.Ordinal)) return;
                setpointHint = value;
                OnPropertyChanged("SetpointHint");
            }
        }

        private string setpointHint = string.Empty;

        /// <summary>
        /// Можно ли записать уставку по модбасу – см. <see cref="PidAdvice.CanWriteSetpoint"/>
        /// </summary>
        public bool CanWriteSetpoint
        {
            get { return canWriteSetpoint; }
            set
            {
                if (canWriteSetpoint == value) return;
                canWriteSetpoint = value;
                OnPropertyChanged("CanWriteSetpoint");
            }
        }

        private bool canWriteSetpoint;

        public ICommand WriteSetpointCommand
        {
            get { return writeSetpointCommand; }
            set
            {
                if (Equals(writeSetpointCommand, value)) return;
                writeSetpointCommand = value;
                OnPropertyChanged("WriteSetpointCommand");
            }
        }

        private ICommand writeSetpointCommand;

        /// <summary>Обратная связь ПИД-регулятора в физических единицах – отображается на экране</summary>
        public double Feedback485
        {
            get { return feedback485; }
            set
            {
                if (feedback485 == value) return;
                feedback485 = value;
                OnPropertyChanged("Feedback485");
            }
        }

        private double feedback485;

        /// <summary>
        /// Можно ли записать обратную связь по модбасу –
        /// см. <see cref="PidAdvice.CanWriteFeedback"/>
        /// </summary>
        public bool CanWriteFeedback
        {
            get { return canWriteFeedback; }
            set
            {
                if (canWriteFeedback == value) return;
                canWriteFeedback = value;
                OnPropertyChanged("CanWriteFeedback");
            }
        }

        private bool canWriteFeedback;

        /// <summary>Подсказка под обратной связью, см. <see cref="PidAdvice.FeedbackHint"/></summary>
        public string FeedbackHint
        {
            get { return feedbackHint; }
            set
            {
                if (string.Equals(feedbackHint, value, StringComparison.Ordinal)) return;
                feedbackHint = value;
                OnPropertyChanged("FeedbackHint");
            }
        }

        private string feedbackHint = string.Empty;

        public ICommand WriteFeedbackCommand
        {
            get { return writeFeedbackCommand; }
            set
            {
                if (Equals(writeFeedbackCommand, value)) return;
                writeFeedbackCommand = value;
                OnPropertyChanged("WriteFeedbackCommand");
            }
        }

        private ICommand writeFeedbackCommand;

        public ObservableCollection<DataPoint> TaskPoints
        {
            get { return taskPoints; }
            set
            {
                if (Equals(taskPoints, value)) return;
                taskPoints = value;
                OnPropertyChanged("TaskPoints");
            }
        }

        /// <summary>
        /// Each point holds a DateTime converted to OxyPlot's double axis value and the first
        /// actual value at that moment.
        /// </summary>
        private ObservableCollection<DataPoint> taskPoints = new ObservableCollection<DataPoint>();

        /// <summary>
        /// Both flags are recomputed together in CommandMode_PropertyChanged and start out false
        /// until one of the two combos raises a property change.
        /// </summary>
        private bool isStartCommandEnable;
        private bool isStopCommandEnable;
        private ComboModel commandMode;
        private ComboModel frequenceSourceMode;

        public bool IsStartCommandEnable
        {
            get { return isStartCommandEnable; }
            set
            {
                if (isStartCommandEnable == value) return;
                isStartCommandEnable = value;
                OnPropertyChanged("IsStartCommandEnable");
            }
        }

        public bool IsStopCommandEnable
        {
            get { return isStopCommandEnable; }
            set
            {
                if (isStopCommandEnable == value) return;
                isStopCommandEnable = value;
                OnPropertyChanged("IsStopCommandEnable");
            }
        }

        /// <summary>Источник команд пуска (1.01)</summary>
        public ComboModel CommandMode
        {
            get { return commandMode; }
            private set
            {
                if (Equals(commandMode, value)) return;
                commandMode = value;
                OnPropertyChanged("CommandMode");
            }
        }

        /// <summary>Источник задания частоты (1.02)</summary>
        public ComboModel FrequenceSourceMode
        {
            get { return frequenceSourceMode; }
            private set
            {
                if (Equals(frequenceSourceMode, value)) return;
                frequenceSourceMode = value;
                OnPropertyChanged("FrequenceSourceMode");
            }
        }

        /// <summary>
        /// The three edit commands are created once in the constructor, which is why they have no
        /// setters.
        /// </summary>
        public ICommand WriteComboItemCommand { get; }

        public ICommand WriteXmlComboCommand { get; }

        public ICommand WriteXmlTextCommand { get; }

        public ObservableCollection<DataPoint> ReferencePoints
        {
            get { return referencePoints; }
            set
            {
                if (Equals(referencePoints, value)) return;
                referencePoints = value;
                OnPropertyChanged("ReferencePoints");
            }
        }

        /// <summary>
        /// Filled from the second actual value; it is cleared together with TaskPoints when the tab
        /// is hidden.
        /// </summary>
        private ObservableCollection<DataPoint> referencePoints = new ObservableCollection<DataPoint>();

        public PidViewModel(Plot plot, Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            this.plot = plot;

            Title = "ПИД-регулятор";

            // The three edit commands write one item of the first setup and cannot be cancelled.
            WriteComboItemCommand = new ActionCommand(obj =>
            {
                // The parameter is cast with as, so a command parameter of another type becomes
                // null, and reading XmlElement from it throws.
                WriteXmlItem((obj as ComboModel).XmlElement, SetupN.Setup1, new Progress<int>(), CancellationToken.None);
            }, true);

            WriteXmlComboCommand = new ActionCommand(obj =>
            {
                WriteXmlItem((obj as XmlPropertyCombo).XmlElement, SetupN.Setup1, new Progress<int>(), CancellationToken.None);
            }, true);

            WriteXmlTextCommand = new ActionCommand(obj =>
            {
                WriteXmlItem((obj as XmlProperty<double>).XmlElement, SetupN.Setup1, new Progress<int>(), CancellationToken.None);
            }, true);
        }

        public override void Init()
        {
            // The order matters: the two write commands must exist before RefreshHints, which sets
            // the properties that enable them.
            base.Init();
            Settings = InitSettings();
            ActualValues = InitActualValues();

            WriteSetpointCommand = InitWriteSetpointCommand();
            WriteFeedbackCommand = InitWriteFeedbackCommand();
            RefreshHints();

            StartCommand = InitStartCommand();
            StopCommand = InitStopCommand();

            // Start and Stop are enabled only while 1.01 selects value 2 and 1.02 selects value 8.
            CommandMode = InitCombo("1.01");
            // Both combos share one handler, so a change to either one recomputes the state of
            // Start and Stop.
            CommandMode.PropertyChanged += CommandMode_PropertyChanged;
            FrequenceSourceMode = InitCombo("1.02");
            FrequenceSourceMode.PropertyChanged += CommandMode_PropertyChanged;
        }

        private void CommandMode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change on either combo recomputes this, not only a change of the
            // selection. Example: 1.01 at StartSourceRs485 but 1.02 on another source gives false,
            // which disables both buttons.
            bool res = (CommandMode.SelectedItem.Value == PidAdvice.StartSourceRs485) && (FrequenceSourceMode.SelectedItem.Value == PidAdvice.FrequencySourcePid);
            IsStartCommandEnable = res;
            IsStopCommandEnable = res;
        }

        protected virtual ComboModel InitCombo(string paramNumber)
        {
            // The parameter number is placed in an XPath query that takes the first item with a
            // matching number attribute anywhere in the settings document; the combo uses integer
            // converters.
            return new ComboModel((XmlElement)cfg.settings.SelectSingleNode(@"//item[@number='" + paramNumber + @"']"), XmlSerializers.IntSerializer, XmlSerializers.IntDeserializer);
        }

        /// <summary>
        /// Включение ПИД-регулятора – записью 1 в регистр 8193
        /// </summary>
        protected virtual ICommand InitStartCommand()
        {
            return new ActionCommand(o =>
            {
                // The periodic update is stopped so that the write does not compete with a
                // background read for the device, and it is restarted whatever the outcome.
                UpdaterStop();

                DataFeeder feeder = cfg.OpenFeeder();
                // If no feeder can be opened, nothing is written and no message is shown; the
                // updater is still restarted.
                if (feeder != null)
                {
                    try
                    {
                        feeder.WriteUInt16(8193, 1);
                    }
                    catch (Exception x)
                    {
                        MessageWindow.Show(x.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // Runs after either a successful write or a reported failure, so the
                        // feeder is always released before the updater resumes.
                        feeder.Uninit();
                    }
                }

                UpdaterStart(UpdateTime);
            }, true);
        }

        /// <summary>
        /// Выключение ПИД-регулятора – записью 6 в регистр 8193
        /// </summary>
        protected virtual ICommand InitStopCommand()
        {
            // Same sequence as the start command, except that it writes 6 instead of 1.
            return new ActionCommand(async o =>
            {
                UpdaterStop();

                DataFeeder feeder = cfg.OpenFeeder();
                if (feeder != null)
                {
                    try
                    {
                        feeder.WriteUInt16(8193, 6);
                    }
                    catch (Exception x)
                    {
                        MessageWindow.Show(x.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        feeder.Uninit();
                    }
                }

                UpdaterStart(UpdateTime);
            }, true);
        }

        /// <summary>Инициализация коллекции элементов с настройками ПИД-регулятора</summary>
        protected virtual ObservableCollection<object> InitSettings()
        {
            // Nine items in display order: combos for 13.00 and 13.03, doubles for the rest.
            // ReadData, WriteData and ReloadFromProject process them in this order.
            ObservableCollection<object> _settings = new ObservableCollection<object>();
            XmlElement itemXml;

            itemXml = cfg.settings.SelectSingleNode("//item[@number='13.00']") as XmlElement;
            // XmlPropertyCombo derives from XmlProperty<int>, so the later type checks on
            // XmlProperty<int> handle these combo items.
            _settings.Add(new XmlPropertyCombo(GetItemValues1(itemXml))
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer
            });

            itemXml = cfg.settings.SelectSingleNode("//item[@number='13.01']") as XmlElement;
            _settings.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });

            itemXml = cfg.settings.SelectSingleNode("//item[@number='13.03']") as XmlElement;
            _settings.Add(new XmlPropertyCombo(GetItemValues1(itemXml))
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer
            });

            itemXml = cfg.settings.SelectSingleNode("//item[@number='13.04']") as XmlElement;
            _settings.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });

            itemXml = cfg.settings.SelectSingleNode("//item[@number='13.05']") as XmlElement;
            _settings.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });

            itemXml = cfg.settings.SelectSingleNode("//item[@number='13.06']") as XmlElement;
            _settings.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });

            itemXml = cfg.settings.SelectSingleNode("//item[@number='13.11']") as XmlElement;
            _settings.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });

            itemXml = cfg.settings.SelectSingleNode("//item[@number='13.12']") as XmlElement;
            _settings.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });

            itemXml = cfg.settings.SelectSingleNode("//item[@number='13.13']") as XmlElement;
            _settings.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });

            return _settings;
        }

        /// <summary>Инициализация коллекции элементов с фактическими значениями ПИД-регулятора</summary>
        protected virtual ObservableCollection<XmlProperty<double>> InitActualValues()
        {
            // Three items; C0.00 comes first and C0.09 second because UpdateTick plots those two
            // positions.
            ObservableCollection<XmlProperty<double>> _actualValues = new ObservableCollection<XmlProperty<double>>();
            XmlElement itemXml;

            itemXml = cfg.settings.SelectSingleNode("//item[@number='C0.00']") as XmlElement;
            _actualValues.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });

            itemXml = cfg.settings.SelectSingleNode("//item[@number='C0.09']") as XmlElement;
            _actualValues.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });

            itemXml = cfg.settings.SelectSingleNode("//item[@number='C0.01']") as XmlElement;
            _actualValues.Add(new XmlProperty<double>()
            {
                Title = DataFeeder.GetItemAttribute(itemXml, "name"),
                XmlElement = itemXml,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });

            return _actualValues;
        }

        /// <summary>Функция обновления данных по таймеру в фоновом режиме</summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            bool res = false;

            DataFeeder feeder = cfg.OpenFeeder();
            // Item values are stored in the XML under "read" for the first settings set and
            // "read1" for any other.
            string setupRead = (SetupNumber == SetupN.Setup1) ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    List<XmlElement> xmlList = new List<XmlElement>();

                    foreach (var item in ActualValues) xmlList.Add(item.XmlElement);
                    // Cancellation is checked once before the device read; ReadXmlData also
                    // receives the token.
                    token.ThrowIfCancellationRequested();
                    res = feeder.ReadXmlData(xmlList.ToArray(), token, SetupNumber == SetupN.Setup1);

                    // Converts the freshly read XML attribute into each item's Value, so the chart
                    // below uses the values from this pass.
                    foreach (XmlProperty<double> xmlProperty in ActualValues) xmlProperty.Deserialize(setupRead);
                }
                catch (OperationCanceledException)
                {
                    // A cancelled or failed pass returns false without adding chart points, so a
                    // bad read never leaves a gap value on the curves.
                    feeder.Uninit();
                    return false;
                }
                catch (Exception)
                {
                    feeder.Uninit();
                    return false;
                }
                finally { feeder.Uninit(); }
            }

            // Points are still added when no feeder could be opened; the items then keep their
            // previous values and the tick returns false.
            uiThread?.Invoke(() =>
            {
                // Both curves use the current time as the x value, converted by AddPoint.
                AddPoint(TaskPoints, DateTime.Now, ActualValues[0].Value);
                AddPoint(ReferencePoints, DateTime.Now, ActualValues[1].Value);

                if (ChartSettings.IsAutoModeEnable)
                {
                    // Auto-scroll starts only from the third point onward, which keeps the axis
                    // from being rescaled on one or two points.
                    if (TaskPoints.Count > 2)
                        AutoScroll(plot.ActualModel.Axes[0]);
                }
            });

            return res;
        }

        /// <summary>Состояние видимости собственно вкладки ПИД</summary>
        protected override void VisibleChanged(bool visible)
        {
            // Before the base class reacts to the tab becoming visible, the settings are refreshed
            // from the project so the tab shows current XML values.
            if (visible) ReloadFromProject();

            base.VisibleChanged(visible);
            if (!visible)
            {
                // On hide, both curves are emptied on the UI thread, so the chart restarts from an
                // empty plot the next time the tab is shown.
                uiThread?.Invoke(() =>
                {
                    TaskPoints.Clear();
                    ReferencePoints.Clear();
                });
            }
        }

        /// Значение параметра из проекта – числом
        /// (-1 – данных пока нет)
        private double ParameterValue(int address)
        {
            // The tag is chosen the same way as in UpdateTick, so the value comes from the
            // settings set currently in use.
            string setupRead = (SetupNumber == SetupN.Setup1) ? "read" : "read1";
            // Finds the XML item by register address and parses the value stored under the current
            // tag. Example: if nothing has been stored yet, ProjectNumber yields null and the
            // result is -1.
            return ParamLookup.ProjectNumber(ParamLookup.ByAddress(cfg.settings, address), setupRead).GetValueOrDefault(-1d);
        }

        /// <summary>Пересчитать сообщения и состояние элементов управления под блоком настроек PID</summary>
        public void RefreshHints()
        {
            // Callers cast the values to int for the three mode-like parameters but keep the AI1
            // lower limit as a double.
            List<PidNote> built = PidAdvice.Build(
                (int)ParameterValue(StartSourceAddress),
                (int)ParameterValue(FrequencySourceAddress),
                (int)ParameterValue(Ai1SignalTypeAddress),
                ParameterValue(Ai1LowerLimitAddress));

            // Only the notes collection is updated on the UI thread; the properties below are set
            // on the calling thread.
            uiThread?.Invoke(() =>
            {
                Notes.Clear();
                foreach (PidNote note in built) Notes.Add(note);
                OnPropertyChanged("HasNotes");
            });

            int setpointMode = (int)ParameterValue(SetpointModeAddress);
            CanWriteSetpoint = PidAdvice.CanWriteSetpoint(setpointMode);
            SetpointHint = PidAdvice.SetpointHint(setpointMode);
            // Raised again even when the setter found no change, so the bindings re-read the value
            // after each refresh.
            OnPropertyChanged("CanWriteSetpoint");
            OnPropertyChanged("SetpointHint");

            int feedbackSource = (int)ParameterValue(FeedbackSourceAddress);
            CanWriteFeedback = PidAdvice.CanWriteFeedback(feedbackSource);
            FeedbackHint = PidAdvice.FeedbackHint(feedbackSource);
            OnPropertyChanged("CanWriteFeedback");
            OnPropertyChanged("FeedbackHint");

            // PidAdvice decides from the mode whether the panel setpoint from the project is
            // shown; on null, the value the user last typed stays.
            double? sp = PidAdvice.ShownSetpoint(setpointMode, ParameterValue(PanelSetpointAddress));
            if (sp != null)
            {
                Setpoint = sp.Value;
                OnPropertyChanged("Setpoint");
            }
        }

        /// <summary>Запись уставки по модбасу – адрес 3329, при режиме 6 – адрес 12296 (0x3008)</summary>
        protected virtual ICommand InitWriteSetpointCommand()
        {
            return new ActionCommand(o =>
            {
                // The mode is taken from the project XML, not read from the device, so it reflects
                // the last ReadData or edit.
                int sourceMode = (int)ParameterValue(SetpointModeAddress);
                if (!PidAdvice.CanWriteSetpoint(sourceMode))
                {
                    // When writing is not allowed, the same hint shown under the setpoint is
                    // displayed and the device is not contacted.
                    MessageWindow.Show(PidAdvice.SetpointHint(sourceMode), "Уставка ПИД-регулятора");
                    return;
                }

                DataFeeder feeder = cfg.OpenFeeder();
                if (feeder == null) return;
                try
                {
                    // The physical value is scaled by 10 before the write. Example: 12.34 becomes
                    // 123.4 and is rounded to 123; 12.25 becomes 122.5 and Math.Round's default
                    // to-even rule gives 122.
                    ushort raw = (ushort)(Math.Round(Setpoint * 10));

                    // With the RS485 mode the value goes to the alternate register; in every other
                    // allowed mode it goes to the panel setpoint register.
                    if (sourceMode == PidAdvice.SetpointFromRs485)
                        feeder.WriteUInt16(SetpointAlternateAddress, raw);
                    else
                        feeder.WriteUInt16(PanelSetpointAddress, raw);
                }
                catch (Exception x)
                {
                    MessageWindow.Show(x.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally { feeder.Uninit(); }
            }, true);
        }

        /// <summary>Запись обратной связи по модбасу – адрес 12297</summary>
        protected virtual ICommand InitWriteFeedbackCommand()
        {
            return new ActionCommand(o =>
            {
                // As with the setpoint, the permission comes from the project value of the
                // feedback source, not from a fresh device read.
                int feedbackSource = (int)ParameterValue(FeedbackSourceAddress);
                if (!PidAdvice.CanWriteFeedback(feedbackSource))
                {
                    MessageWindow.Show(PidAdvice.FeedbackHint(feedbackSource), "Обратная связь ПИД-регулятора");
                    return;
                }

                DataFeeder feeder = cfg.OpenFeeder();
                if (feeder == null) return;
                try
                {
                    // Scaled by 10 with Math.Round. Example: 4.56 becomes 45.6 and is written as
                    // 46.
                    feeder.WriteUInt16(FeedbackRs485Address, (ushort)(Math.Round(Feedback485 * 10)));
                }
                catch (Exception x)
                {
                    MessageWindow.Show(x.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally { feeder.Uninit(); }
            }, true);
        }

        private void AddPoint(ObservableCollection<DataPoint> points, DateTime x, double y)
        {
            points.Add(new DataPoint(OxyPlot.Axes.DateTimeAxis.ToDouble(x), y));
        }

        /// <summary>Принудительное обновление элементов настроек из образа проекта</summary>
        public void ReloadFromProject()
        {
            // Unlike the other methods, the tag here comes from ParamWrite.SetupTag rather than a
            // literal "read" or "read1".
            string setupRead = ParamWrite.SetupTag(SetupNumber == SetupN.Setup1);

            foreach (object item in Settings)
            {
                // The int branch also catches the XmlPropertyCombo items, since they derive from
                // XmlProperty<int>.
                if (item is XmlProperty<int>)
                {
                    (item as XmlProperty<int>).Deserialize(setupRead);
                }
                else if (item is XmlProperty<double>)
                {
                    (item as XmlProperty<double>).Deserialize(setupRead);
                }
            }
            // Both combos always use the "read" tag, whatever settings set is active, here and in
            // ReadData, WriteData and WriteXmlItem.
            CommandMode.Deserialize("read");
            FrequenceSourceMode.Deserialize("read");
        }

        /// <summary>Чтение данных ПИД-регулятора из устройства</summary>
        /// <param name="setupNumber">Комплект настроек</param>
        /// <param name="progress">Индикация выполнения процесса считывания</param>
        /// <param name="token">Указатель контроля выполнения операции</param>
        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            // The new set number is stored first, so later ticks and ParameterValue use this set's
            // tag.
            SetupNumber = setupNumber;

            DataFeeder feeder = cfg.OpenFeeder();
            string setupRead = (setupNumber == SetupN.Setup1) ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    List<XmlElement> xmlList = new List<XmlElement>();

                    // One batch holds the actual values, all nine settings and both combos, so the
                    // device is queried in a single ReadXmlData call.
                    foreach (var item in ActualValues) xmlList.Add(item.XmlElement);
                    foreach (object item in Settings)
                    {
                        if (item is XmlProperty<int>) xmlList.Add((item as XmlProperty<int>).XmlElement);
                        else if (item is XmlProperty<double>) xmlList.Add((item as XmlProperty<double>).XmlElement);
                    }
                    xmlList.Add(CommandMode.XmlElement);
                    xmlList.Add(FrequenceSourceMode.XmlElement);

                    feeder.ReadXmlData(xmlList.ToArray(), progress, setupNumber == SetupN.Setup1, token);

                    // The four registers used only for advice are read one by one after the batch,
                    // each in its own try block, so one failure does not stop the rest.
                    int[] scopeAddresses = { StartSourceAddress, FrequencySourceAddress, Ai1SignalTypeAddress,
                        Ai1LowerLimitAddress };
                    foreach (int address in scopeAddresses)
                    {
                        try
                        {
                            XmlElement itemXml = ParamLookup.ByAddress(cfg.settings, address);
                            // Addresses with no XML item, or with a readable attribute equal to
                            // "НЕТ" ignoring case, are skipped without a device read.
                            if (itemXml == null) continue;
                            if (string.Compare(itemXml.GetAttribute("readable"), "НЕТ", true) == 0) continue;

                            int raw = feeder.ReadUInt16((ushort)address);
                            // The raw register value goes through the item's "mul" attribute
                            // before it is stored. ParameterValue later reads it back as a number
                            // from the tag of the current settings set.
                            itemXml.SetAttribute(setupRead, PidAdvice.ProjectReading(raw, itemXml.GetAttribute("mul")));
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Values are deserialized only after the advisory registers are stored, so
                    // every item reflects this read.
                    foreach (XmlProperty<double> xmlProperty in ActualValues) xmlProperty.Deserialize(setupRead);
                    foreach (object item in Settings)
                    {
                        if (item is XmlProperty<int>)
                        {
                            (item as XmlProperty<int>).Deserialize(setupRead);
                        }
                        else if (item is XmlProperty<double>)
                        {
                            (item as XmlProperty<double>).Deserialize(setupRead);
                        }
                    }
                    CommandMode.Deserialize("read");
                    FrequenceSourceMode.Deserialize("read");
                }
                catch (Exception x)
                {
                    // A failure in the batch read or a deserialize step is shown to the user; the
                    // hints and updater below still run.
                    MessageWindow.Show(x.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally { feeder.Uninit(); }
            }

            // Runs even when no feeder was opened, recomputing hints from whatever the XML already
            // holds.
            RefreshHints();
            UpdaterStart(UpdateTime);
        }

        /// <summary>Запись данных ПИД-регулятора в устройство</summary>
        /// <param name="setupNumber">Комплект настроек</param>
        /// <param name="progress">Индикация выполнения процесса записи</param>
        /// <param name="token">Указатель контроля выполнения операции</param>
        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;

            DataFeeder feeder = cfg.OpenFeeder();
            string setupRead = (setupNumber == SetupN.Setup1) ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    // If CheckAndHandleRunningState returns true, nothing is written; the updater
                    // is restarted here because the return skips the restart at the end, and
                    // finally still releases the feeder.
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    List<XmlElement> xmlList = new List<XmlElement>();

                    foreach (object item in Settings)
                    {
                        if (item is XmlProperty<int>)
                        {
                            XmlProperty<int> property = (item as XmlProperty<int>);
                            xmlList.Add(property.XmlElement);
                            // Each item's current Value is written into its XML element under the
                            // set's tag before WriteXmlData sends the elements.
                            property.Serialize(setupRead);
                        }
                        else if (item is XmlProperty<double>)
                        {
                            XmlProperty<double> property = (item as XmlProperty<double>);
                            xmlList.Add(property.XmlElement);
                            property.Serialize(setupRead);
                        }
                    }

                    // The combos are serialized into the "read" tag regardless of the chosen set,
                    // matching how they are read back.
                    CommandMode.Serialize("read");
                    FrequenceSourceMode.Serialize("read");
                    xmlList.Add(CommandMode.XmlElement);
                    xmlList.Add(FrequenceSourceMode.XmlElement);

                    // Only the Settings items and the two combos are written; actual values and
                    // the four advisory registers are never sent from here.
                    feeder.WriteXmlData(xmlList.ToArray(), progress, setupNumber == SetupN.Setup1, token);
                }
                catch (Exception x)
                {
                    MessageWindow.Show(x.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally { feeder.Uninit(); } 
            }

            UpdaterStart(UpdateTime);
        }

        /// <summary>Запись одного параметра в первый набор</summary>
        public void WriteXmlItem(XmlElement item, SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            DataFeeder feeder = cfg.OpenFeeder();
            string setupRead = setupNumber == SetupN.Setup1 ? "read" : "read1";
            if (feeder != null)
            {
                try
                {
                    // Uses the same running-state check and early restart as WriteData.
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    // Every setting is serialized into its XML element before the write, but only
                    // the edited item is sent to the device.
                    foreach (var setting in Settings)
                    {
                        if (setting is XmlProperty<int> p)
                            p.Serialize(setupRead);
                        else if (setting is XmlProperty<double> pd)
                            pd.Serialize(setupRead);
                    }
                    CommandMode.Serialize("read");
                    FrequenceSourceMode.Serialize("read");
                    // Only the passed element goes out, but WriteXmlData still receives which set
                    // is targeted through the boolean argument.
                    feeder.WriteXmlData(new[] { item }, progress, setupNumber == SetupN.Setup1, token);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally { feeder.Uninit(); }
            }
            UpdaterStart(UpdateTime);
        }
    }

    /// <summary>
    /// A combo setting that carries its selectable items; as an XmlProperty&lt;int&gt; it is
    /// serialized, deserialized and type-matched like any integer setting.
    /// </summary>
    public class XmlPropertyCombo : XmlProperty<int>
    {
        private ItemValue[] _items;

        public ItemValue[] Items
        {
            get { return _items; }
            set
            {
                // Compares by reference, so a new array with the same items still raises a change
                // for Items.
                if (Equals(_items, value)) return;
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public XmlPropertyCombo(ItemValue[] items)
        {
            // Goes through the property setter, so a change notification is raised during
            // construction.
            Items = items;
        }
    }
}
