/*
 * Drives a remote-control page for a frequency inverter. Each UpdateTick opens a DataFeeder on the
 * configured Device, reads a fixed set of XML setting items plus raw status and error words, and
 * copies them into bound properties, then runs the user actions waiting in UserTasks. Buttons, the
 * slider, the source lists and the time text boxes never talk to the device directly: they only
 * enqueue closures, so their writes always happen after that tick's poll. FillParams must run
 * before any queued task, because the source callbacks, PollDevice and the time methods all index
 * into listElements by position. The df field is reopened and closed around every single read or
 * write.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels;
using System.Xml;
using System.Globalization;
using modernFVC.ViewModels.m01;
using OxyPlot;

namespace modernFVC.Views.VFD1
{
    /// <summary>
    /// Holds two kinds of state: values mirrored from the device on each poll, and pending work.
    /// The pending work lives in UserTasks and in the flags sliderValueChanged and txtChanged,
    /// which UpdateTick turns into writes.
    /// </summary>
    public class RemoteControlViewModel : BaseViewModel
    {
        private bool firstDataLoaded;
        /// <summary>
        /// Becomes true after the first UpdateTick finishes and then stays true. It is set even
        /// when that poll failed, so it marks that a tick ran, not that data arrived.
        /// </summary>
        public bool FirstDataLoaded
        {
            get => firstDataLoaded;
            private set
            {
                if (firstDataLoaded == value) return;
                firstDataLoaded = value;
                OnPropertyChanged("FirstDataLoaded");
            }
        }

        private ErrorInfo errorValue;
        /// <summary>
        /// Null after a successful status read shows no fault; otherwise it holds the info looked
        /// up from the E0.00 code. A poll whose code text does not parse leaves the previous value
        /// in place.
        /// </summary>
        public ErrorInfo ErrorValue
        {
            get => errorValue;
            private set
            {
                if (Equals(errorValue, value)) return;
                errorValue = value;
                OnPropertyChanged("ErrorValue");
            }
        }

        private Visibility isErrorValue;
        /// <summary>
        /// Visible while the status word decodes as faulty, Hidden otherwise. The default enum
        /// value is Visible, so it starts Visible until the first successful status read, and it
        /// keeps its last value when the status read throws.
        /// </summary>
        public Visibility IsErrorValue
        {
            get => isErrorValue;
            private set
            {
                if (isErrorValue == value) return;
                isErrorValue = value;
                OnPropertyChanged("IsErrorValue");
            }
        }


        private ICommand command1;
        public ICommand Command1
        {
            get => command1;
            set
            {
                if (Equals(command1, value)) return;
                command1 = value;
                OnPropertyChanged("Command1");
            }
        }

        private ICommand command2;
        public ICommand Command2
        {
            get => command2;
            set
            {
                if (Equals(command2, value)) return;
                command2 = value;
                OnPropertyChanged("Command2");
            }
        }
        private ICommand command3;
        public ICommand Command3
        {
            get => command3;
            set
            {
                if (Equals(command3, value)) return;
                command3 = value;
                OnPropertyChanged("Command3");
            }
        }

        private ICommand command4;
        public ICommand Command4
        {
            get => command4;
            set
            {
                if (Equals(command4, value)) return;
                command4 = value;
                OnPropertyChanged("Command4");
            }
        }    
        
        private ICommand command5;
        public ICommand Command5
        {
            get => command5;
            set
            {
                if (Equals(command5, value)) return;
                command5 = value;
                OnPropertyChanged("Command5");
            }
        }    
        
        private ICommand command6;
        public ICommand Command6
        {
            get => command6;
            set
            {
                if (Equals(command6, value)) return;
                command6 = value;
                OnPropertyChanged("Command6");
            }
        }    
        
        private ICommand command7;
        public ICommand Command7
        {
            get => command7;
            set
            {
                if (Equals(command7, value)) return;
                command7 = value;
                OnPropertyChanged("Command7");
            }
        }    
        
        private ICommand command8;
        public ICommand Command8
        {
            get => command8;
            set
            {
                if (Equals(command8, value)) return;
                command8 = value;
                OnPropertyChanged("Command8");
            }
        }


        private ICommand mouseUpCommnad;
        public ICommand MouseUpCommnad
        {
            get => mouseUpCommnad;
            set
            {
                if (Equals(mouseUpCommnad, value)) return;
                mouseUpCommnad = value;
                OnPropertyChanged("MouseUpCommnad");
            }
        } 
        
        private ICommand showErrorInfo;
        public ICommand ShowErrorInfo
        {
            get => showErrorInfo;
            set
            {
                if (Equals(showErrorInfo, value)) return;
                showErrorInfo = value;
                OnPropertyChanged("ShowErrorInfo");
            }
        }

        /// <summary>
        /// Setting this alone writes nothing, so ReadSlider can update it without echoing a write.
        /// The view must call SliderValueChanged or fire MouseUpCommnad to queue WriteSliderValue.
        /// </summary>
        private double sliderValue;
        public double SliderValue
        {
            get => sliderValue;
            set
            {
                if (sliderValue == value) return;
                sliderValue = value;
                OnPropertyChanged("SliderValue");
            }
        }

        /// <summary>
        /// Together with the default maximum of 10000, this bounds the slider so any value in range
        /// fits the unsigned 16-bit word that WriteSliderValue sends.
        /// </summary>
        private double sliderMinValue = 0;
        public double SliderMinValue
        {
            get => sliderMinValue;
            set
            {
                if (sliderMinValue == value) return;
                sliderMinValue = value;
                OnPropertyChanged("SliderMinValue");
            }
        }

        private double sliderMaxValue = 10000;
        public double SliderMaxValue
        {
            get => sliderMaxValue;
            set
            {
                if (sliderMaxValue == value) return;
                sliderMaxValue = value;
                OnPropertyChanged("SliderMaxValue");
            }
        }

        /// <summary>
        /// Power, Frequency, Current, Voltage and Frequency2 hold the raw "read" text of their
        /// items, filled by index in PollDevice; they are not parsed numbers.
        /// </summary>
        private string power;
        public string Power
        {
            get => power;
            set
            {
                if (string.Equals(power, value, StringComparison.Ordinal)) return;
                power = value;
                OnPropertyChanged("Power");
            }
        }

        private string frequency;
        public string Frequency
        {
            get => frequency;
            set
            {
                if (string.Equals(frequency, value, StringComparison.Ordinal)) return;
                frequency = value;
                OnPropertyChanged("Frequency");
            }
        }

        private string current;
        public string Current
        {
            get => current;
            set
            {
                if (string.Equals(current, value, StringComparison.Ordinal)) return;
                current = value;
                OnPropertyChanged("Current");
            }        
        }

        private string voltage;
        public string Voltage
        {
            get => voltage;
            set
            {
                if (string.Equals(voltage, value, StringComparison.Ordinal)) return;
                voltage = value;
                OnPropertyChanged("Voltage");
            }
        }

        private string frequency2;
        public string Frequency2
        {
            get => frequency2;
            set
            {
                if (string.Equals(frequency2, value, StringComparison.Ordinal)) return;
                frequency2 = value;
                OnPropertyChanged("Frequency2");
            }
        }

        /// <summary>
        /// StartTime1 and StopTime1 come from items 0.18 and 0.19 (indexes 7 and 8) through
        /// ReadSpeedSettings, not from each poll.
        /// </summary>
        private string startTime1;
        public string StartTime1
        {
            get => startTime1;
            set
            {
                if (string.Equals(startTime1, value, StringComparison.Ordinal)) return;
                startTime1 = value;
                OnPropertyChanged("StartTime1");
            }
        }
        private string stopTime1;
        public string StopTime1
        {
            get => stopTime1;
            set
            {
                if (string.Equals(stopTime1, value, StringComparison.Ordinal)) return;
                stopTime1 = value;
                OnPropertyChanged("StopTime1");
            }
        }

        /// <summary>
        /// Set by TextBoxesChanged. The next UpdateTick passes it to PollDevice as fullUpdate and
        /// then clears it.
        /// </summary>
        private bool txtChanged = false;

        /// <summary>
        /// Holds the items chosen by FillParams, in the fixed order of its numbers array; every
        /// positional index in this class refers to this array.
        /// </summary>
        private XmlElement[] listElements;

        Device cfg;
        /// <summary>
        /// Raised by SliderValueChanged and turned by UpdateTick into at most one queued
        /// WriteSliderValue, so several changes between ticks send only the latest slider value.
        /// </summary>
        private bool sliderValueChanged=false;
        /// <summary>
        /// Entries parsed in the constructor from item 0.07 (this list), 0.01 (start signals) and
        /// 0.03 (channel X). The lists are filled once and never replaced.
        /// </summary>
        public List<FrequencySource> FrequencySources { get; } = new List<FrequencySource>();
        public List<FrequencySource> StartSignalSources { get; } = new List<FrequencySource>();

        public List<FrequencySource> ChannelXFrequencyReferenceSources { get; } = new List<FrequencySource>();
        /// <summary>
        /// True only inside ShowFromDevice. It stops a selection made to mirror the device from
        /// running the entry's Command and queuing a write of the same value back.
        /// </summary>
        bool _selectionFromDevice;
        /// <summary>
        /// Holds work waiting for the next UpdateTick: UI commands add to it and RunQueue drains
        /// it. A ConcurrentQueue lets both sides use it without a lock.
        /// </summary>
        private ConcurrentQueue<Action> UserTasks = new ConcurrentQueue<Action>();
        private FrequencySource _selectedFrequencySource;
        private FrequencySource _selectedStartSignalSource;
        private FrequencySource _selectedChannelXSource;

        /// <summary>
        /// Stores a new selection and, unless the change comes from the device, runs the entry's
        /// Command, which for these lists queues a write of its raw value. Returns false for null
        /// or for the same instance, so setting a selection to null is ignored and the old entry
        /// stays.
        /// </summary>
        private bool Choose(ref FrequencySource field, FrequencySource value)
        {
            if (value == null || ReferenceEquals(field, value)) return false;
            field = value;
            if (!_selectionFromDevice) value.Command.Execute(null);
            return true;
        }

        /// <summary>
        /// Runs apply with device-origin suppression on. The finally block resets the flag even if
        /// apply throws, so later user selections still write.
        /// </summary>
        private void ShowFromDevice(Action apply)
        {
            _selectionFromDevice = true;
            try { apply(); }
            finally { _selectionFromDevice = false; }
        }

        /// <summary>
        /// PropertyChanged is raised only when Choose accepts the value, so a null assignment
        /// raises nothing.
        /// </summary>
        public FrequencySource SelectedFrequencySource
        {
            get => _selectedFrequencySource;
            set
            {
                if (Equals(_selectedFrequencySource, value)) return;
                if (Choose(ref _selectedFrequencySource, value))
                    OnPropertyChanged("SelectedFrequencySource");
            }
        }

        public FrequencySource SelectedStartSignalSource
        {
            get => _selectedStartSignalSource;
            set
            {
                if (Equals(_selectedStartSignalSource, value)) return;
                if (Choose(ref _selectedStartSignalSource, value))
                    OnPropertyChanged("SelectedStartSignalSource");
            }
        }

        public FrequencySource SelectedChannelXSource
        {
            get => _selectedChannelXSource;
            set
            {
                if (Equals(_selectedChannelXSource, value)) return;
                if (Choose(ref _selectedChannelXSource, value))
                    OnPropertyChanged("SelectedChannelXSource");
            }
        }


        /// <summary>
        /// Replaced by a new instance on each successful status read in PollDevice.
        /// </summary>
        private InverterStatus inverterStatus;
        public InverterStatus InverterStatus
        {
            get => inverterStatus;
            set
            {
                if (Equals(inverterStatus, value)) return;
                inverterStatus = value;
                OnPropertyChanged("InverterStatus");
            }
        }

        /// <summary>
        /// Wraps the E0.00 item. PollDevice stores the raw 0xE000 word into its Value on each
        /// successful poll.
        /// </summary>
        private XmlProperty<int> xmlErrorValue;
        public XmlProperty<int> XmlErrorValue
        {
            get => xmlErrorValue;
            private set
            {
                if (Equals(xmlErrorValue, value)) return;
                xmlErrorValue = value;
                OnPropertyChanged("XmlErrorValue");
            }
        }


        /// <summary>
        /// Builds the commands, the three source lists and listElements, then queues the first
        /// reads. Everything that touches the device is deferred to UserTasks.
        /// </summary>
        public RemoteControlViewModel(Device cfg) : base(null)
        {
            this.cfg = cfg;

            // Each command only queues a write of its number (1 to 7) to the command word (0x2000;
            // 0x2001 on the M01 drives). The write runs during the next UpdateTick, not on the
            // click itself.
            Command1 = new ActionCommand((o) => UserTasks.Enqueue(() =>
            {
                WriteCommandWord(1);
            }), true);

            Command2 = new ActionCommand((o) => UserTasks.Enqueue(() =>
            {
                WriteCommandWord(2);
            }), true);

            Command3 = new ActionCommand((o) => UserTasks.Enqueue(() =>
            {
                WriteCommandWord(3);
            }), true);

            Command4 = new ActionCommand((o) => UserTasks.Enqueue(() =>
            {
                WriteCommandWord(4);
            }), true);

            Command5 = new ActionCommand((o) => UserTasks.Enqueue(() =>
            {
                WriteCommandWord(5);
            }), true);

            Command6 = new ActionCommand((o) => UserTasks.Enqueue(() =>
            {
                WriteCommandWord(6);
            }), true);

            Command7 = new ActionCommand((o) => UserTasks.Enqueue(() =>
            {
                WriteCommandWord(7);
            }), true);

            // Releasing the slider queues a write at once, independently of the sliderValueChanged
            // flag. If both are set in the same tick, WriteSliderValue runs twice.
            MouseUpCommnad = new ActionCommand((o) => UserTasks.Enqueue(WriteSliderValue), true);

            // Runs immediately on the invoking thread, not through UserTasks, and shows ErrorValue
            // as it stands; with no stored error it shows the generic message.
            ShowErrorInfo = new ActionCommand((obj) =>
            {
                var error = ErrorValue;
                if (error != null)
                {
                    MessageWindow.Show("Причина\r\n" + error.Cause + "\r\n\r\nМеры по устранению\r\n" + error.Resolution, "Код ошибки: " + error.ErrorCode, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageWindow.Show("Неизвестная ошибка.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }, true);


            // Every item used below comes from this settings document, and each XPath query
            // searches the whole document by the number attribute.
            XmlDocument xmlDocument = cfg.settings;

            // The settings must contain an E0.00 item: if none is found, item is null,
            // GetAttribute throws, and the view model cannot be built.
            var item = (XmlElement)xmlDocument.SelectSingleNode("//item[@number='E0.00']");
            XmlErrorValue = new XmlProperty<int>
            {
                XmlElement = item,
                Title = item.GetAttribute("name"),
                Serializer = XmlSerializers.IntSerializer,
                Deserializer = XmlSerializers.IntDeserializer
            };


            item = (XmlElement) xmlDocument.SelectSingleNode("//item[@number='0.01']");

            // Each callback only queues work and returns false. The queued closure reads
            // listElements when it runs, which is after FillParams below has set it; when 0.01 is
            // present, index 0 is that same item.
            StartSignalSources.AddRange(FrequencySource.ParseList(item, (source) =>
            {
                UserTasks.Enqueue(() =>
                {
                    XmlElement item = listElements[0];

                    // The chosen raw value becomes the item's "read" text before write passes the
                    // item to WriteXmlData; for example, an entry with RawValue 2 sets read to
                    // "2".
                    DataFeeder.SetItemAttribute(item, "read", source.RawValue.ToString()); 

                    write(new[] { item }, default(CancellationToken));
                });
                return false;
            }));

            item = (XmlElement) xmlDocument.SelectSingleNode("//item[@number='0.03']");

            // Follows the same pattern for 0.03, writing the selection through index 1.
            ChannelXFrequencyReferenceSources.AddRange(FrequencySource.ParseList(item, (source) =>
            {
                UserTasks.Enqueue(() =>
                {
                    XmlElement item = listElements[1];

                    DataFeeder.SetItemAttribute(item, "read", source.RawValue.ToString());

                    write(new[] { item }, default(CancellationToken));
                });
                return false;
            }));

            item = (XmlElement) xmlDocument.SelectSingleNode("//item[@number='0.07']");

            // ParseSeqList, not ParseList, builds these entries for 0.07. The selection is written
            // through index 9, which is 0.07 only when no earlier item in the FillParams list is
            // missing.
            FrequencySources.AddRange(FrequencySource.ParseSeqList(item, (source) =>
                {
                    UserTasks.Enqueue(() =>
                    {
                        XmlElement item = listElements[9];

                        DataFeeder.SetItemAttribute(item, "read", source.RawValue.ToString());

                        write(new[] { item }, default(CancellationToken));
                    });

                    return false;
                }));

            // Must run before any queued task, since the callbacks above and both queued reads
            // below use listElements.
            FillParams(xmlDocument);

            // These first reads run during the first UpdateTick, after PollDevice has filled the
            // "read" attributes, so ReadSpeedSettings sees device values.
            UserTasks.Enqueue(ReadSlider);
            UserTasks.Enqueue(ReadSpeedSettings);

        }



        /// <summary>
        /// Each time the view becomes visible, the slider and the two times are re-read as in the
        /// constructor, so the page shows current device values rather than those from its last
        /// visit.
        /// </summary>
        protected override void VisibleChanged(bool visible)
        {
            base.VisibleChanged(visible);

            if (visible)
            {
                UserTasks.Enqueue(ReadSlider);
                UserTasks.Enqueue(ReadSpeedSettings);
            }
        }

        /// <summary>
        /// Drains until the queue is empty, so tasks enqueued while draining run in the same tick.
        /// The token is not consulted, and an exception from a task stops the loop and leaves the
        /// remaining tasks for the next tick.
        /// </summary>
        private void RunQueue(CancellationToken token)
        {
            while (UserTasks.TryDequeue(out var task))
            {
                task();
            }
        }

        /// <summary>
        /// Checks only the document's direct child nodes, not deeper descendants. Returns the first
        /// element whose number attribute equals number exactly, or null.
        /// </summary>
        public XmlElement FindFInput1Item(XmlDocument remoteControlItem, string number)
        {
            foreach (var o in remoteControlItem.ChildNodes)
            {
                if (!(o is XmlElement item))
                {
                    continue;
                }
                if (item.HasAttribute("number") && item.GetAttribute("number") == number)
                {
                    return item;
                }
            }
            return null;
        }

        private void FillParams(XmlDocument remoteGroup)
        {
            var list = new List<XmlElement>();

            // listElements follows this order, and the PollDevice switch and the [n] indexes depend
            // on it: 0 is 0.01, 1 is 0.03, 2 is D0.05 and so on up to 10 for E0.00. Items not
            // found are skipped, not left as gaps, so every later index moves down by one for each
            // missing item.
            var numbers = new[]
            {
                "0.01","0.03","D0.05", "D0.28", "D0.04","D0.03","D0.00","0.18","0.19","0.07","E0.00"
            };

            foreach (var number in numbers)
            {
                // SelectSingleNode returns the first match in document order, so a duplicated
                // number uses only its first item.
                XmlElement item = (XmlElement)remoteGroup.SelectSingleNode($"//item[@number='{number}']");
                if (item != null)
                {
                    list.Add(item);
                }
            }
            listElements = list.ToArray();
        }

        /// <summary>
        /// The slider flag becomes a task before the poll, and queued tasks run after it, so tasks
        /// such as ReadSpeedSettings see this tick's "read" values. The queue and FirstDataLoaded
        /// run even when the poll failed; only the poll's result is returned.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            if (sliderValueChanged)
            {
                sliderValueChanged = false;
                UserTasks.Enqueue(WriteSliderValue);
            }

            var update = PollDevice(txtChanged, token);

            // Cleared whether or not the poll succeeded, so each text change leads to one full
            // write-back attempt.
            txtChanged = false;

            RunQueue(token);

            FirstDataLoaded = true;

            return update;
        }

        /// <summary>
        /// Opens its own feeder; any read failure is swallowed and leaves SliderValue unchanged.
        /// The ushort word is widened to double, so a word of 1500 shows as 1500.
        /// </summary>
        private void ReadSlider()
        {
            df = cfg.OpenFeeder(null, true);
            if (df != null)
            {
                try
                {
                    // The D0.00 item is read first. The slider position then comes from the 0x1000
                    // word, the same word WriteSliderValue writes.
                    df.ReadXmlData(new[] { listElements[6] }, default(CancellationToken), true);

                    ushort valueSlider = df.ReadUInt16(0x1000, 0);
                    SliderValue = valueSlider;
                }
                catch (Exception)
                {
                }
                finally
                {
                    df.Uninit();
                }
            }
        }

        /// <summary>
        /// Reads no device data: it copies whatever "read" text the last poll left in items 0.18
        /// and 0.19.
        /// </summary>
        private void ReadSpeedSettings()
        {
            StartTime1 = DataFeeder.GetItemAttribute(listElements[7], "read");
            StopTime1 = DataFeeder.GetItemAttribute(listElements[8], "read");
        }

        /// <summary>
        /// Shared by every method that talks to the device; each method opens it, uses it and calls
        /// Uninit before returning.
        /// </summary>
        DataFeeder df;

        /// <summary>
        /// Reads all of listElements in one call; a false result closes the feeder and reports
        /// failure with no property changed. On success, each index is copied to its property, then
        /// the error and status words are read, and fullUpdate writes every item back afterwards.
        /// </summary>
        private bool PollDevice(bool fullUpdate, CancellationToken token)
        {
            var result = false;
            df = cfg.OpenFeeder(null, true);
            if (df != null)
            {
                if (df != null)
                {
                    try
                    {
                        if (!df.ReadXmlData(listElements, token))
                        {
                            df.Uninit();
                            return false;
                        }

                        // The switch goes by position, not by the item's number, so each case must
                        // match the order in FillParams.
                        for (var i = 0; i < listElements.Length; i++)
                        {
                            XmlElement xmlElement = listElements[i];
                            switch (i)
                            {
                                case 3:
                                    Frequency = DataFeeder.GetItemAttribute(xmlElement, "read");
                                    break;
                                case 4:
                                    Current = DataFeeder.GetItemAttribute(xmlElement, "read");
                                    break;
                                case 5:
                                    Voltage = DataFeeder.GetItemAttribute(xmlElement, "read");
                                    break;
                                case 6:
                                    Frequency2 = DataFeeder.GetItemAttribute(xmlElement, "read");
                                    break;
                                case 2:
                                    Power = DataFeeder.GetItemAttribute(xmlElement, "read");
                                    break;
                                case 10:
                                    {
                                        int errorCode;
                                        // A code that is not an integer skips only this item:
                                        // continue moves to the next element and keeps the
                                        // previous ErrorValue.
                                        if (!Int32.TryParse(DataFeeder.GetItemAttribute(xmlElement, "read"), out errorCode))
                                        {
                                            continue;
                                        }
                                        ErrorValue = Errors.GetErrorInfo(errorCode);

                                        break;
                                    }

                                case 9:
                                    {
                                        // Convert.ToUInt16 throws on text that is not a whole
                                        // number from 0 to 65535. The outer catch then closes the
                                        // feeder and returns false, which also skips the status
                                        // read.
                                        var freqencySourceValue = Convert.ToUInt16(DataFeeder.GetItemAttribute(xmlElement, "read"));
                                        // While any user task is queued, the device value is not
                                        // shown, so a selection the user just made is not replaced
                                        // by the value read before its write runs.
                                        if (!UserTasks.Any())
                                        {
                                            // A value with no matching entry leaves the current
                                            // selection as it was.
                                            var frequenceItem = FrequencySources.FirstOrDefault(x => x.RawValue == freqencySourceValue);
                                            if (frequenceItem != null)
                                            {
                                                // Only the matched entry stays selected.
                                                FrequencySources.ForEach(x => x.IsSelected = x == frequenceItem);
                                                // Goes through ShowFromDevice so the setter updates
                                                // the binding without running the entry's Command.
                                                ShowFromDevice(() => SelectedFrequencySource = frequenceItem);
                                            }

                                        }

                                        break;
                                    }

                                case 0:
                                    {
                                        var startSignalSourceValue = Convert.ToUInt16(DataFeeder.GetItemAttribute(xmlElement, "read"));
                                        if (!UserTasks.Any())
                                        {
                                            var startSignalItem = StartSignalSources.FirstOrDefault(x => x.RawValue == startSignalSourceValue);
                                            if (startSignalItem != null)
                                            {
                                                StartSignalSources.ForEach(x => x.IsSelected = x == startSignalItem);
                                                ShowFromDevice(() => SelectedStartSignalSource = startSignalItem);
                                            }
                                        }

                                        break;
                                    }

                                case 1:
                                    var channelXSourceValue = Convert.ToUInt16(DataFeeder.GetItemAttribute(xmlElement, "read"));
                                    if (!UserTasks.Any())
                                    {
                                        var channelXItem = ChannelXFrequencyReferenceSources.FirstOrDefault(x => x.RawValue == channelXSourceValue);
                                        if (channelXItem != null)
                                        {
                                            ChannelXFrequencyReferenceSources.ForEach(x => x.IsSelected = x == channelXItem);

                                            ShowFromDevice(() => SelectedChannelXSource = channelXItem);
                                        }

                                    }

                                    break;
                            }
                        }


                        // The raw word at 0xE000 is stored on every successful poll, independently
                        // of the E0.00 text handled above.
                        var valueErrorXml = df.ReadUInt16(0xE000, 0);
                        XmlErrorValue.Value = valueErrorXml;

                        try
                        {
                            // A failure here is kept apart from the item reads. Any exception
                            // other than cancellation is swallowed, which leaves InverterStatus,
                            // ErrorValue and IsErrorValue as they were and result false.
                            ushort statusWord = df.ReadUInt16(0x3000, 0);
                            InverterStatus = new InverterStatus(statusWord);
                            // An M01 drive reports bits here, read by its own decoder (fault = bit 4).
                            var error = cfg.DeviceType == DeviceType.VFD1_m01 ? InverterStatus.Error : new m01.InverterStatus(statusWord).IsFaulty;

                            // Only a clear status clears ErrorValue; while the drive is faulty, it
                            // keeps the code set from index 10.
                            if (!error)
                            {
                                ErrorValue = null;
                            }
                            IsErrorValue = error ? Visibility.Visible : Visibility.Hidden;

                            result = true;
                        }
                        catch (OperationCanceledException)
                        {
                            df.Uninit();

                            return false;
                        }
                        catch (Exception) { }

                        // Runs even when the status read failed, writing every item with its
                        // current "read" text back to the device.
                        if (fullUpdate)
                        {
                            df.WriteXmlData(listElements, token);
                        }
                    }
                    catch (Exception)
                    {
                        df.Uninit();
                        return false;
                    }
                    finally
                    {
                        df.Uninit();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The value is written as is. For VFD1_m01 devices the address is 0x2000, and for every
        /// other device type it is 0x2001.
        /// </summary>
        private void WriteCommandWord(ushort value)
        {
            df = cfg.OpenFeeder(null, true);
            if (df != null)
            {
                if (df != null)
                {
                    try
                    {
                        // Failures are swallowed, so a command that does not reach the drive gives
                        // no feedback.
                        // The M01 drives take their command word at 0x2001, as their PID page does.
                        df.WriteUInt16(cfg.DeviceType == DeviceType.VFD1_m01 ? (ushort)0x2000 : (ushort)0x2001, value);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        df.Uninit();
                    }
                }
            }
        }

        /// <summary>
        /// Convert.ToUInt16 rounds to the nearest integer with halves to even, so 1234.5 becomes
        /// 1234 and 1235.5 becomes 1236. A value outside 0 to 65535 throws, and the catch drops the
        /// write.
        /// </summary>
        private void WriteSliderValue()
        {
            df = cfg.OpenFeeder(null, true);
            if (df != null)
            {
                if (df != null)
                {
                    try
                    {
                        df.WriteUInt16(0x1000, Convert.ToUInt16(SliderValue));
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        df.Uninit();
                    }
                }
            }
        }


        /// <summary>
        /// Writes only the items passed in, which may be a subset of the field of the same name.
        /// Unlike the other device methods it has no catch: the feeder is closed, but an exception
        /// from WriteXmlData reaches the caller, which for the source callbacks means RunQueue and
        /// UpdateTick.
        /// </summary>
        private bool write(XmlElement[] listElements, CancellationToken token)
        {
            df = cfg.OpenFeeder(null, true);
            if (df != null)
            {
                if (df != null)
                {
                    try
                    {
                        df.WriteXmlData(listElements, token);
                    }
                    finally
                    {
                        df.Uninit();
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Takes the raw text of both boxes. txtChanged is set before validation, so even text that
        /// fails to parse triggers the full write-back on the next poll.
        /// </summary>
        public void TextBoxesChanged(string startTimeText, string stopTimeText)
        {
            txtChanged = true;

            // A comma is accepted as the decimal mark: "2,5" becomes "2.5", which parses under the
            // invariant culture. The dot form, not the parsed double, is what gets stored.
            var starTime = startTimeText.Replace(',', '.');
            var stopTime = stopTimeText.Replace(',', '.');
            var cultureInfo = CultureInfo.InvariantCulture;
            // If either value fails to parse, nothing is queued for either one.
            if (!double.TryParse(starTime, NumberStyles.Float, cultureInfo, out double start) ||
                !double.TryParse(stopTime, NumberStyles.Float, cultureInfo, out double stop))
            {
                return;
            }

            UserTasks.Enqueue(() =>
            {
                try
                {
                    // Because these attributes are set inside the queued task, they are applied
                    // after that tick's PollDevice read, and only indexes 7 and 8 are sent.
                    DataFeeder.SetItemAttribute(listElements[7], "read", starTime); // start time
                    DataFeeder.SetItemAttribute(listElements[8], "read", stopTime); // stop time
                    write(new [] { listElements[7], listElements[8] }, default(CancellationToken));
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown so it leaves RunQueue; any other failure is dropped
                    // silently.
                    throw;
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Only raises the flag. UpdateTick queues the write, so any number of calls between ticks
        /// cost a single write.
        /// </summary>
        public void SliderValueChanged()
        {
            sliderValueChanged = true;
        }
    }
}
