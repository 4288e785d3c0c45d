/*
 * Polls the drive once per tick through a freshly opened feeder: reads every item of the
 * "remotecontrol" menu, then the status word, and publishes them as bound strings, a selected
 * reference source and per-bit flags. User actions (command buttons, slider, source radio buttons)
 * never touch the device directly; they enqueue closures that the next tick runs on its own feeder
 * before reading. Ramp-time edits only raise a flag, and the tick writes just the fields whose
 * text differs from the last read value. Indexes 0 to 7 of listElements follow the template's menu
 * order, so reordering those items changes what each index means.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Configurator;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// Удаленное управление приводом: показания и время разгона/замедления из меню
    /// "remotecontrol" шаблона (в порядке частота, ток, напряжение, частота %, мощность, разгон,
    /// замедление, источник задания), слово состояния, командное слово и задание по RS-485.
    /// Все обращения к приводу идут в цикле опроса, записи пользователя ждут в очереди.
    /// </summary>
    public class RemoteControlViewModel : BaseViewModel
    {
        private readonly Device cfg;
        /// <summary>
        /// Read as one batch each tick; entries 5, 6 and 7 are also written back, always as the
        /// value held in their "read" attribute.
        /// </summary>
        private readonly XmlElement[] listElements;
        /// <summary>
        /// UI handlers fill this queue and UpdateTick drains it, so neither side needs a lock.
        /// </summary>
        private readonly ConcurrentQueue<Action<DataFeeder>> userTasks = new ConcurrentQueue<Action<DataFeeder>>();
        /// <summary>
        /// While set, the poll leaves StartTime1 and StopTime1 alone and the next tick opens the
        /// feeder for writing.
        /// </summary>
        private bool txtChanged;

        /// <summary>
        /// The slider value goes to this register as a raw 16-bit number, outside the XML items.
        /// </summary>
        private const ushort ReferenceRegister = 50009;

        protected Visibility lpo1Visibility = Visibility.Visible;
        public Visibility Lpo1Visibility => lpo1Visibility;
        public string AI2Name { get; set; } = "Аналоговый вход 60";
        public string DIName { get; set; } = "Импульсный вход 33";

        private bool firstDataLoaded;
        public bool FirstDataLoaded
        {
            get => firstDataLoaded;
            private set
            {
                firstDataLoaded = value;
                OnPropertyChanged();
            }
        }

        private string frequency, current, voltage, frequency2, power, startTime1, stopTime1;
        public string Frequency { get => frequency; private set { frequency = value; OnPropertyChanged(); } }
        public string Current { get => current; private set { current = value; OnPropertyChanged(); } }
        public string Voltage { get => voltage; private set { voltage = value; OnPropertyChanged(); } }
        public string Frequency2 { get => frequency2; private set { frequency2 = value; OnPropertyChanged(); } }
        public string Power { get => power; private set { power = value; OnPropertyChanged(); } }
        public string StartTime1 { get => startTime1; set { startTime1 = value; OnPropertyChanged(); } }
        public string StopTime1 { get => stopTime1; set { stopTime1 = value; OnPropertyChanged(); } }

        /// <summary>Задание 0…16384 (0…100 %).</summary>
        public double SliderValue { get; set; }

        /// <summary>
        /// Minus one matches none of the six radio properties, so no button is checked until the
        /// first successful read or click.
        /// </summary>
        private int source = -1;
        private bool IsSource(int raw) => source == raw;
        /// <summary>
        /// A radio group unchecks the old button by setting it false, so false is ignored and only
        /// the newly checked button changes source; all six are then notified. Example: SourceAI2 =
        /// true sets source to 2, and only SourceAI2 reads back true.
        /// </summary>
        private void SetSource(int raw, bool value)
        {
            if (!value) return;
            source = raw;
            foreach (var name in new[] { nameof(SourceNone), nameof(SourceAI1), nameof(SourceAI2), nameof(SourceDI), nameof(SourceRS485), nameof(SourceLPO1) })
                OnPropertyChanged(name);
        }
        public bool SourceNone { get => IsSource(0); set => SetSource(0, value); }
        public bool SourceAI1 { get => IsSource(1); set => SetSource(1, value); }
        public bool SourceAI2 { get => IsSource(2); set => SetSource(2, value); }
        public bool SourceDI { get => IsSource(7); set => SetSource(7, value); }
        public bool SourceRS485 { get => IsSource(11); set => SetSource(11, value); }
        public bool SourceLPO1 { get => IsSource(21); set => SetSource(21, value); }

        public StatusBit[] StatusBits { get; } =
        {
            new StatusBit(0, "Управление готово"), new StatusBit(1, "Привод готов"), new StatusBit(2, "Нет останова выбегом"),
            new StatusBit(3, "Аварийный сигнал"), new StatusBit(7, "Предупреждение"), new StatusBit(8, "На задании"),
            new StatusBit(9, "Автоматический режим"), new StatusBit(10, "В частотном диапазоне"), new StatusBit(11, "Работа"),
            new StatusBit(13, "Предупреждение о напряжении"), new StatusBit(14, "Предел по току"), new StatusBit(15, "Предупреждение о перегреве")
        };

        /// <summary>Посылает командное слово, заданное параметром кнопки (1148 — пуск и т. д.).</summary>
        public ICommand SendCommandWord { get; }

        public RemoteControlViewModel(Device cfg) : base(null)
        {
            this.cfg = cfg;
            Title = "Удаленное управление";
            listElements = cfg.settings.SelectNodes("//item[@id='remotecontrol']/item").Cast<XmlElement>().ToArray();
            // The button parameter is converted at click time, but SliderValue is read only when
            // the queued task runs in the tick.
            SendCommandWord = new ActionCommand(word =>
            {
                var command = Convert.ToUInt16(word);
                userTasks.Enqueue(feeder => feeder.WriteCommandWord(command, Convert.ToUInt16(SliderValue)));
            }, true);
        }

        public void RadioButonsClicked()
        {
            var value = source;
            // The source is copied now, so the value chosen at click time is written even if
            // source changes before the tick.
            userTasks.Enqueue(feeder => WriteParams(feeder, listElements[7], value.ToString()));
        }

        public void TextBoxesChanged()
        {
            txtChanged = true;
        }

        public void SliderValueChanged()
        {
            // Conversion happens here, so a negative value or one above 65535 throws in the
            // handler; fractions round to the nearest integer, e.g. 8192.4 gives 8192.
            var value = Convert.ToUInt16(SliderValue);
            userTasks.Enqueue(feeder => feeder.WriteUInt16(ReferenceRegister, value));
        }

        /// <summary>
        /// Параметры (время разгона/замедления, источник задания) не пишутся, пока привод работает.
        /// </summary>
        private void WriteParams(DataFeeder feeder, XmlElement item, string value)
        {
            // When this returns true the attribute is left as read, and the next poll puts the
            // device value back on screen.
            if (Views.m01.DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                return;
            DataFeeder.SetItemAttribute(item, "read", value);
            feeder.WriteXmlData(new[] { item }, CancellationToken.None);
        }

        protected override bool UpdateTick(CancellationToken token)
        {
            var result = false;
            // Opened as for readings common to both setups: the poll selects no setup. A tick with
            // user writes opens it for writing, or the writes would go to moved addresses.
            var writing = !userTasks.IsEmpty || txtChanged;
            var feeder = cfg.OpenFeeder(null, !writing);
            if (feeder != null)
            {
                try
                {
                    // Tasks run in enqueue order and before the read, so this tick's values
                    // already reflect them. If a task throws, the rest stay queued for the next
                    // tick, the failed one is lost and nothing is read this tick.
                    while (writing && userTasks.TryDequeue(out var task))
                        task(feeder);
                    if (writing && txtChanged)
                    {
                        // Cleared before writing, so a failed ramp write is not retried and the
                        // next read replaces the edit with the device value.
                        txtChanged = false;
                        // Only a field whose text differs from the last read is written:
                        // StartTime1 "10" against a read "10" sends nothing.
                        if (StartTime1 != DataFeeder.GetItemAttribute(listElements[5], "read"))
                            WriteParams(feeder, listElements[5], StartTime1);
                        if (StopTime1 != DataFeeder.GetItemAttribute(listElements[6], "read"))
                            WriteParams(feeder, listElements[6], StopTime1);
                    }

                    // On false, every shown value and status bit keeps its previous state and the
                    // tick returns false.
                    if (feeder.ReadXmlData(listElements, token))
                    {
                        Frequency = DataFeeder.GetItemAttribute(listElements[0], "read");
                        Current = DataFeeder.GetItemAttribute(listElements[1], "read");
                        Voltage = DataFeeder.GetItemAttribute(listElements[2], "read");
                        Frequency2 = DataFeeder.GetItemAttribute(listElements[3], "read");
                        Power = DataFeeder.GetItemAttribute(listElements[4], "read");
                        // The ramp times are shown only while the user has nothing of his own to
                        // send, so an edit is not overwritten by the value it replaces.
                        if (!txtChanged)
                        {
                            StartTime1 = DataFeeder.GetItemAttribute(listElements[5], "read");
                            StopTime1 = DataFeeder.GetItemAttribute(listElements[6], "read");
                        }
                        // The source follows the device only while no user write is pending, so a
                        // queued click is not undone by a read taken before it ran. Text that is
                        // not an integer leaves the source unchanged.
                        if (userTasks.IsEmpty && int.TryParse(DataFeeder.GetItemAttribute(listElements[7], "read"), out var raw))
                            SetSource(raw, true);

                        var status = feeder.ReadStatusWord();
                        // Each flag tests one bit: a status of 0x0801 sets bits 0 and 11 and
                        // clears every other listed bit.
                        foreach (var bit in StatusBits)
                            bit.IsSet = ((status >> bit.Bit) & 1) == 1;
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                finally
                {
                    feeder.Uninit();
                }
            }
            // Set after every tick, including failed ones and ticks with no feeder, so it means a
            // first attempt finished, not that data arrived.
            FirstDataLoaded = true;
            return result;
        }
    }

    /// <summary>Один бит слова состояния привода с его названием.</summary>
    public class StatusBit : INotifyPropertyChanged
    {
        public int Bit { get; }
        public string Text { get; }

        private bool isSet;
        public bool IsSet
        {
            get => isSet;
            set
            {
                // Unchanged bits raise no event, so repeated polls do not refresh the bound view.
                if (isSet == value) return;
                isSet = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSet)));
            }
        }

        public StatusBit(int bit, string text)
        {
            Bit = bit;
            Text = text;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
