/*
 * Backs a remote-control panel for a drive device: it finds parameter items in the device's XML
 * settings, polls them and a few fixed registers, and shows the results as bindable strings,
 * selection lists and error state. Every device access opens a feeder with cfg.OpenFeeder and
 * releases it with Uninit before returning, and each access reassigns the df field. UI actions
 * never talk to the device directly. They put actions on UserTasks, and each UpdateTick first
 * polls through update2 and then drains that queue. The listElements array built by FillParams is
 * shared by position between the poll, the selection callbacks and the text-box writes, so its
 * order is a contract.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using Configurator;
using modernFVC.Common;
using modernFVC.Models;
using modernFVC.ViewModels;
using Jalmenex.Base;
using MessageWindow = modernFVC.Views.Helpers.MessageWindow;
using System.Windows;
using System.Xml;

namespace modernFVC.Views.VFD1
{
    /// <summary>
    /// View model for one device: the constructor wires commands and selection lists to
    /// cfg.settings, and the base class drives UpdateTick and VisibleChanged.
    /// </summary>
    public class RemoteControlViewModel : BaseViewModel
    {
        /// <summary>
        /// Options parsed from item "0.07" by ParseSeqList; choosing one writes its RawValue into
        /// listElements[9].
        /// </summary>
        public List<FrequencySource> FrequencySources { get; } = new List<FrequencySource>();
        /// <summary>
        /// Options parsed from item "0.01"; choosing one writes its RawValue into listElements[0].
        /// </summary>
        public List<FrequencySource> StartSignalSources { get; } = new List<FrequencySource>();
        /// <summary>
        /// Options parsed from item "0.03"; choosing one writes its RawValue into listElements[1].
        /// </summary>
        public List<FrequencySource> ChannelXFrequencyReferenceSources { get; } = new List<FrequencySource>();

        /// <summary>
        /// Items in the order of the number list in FillParams: 0 "0.01", 1 "0.03", 2 "D0.05", 3
        /// "D0.28", 4 "D0.04", 5 "D0.03", 6 "D0.00", 7 "0.18", 8 "0.19", 9 "0.07", 10 "E0.00".
        /// </summary>
        XmlElement[] listElements;
        /// <summary>
        /// Set by TextBoxesChanged and passed to update2 as fullUpdate on the next tick, then
        /// cleared whether or not that poll succeeded.
        /// </summary>
        bool txtChanged;

        private Device cfg;

        /// <summary>
        /// Holds whichever feeder data the latest device operation opened; each operation
        /// overwrites it and calls Uninit on it before returning.
        /// </summary>
        private DataFeeder df;

        #region Свойства
        /// <summary>
        /// Becomes true at the end of the first UpdateTick, even when that poll failed, and is
        /// never reset.
        /// </summary>
        private bool firstDataLoaded;

        /// <summary>
        /// Первая загрузка данных завершена.
        /// </summary>
        public bool FirstDataLoaded
        {
            get => firstDataLoaded;
            private set
            {
                if (firstDataLoaded == value) return;
                firstDataLoaded = value;
                OnPropertyChanged(nameof(FirstDataLoaded));
            }
        }

        private ErrorInfo errorValue;
        public ErrorInfo ErrorValue
        {
            get => errorValue;
            private set
            {
                if (Equals(errorValue, value)) return;
                errorValue = value;
                OnPropertyChanged(nameof(ErrorValue));
            }
        }

        /// <summary>
        /// Visible while the last status word reports an error and Hidden otherwise, so the error
        /// control keeps its layout space.
        /// </summary>
        private System.Windows.Visibility isErrorValue;
        public System.Windows.Visibility IsErrorValue
        {
            get => isErrorValue;
            private set
            {
                if (isErrorValue == value) return;
                isErrorValue = value;
                OnPropertyChanged(nameof(IsErrorValue));
            }
        }
        private System.Windows.Input.ICommand command1;
        public System.Windows.Input.ICommand Command1
        {
            get => command1;
            set
            {
                if (Equals(command1, value)) return;
                command1 = value;
                OnPropertyChanged(nameof(Command1));
            }
        }

        private System.Windows.Input.ICommand command2;
        public System.Windows.Input.ICommand Command2
        {
            get => command2;
            set
            {
                if (Equals(command2, value)) return;
                command2 = value;
                OnPropertyChanged(nameof(Command2));
            }
        }

        private System.Windows.Input.ICommand command3;
        public System.Windows.Input.ICommand Command3
        {
            get => command3;
            set
            {
                if (Equals(command3, value)) return;
                command3 = value;
                OnPropertyChanged(nameof(Command3));
            }
        }

        private System.Windows.Input.ICommand command4;
        public System.Windows.Input.ICommand Command4
        {
            get => command4;
            set
            {
                if (Equals(command4, value)) return;
                command4 = value;
                OnPropertyChanged(nameof(Command4));
            }
        }

        private System.Windows.Input.ICommand command5;
        public System.Windows.Input.ICommand Command5
        {
            get => command5;
            set
            {
                if (Equals(command5, value)) return;
                command5 = value;
                OnPropertyChanged(nameof(Command5));
            }
        }

        private System.Windows.Input.ICommand command6;
        public System.Windows.Input.ICommand Command6
        {
            get => command6;
            set
            {
                if (Equals(command6, value)) return;
                command6 = value;
                OnPropertyChanged(nameof(Command6));
            }
        }

        private System.Windows.Input.ICommand command7;
        public System.Windows.Input.ICommand Command7
        {
            get => command7;
            set
            {
                if (Equals(command7, value)) return;
                command7 = value;
                OnPropertyChanged(nameof(Command7));
            }
        }

        private System.Windows.Input.ICommand command8;
        public System.Windows.Input.ICommand Command8
        {
            get => command8;
            set
            {
                if (Equals(command8, value)) return;
                command8 = value;
                OnPropertyChanged(nameof(Command8));
            }
        }

        private System.Windows.Input.ICommand mouseUpCommnad;
        public System.Windows.Input.ICommand MouseUpCommnad
        {
            get => mouseUpCommnad;
            set
            {
                if (Equals(mouseUpCommnad, value)) return;
                mouseUpCommnad = value;
                OnPropertyChanged(nameof(MouseUpCommnad));
            }
        }

        private System.Windows.Input.ICommand showErrorInfo;
        public System.Windows.Input.ICommand ShowErrorInfo
        {
            get => showErrorInfo;
            set
            {
                if (Equals(showErrorInfo, value)) return;
                showErrorInfo = value;
                OnPropertyChanged(nameof(ShowErrorInfo));
            }
        }

        /// <summary>
        /// Raised by SliderValueChanged and turned into one queued slider write by the next
        /// UpdateTick, so several drags between ticks send only the latest SliderValue.
        /// </summary>
        private bool sliderValueChanged;

        private double sliderValue;
        public double SliderValue
        {
            get => sliderValue;
            set
            {
                if (sliderValue == value) return;
                sliderValue = value;
                OnPropertyChanged(nameof(SliderValue));
            }
        }

        private double sliderMinValue;
        public double SliderMinValue
        {
            get => sliderMinValue;
            set
            {
                if (sliderMinValue == value) return;
                sliderMinValue = value;
                OnPropertyChanged(nameof(SliderMinValue));
            }
        }
        /// <summary>
        /// Starts at 10000 until a binding or caller changes it.
        /// </summary>
        private double sliderMaxValue = 10000;

        public double SliderMaxValue
        {
            get => sliderMaxValue;
            set
            {
                if (sliderMaxValue == value) return;
                sliderMaxValue = value;
                OnPropertyChanged(nameof(SliderMaxValue));
            }
        }

        private string power;

        public string Power
        {
            get => power;
            set
            {
                // Ordinal comparison, so change notification fires only when the text really
                // differs.
                if (string.Equals(power, value, StringComparison.Ordinal)) return;
                power = value;
                OnPropertyChanged(nameof(Power));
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
                OnPropertyChanged(nameof(Frequency));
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
                OnPropertyChanged(nameof(Current));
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
                OnPropertyChanged(nameof(Voltage));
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
                OnPropertyChanged(nameof(Frequency2));
            }
        }

        private string startTime1;

        public string StartTime1
        {
            get => startTime1;
            set
            {
                if (string.Equals(startTime1, value, StringComparison.Ordinal)) return;
                startTime1 = value;
                OnPropertyChanged(nameof(StartTime1));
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
                OnPropertyChanged(nameof(StopTime1));
            }
        }

        /// <summary>
        /// Built from the word read at 0x3000 on each successful poll; its Error flag drives
        /// ErrorValue clearing and IsErrorValue.
        /// </summary>
        private InverterStatus inverterStatus;

        /// <summary>
        /// Статус.
        /// </summary>
        public InverterStatus InverterStatus
        {
            get => inverterStatus; set
            {
                if (Equals(inverterStatus, value)) return;
                inverterStatus = value;
                OnPropertyChanged(nameof(InverterStatus));
            }
        }

        private XmlProperty<int> xmlErrorValue;

        public XmlProperty<int> XmlErrorValue
        {
            get => xmlErrorValue;
            private set
            {
                if (Equals(xmlErrorValue, value)) return;
                xmlErrorValue = value;
                OnPropertyChanged(nameof(XmlErrorValue));
            }
        }

        #endregion

        /// <summary>
        /// FIFO of pending device actions; every access outside the constructor locks on the queue
        /// itself.
        /// </summary>
        Queue<Action> UserTasks = new Queue<Action>();

        /// <summary>
        /// Wires the commands before reading cfg.settings, because the selection callbacks and
        /// error property need the parsed items.
        /// </summary>
        public RemoteControlViewModel(Device cfg) : base(null)
        {
            this.cfg = cfg;

            // Commands 1 to 7 each queue a write of their own number, 0x0001 to 0x0007, to address
            // 0x2000 through WriteCommandWord.
            Command1 = new ActionCommand(o =>
            {
                EnqueueTask(() => WriteCommandWord(0x0001));
            }, true);

            Command2 = new ActionCommand(o =>
            {
                EnqueueTask(() => WriteCommandWord(0x0002));
            }, true);

            Command3 = new ActionCommand(o =>
            {
                EnqueueTask(() => WriteCommandWord(0x0003));
            }, true);

            Command4 = new ActionCommand(o =>
            {
                EnqueueTask(() => WriteCommandWord(0x0004));
            }, true);

            Command5 = new ActionCommand(o =>
            {
                EnqueueTask(() => WriteCommandWord(0x0005));
            }, true);

            Command6 = new ActionCommand(o =>
            {
                EnqueueTask(() => WriteCommandWord(0x0006));
            }, true);

            Command7 = new ActionCommand(o =>
            {
                EnqueueTask(() => WriteCommandWord(0x0007));
            }, true);

            // Queues a write of the current SliderValue when the slider is released.
            MouseUpCommnad = new ActionCommand(o =>
            {
                EnqueueTask(tbRc_MouseUp);
            }, true);

            // Shows the cause and resolution of the last decoded error, or a generic message when
            // none has been decoded yet.
            ShowErrorInfo = new ActionCommand(obj =>
            {
                var info = ErrorValue;
                if (info != null)
                {
                    MessageWindow.Show(
                    $"Причина\r\n{info.Cause}" +
                    $"\r\n\r\nМеры по устранению\r\n{info.Resolution}",
                        $"Код ошибки: {info.ErrorCode}",
                       System.Windows.MessageBoxButton.OK,
                           System.Windows.MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageWindow.Show(
                    "Неизвестная ошибка.", "Ошибка",
                       System.Windows.MessageBoxButton.OK,
                           System.Windows.MessageBoxImage.Asterisk);
                }
            }, true);

            // Every lookup below uses "//item[@number=...]", which returns the first matching item
            // anywhere in the settings document.
            var remoteControlItem = cfg.settings;

            // An item numbered "E0.00" is required here: if it is absent, errItem is null and
            // GetAttribute throws, so construction fails.
            var errItem = (XmlElement)remoteControlItem.SelectSingleNode("//item[@number='E0.00']");
            XmlErrorValue = new XmlProperty<int>
            {
                XmlElement = errItem,
                Title = errItem.GetAttribute("name"),
                Serializer = XmlSerializers.IntSerializer,
                Deserializer = XmlSerializers.IntDeserializer
            };

            var item = (XmlElement)remoteControlItem.SelectSingleNode("//item[@number='0.01']");
            // The callback returns false in every case, and the queued action reads listElements
            // only when it runs. So it sees the array that FillParams fills later in this
            // constructor.
            StartSignalSources.AddRange(FrequencySource.ParseList(item, source =>
            {
                EnqueueTask(() =>
                {
                    // The choice is stored in the item's "read" attribute and only that one
                    // element is written, with a token that is never cancelled.
                    var element = listElements[0];
                    DataFeeder.SetItemAttribute(element, "read", source.RawValue.ToString());
                    write(new[] { element }, new CancellationToken());
                });
                return false;
            }));

            item = (XmlElement)remoteControlItem.SelectSingleNode("//item[@number='0.03']");
            ChannelXFrequencyReferenceSources.AddRange(FrequencySource.ParseList(item, source =>
            {
                EnqueueTask(() =>
                {
                    var element = listElements[1];
                    DataFeeder.SetItemAttribute(element, "read", source.RawValue.ToString());
                    write(new[] { element }, new CancellationToken());
                });
                return false;
            }));

            item = (XmlElement)remoteControlItem.SelectSingleNode("//item[@number='0.07']");
            // Same pattern as the two lists above, but for a sequential option list, and it writes
            // to position 9, item "0.07".
            FrequencySources.AddRange(FrequencySource.ParseSeqList(item, source =>
            {
                EnqueueTask(() =>
                {
                    var element = listElements[9];
                    DataFeeder.SetItemAttribute(element, "read", source.RawValue.ToString());
                    write(new[] { element }, new CancellationToken());
                });
                return false;
            }));

            // Must run before any queued action executes, because every queued action and update2
            // index into listElements.
            FillParams(remoteControlItem);

            // Initial reads run on the first UpdateTick, after that tick's poll.
            UserTasks.Enqueue(ReadSlider);
            UserTasks.Enqueue(ReadSpeedSettings);
        }

        /// <summary>
        /// Re-reads the slider and the start and stop times each time the view becomes visible, so
        /// values changed elsewhere show up on the next tick.
        /// </summary>
        protected override void VisibleChanged(bool visible)
        {
            base.VisibleChanged(visible);
            if (visible)
            {
                EnqueueTask(ReadSlider);
                EnqueueTask(ReadSpeedSettings);
            }
        }

        /// <summary>
        /// Runs queued actions until the queue is empty, including actions added during the drain.
        /// Each action runs outside the lock so it can enqueue more without blocking. An exception
        /// from an action stops the drain and leaves the rest for the next tick.
        /// </summary>
        private void RunQueue(CancellationToken token)
        {
            while (true)
            {
                Action next;
                lock (UserTasks)
                {
                    if (UserTasks.Count == 0) break;
                    next = UserTasks.Dequeue();
                }
                next.Invoke();
            }
        }

        private void EnqueueTask(Action action)
        {
            lock (UserTasks) UserTasks.Enqueue(action);
        }

        /// <summary>
        /// Used by update2 so a poll does not overwrite a selection the user has just made but
        /// whose write is still queued.
        /// </summary>
        private bool HasPendingTasks()
        {
            lock (UserTasks) return UserTasks.Count != 0;
        }

        /// <summary>
        /// Checks only the direct children of the given document and returns the first element
        /// whose "number" attribute equals the given number, or null.
        /// </summary>
        public XmlElement FindFInput1Item(XmlDocument remoteControlItem, string number)
        {
            foreach (var item in remoteControlItem.ChildNodes)
            {
                if (item is XmlElement el && el.HasAttribute("number"))
                {
                    if (el.GetAttribute("number") == number)
                    {
                        return el;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Fills listElements from the number list; positions are fixed by that list's order.
        /// </summary>
        private void FillParams(XmlDocument remoteGroup)
        {
            var list = new List<XmlElement>();

            var items = new[]
            {
                "0.01", "0.03",
                "D0.05", "D0.28", "D0.04", "D0.03", "D0.00",
                "0.18", "0.19", "0.07", "E0.00"
            };

            foreach (var value in items)
            {
                var item = (XmlElement)remoteGroup.SelectSingleNode($"//item[@number='{value}']");
                // Missing items are skipped rather than kept as null, so one absent number moves
                // every later item down a position. The index-based code elsewhere assumes all
                // eleven are present.
                if (item != null) list.Add(item);
            }

            listElements = list.ToArray();
        }

        /// <summary>
        /// Order matters: the slider flag is turned into a task first, then the device is polled,
        /// then the queue is drained. Queued writes therefore land after this tick's read, and the
        /// next poll shows their effect.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            if (sliderValueChanged)
            {
                sliderValueChanged = false;
                EnqueueTask(tbRc_MouseUp);
            }

            var success = update2(txtChanged, token);
            txtChanged = false;
            RunQueue(token);

            // The return value is the poll result from update2; queued actions do not affect it.
            FirstDataLoaded = true;
            return success;
        }

        /// <summary>
        /// Loads item "D0.00" through the feeder, then reads the word at 0x2000 into SliderValue. A
        /// failed word read leaves the slider unchanged.
        /// </summary>
        private void ReadSlider()
        {
            var rDataFeeder = cfg.OpenFeeder();
            if (rDataFeeder.IsError) return;

            df = rDataFeeder.Data;
            if (df != null)
            {
                df.ReadXmlData(new[] { listElements[6] });
                try
                {
                    var feeder_Speed = df.ReadUInt16(0x2000);
                    SliderValue = feeder_Speed;
                }
                catch (Exception)
                {
                }

                df.Uninit();
            }
        }

        /// <summary>
        /// Copies the cached "read" attributes of items "0.18" and "0.19" without device access, so
        /// the values are those from the latest XML read or text-box edit.
        /// </summary>
        private void ReadSpeedSettings()
        {
            StartTime1 = DataFeeder.GetItemAttribute(listElements[7], "read");
            StopTime1 = DataFeeder.GetItemAttribute(listElements[8], "read");
        }

        /// <summary>
        /// Reads all listed items and maps each position to its property. It then reads the error
        /// and status words and, when fullUpdate is set, writes all items back. It returns true
        /// only when the status word was read and decoded.
        /// </summary>
        private bool update2(bool fullUpdate, CancellationToken token)
        {
            var result = false;

            var rDataFeeder = cfg.OpenFeeder();
            if (rDataFeeder.IsError) return result;

            df = rDataFeeder.Data;
            if (df != null)
            {
                try
                {
                    // A failed bulk read ends the poll at once with the feeder released and false
                    // returned.
                    if (!df.ReadXmlData(listElements, token, true))
                    {
                        df.Uninit();
                        return false;
                    }

                    for (var i = 0; i < listElements.Length; i++)
                    {
                        var element = listElements[i];
                        switch (i)
                        {
                            case 3:
                                Frequency = DataFeeder.GetItemAttribute(element, "read");
                                break;
                            case 4:
                                Current = DataFeeder.GetItemAttribute(element, "read");
                                break;
                            case 5:
                                Voltage = DataFeeder.GetItemAttribute(element, "read");
                                break;
                            case 6:
                                Frequency2 = DataFeeder.GetItemAttribute(element, "read");
                                break;
                            case 2:
                                Power = DataFeeder.GetItemAttribute(element, "read");
                                break;
                            case 10:
                                var value = DataFeeder.GetItemAttribute(element, "read");
                                // A non-numeric value leaves ErrorValue as it was; a numeric one
                                // is looked up with Errors.GetErrorInfo.
                                if (int.TryParse(value, out var code))
                                {
                                    ErrorValue = Errors.GetErrorInfo(code);
                                }

                                break;
                            case 9:
                                {
                                    // Convert.ToUInt16 throws on non-numeric or out-of-range text,
                                    // for example "70000". The outer catch then releases the
                                    // feeder and the poll returns false.
                                    var index = Convert.ToUInt16(DataFeeder.GetItemAttribute(element, "read"));
                                    if (!HasPendingTasks())
                                    {
                                        // Only an option whose RawValue equals the device value is
                                        // marked; with no match the selection stays as it was.
                                        if (FrequencySources.FirstOrDefault(x => x.RawValue == index) is FrequencySource match) match.IsSelected = true;
                                    }
                                }
                                break;
                            case 0:
                                {
                                    var index = Convert.ToUInt16(DataFeeder.GetItemAttribute(element, "read"));
                                    if (!HasPendingTasks())
                                    {
                                        if (StartSignalSources.FirstOrDefault(x => x.RawValue == index) is FrequencySource match) match.IsSelected = true;
                                    }
                                }
                                break;
                            case 1:
                                {
                                    var index = Convert.ToUInt16(DataFeeder.GetItemAttribute(element, "read"));
                                    if (!HasPendingTasks())
                                    {
                                        if (ChannelXFrequencyReferenceSources.FirstOrDefault(x => x.RawValue == index) is FrequencySource match) match.IsSelected = true;
                                    }
                                }
                                break;
                        }
                    }

                    // Runs outside the inner try, so a failure here goes to the outer catch and
                    // the poll returns false.
                    var feeder_Error0 = df.ReadUInt16(0xE000);
                    XmlErrorValue.Value = feeder_Error0;

                    // Cancellation during the status read ends the poll with false. Any other
                    // failure there is swallowed, so result stays false but the full write below
                    // still runs.
                    try
                    {
                        var feeder_Status = df.ReadUInt16(0x3000);
                        InverterStatus = new InverterStatus(feeder_Status);
                        if (!InverterStatus.Error)
                        {
                            // Если данных об ошибке нет, недавние данные могли быть связаны с предыдущей
                            ErrorValue = null;
                        }
                        IsErrorValue = InverterStatus.Error ? Visibility.Visible : Visibility.Hidden;
                        result = true;
                    }
                    catch (OperationCanceledException)
                    {
                        df.Uninit();
                        return false;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // Runs only after a text-box edit, and writes every listed item, not just the
                    // two edited ones.
                    if (fullUpdate)
                        df.WriteXmlData(listElements, token);
                }
                catch (Exception)
                {
                    df.Uninit();
                    return false;
                }

                df.Uninit();
            }

            return result;
        }

        /// <summary>
        /// Writes one command word to address 0x2000. A write failure is swallowed, but the feeder
        /// is still released.
        /// </summary>
        private void WriteCommandWord(ushort value)
        {
            var rDataFeeder = cfg.OpenFeeder();
            if (rDataFeeder.IsError) return;

            df = rDataFeeder.Data;
            if (df != null)
            {
                try
                {
                    df.WriteUInt16(0x2000, value);
                }
                catch (Exception)
                {
                }

                df.Uninit();
            }
        }

        /// <summary>
        /// Sends SliderValue to address 0x1000. Convert.ToUInt16 rounds half to even, so 1234.5
        /// sends 1234 and 1235.5 sends 1236. A negative value or one above 65535 throws, the catch
        /// swallows it, and nothing is written.
        /// </summary>
        private void tbRc_MouseUp()
        {
            var rDataFeeder = cfg.OpenFeeder();
            if (rDataFeeder.IsError) return;

            df = rDataFeeder.Data;
            if (df != null)
            {
                try
                {
                    df.WriteUInt16(0x1000, Convert.ToUInt16(SliderValue));
                }
                catch (Exception)
                {
                }

                df.Uninit();
            }
        }

        /// <summary>
        /// The parameter hides the listElements field, so only the elements passed in are written.
        /// The feeder is released right after the write.
        /// </summary>
        private bool write(XmlElement[] listElements, CancellationToken token)
        {
            var result = false;

            //OpenFeeder
            var rDataFeeder = cfg.OpenFeeder();
            if (rDataFeeder.IsError) return false;

            df = rDataFeeder.Data;
            if (df != null)
            {
                df.WriteXmlData(listElements, token);
                df.Uninit();
            }
           
            return result;
        }

        /// <summary>
        /// Marks the text as changed before parsing, so even an unparsable edit makes the next tick
        /// write all items. Only when both texts parse is the targeted write queued.
        /// </summary>
        public void TextBoxesChanged(string value1, string value2)
        {
            txtChanged = true;

            // Commas become points so both decimal separators parse under the invariant culture,
            // for example "1,5" becomes "1.5" and parses to 1.5.
            var starTime = value1.Replace(',', '.');
            var stopTime = value2.Replace(',', '.');
            var currentCulture = CultureInfo.InvariantCulture;

            if (!double.TryParse(starTime, NumberStyles.Float, currentCulture, out double firstValue) ||
                !double.TryParse(stopTime, NumberStyles.Float, currentCulture, out double secondValue))
                return;

            EnqueueTask(() =>
            {
                try
                {
                    // Stores the normalised strings, not the parsed doubles, so "1,50" is written
                    // as "1.50".
                    DataFeeder.SetItemAttribute(listElements[7], "read", starTime);
                    DataFeeder.SetItemAttribute(listElements[8], "read", stopTime);
                    write(new[] { listElements[7], listElements[8] }, new CancellationToken());
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is passed on out of RunQueue and UpdateTick, while every other
                    // failure of this write is dropped.
                    throw;
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Only raises a flag; the device write happens on the next UpdateTick.
        /// </summary>
        public void SliderValueChanged()
        {
            sliderValueChanged = true;
        }

    }
}
