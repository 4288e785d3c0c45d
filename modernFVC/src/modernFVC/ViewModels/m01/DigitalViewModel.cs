/*
 * Backs the digital-input page of a device. It builds relay rows from items in the device settings
 * XML, reads and writes their selected values through a feeder, and polls live relay states on a
 * timer. InitRelays fills Relays in a fixed order, and ReadData and WriteData rely on that order
 * to pair each row with its XML element. ReadData, both WriteData overloads and
 * WriteExtendedSettings stop the updater, open a feeder, release it in finally and restart the
 * updater; the exception is ReadData and WriteData given an undefined setup, which return without
 * restarting it. The pulse-input curve lives in PlotRelay's ExtendedSettings and is exchanged as
 * four registers scaled by 0.01.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Configurator;
using modernFVC.Views;
using modernFVC.Views.m01;
using OxyPlot;

namespace modernFVC.ViewModels.m01
{
    public class DigitalViewModel : BaseViewModel
    {
        private RelayModel1 plotRelay;
        protected Device cfg;
        /// <summary>
        /// Reassigned by each operation and poll tick with a newly opened feeder, and released in
        /// that call's finally block.
        /// </summary>
        protected DataFeeder df;
        protected Task task;
        /// <summary>
        /// Selects the fvc3_m01 variant, which gets items 5.04–5.07, 5.09 and 6.23–6.24 as extra
        /// rows and a different terminal label in PulseInputTitle.
        /// </summary>
        private bool isDev3 => cfg.DeviceType == DeviceType.fvc3_m01;

        public string PulseInputTitle => !isDev3 ? "Импульсный вход (Клемма X4)" : "Импульсный вход (Клемма X5)";
        public ObservableCollection<RelayModel1> Relays { get; } = new ObservableCollection<RelayModel1>();

        public ObservableCollection<RelayModel> OutputRelays { get; } = new ObservableCollection<RelayModel>();
        /// <summary>
        /// Collects the numbers that AddRelayByNumber could not find in the settings XML; those
        /// numbers get no row.
        /// </summary>
        private readonly List<string> missingParams = new List<string>();

        public ICommand WriteComboItemCommand { get; }

        public ICommand WriteExtendedSettingsCommand { get; }

        public DigitalViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            // The returned Task is discarded; the method catches its own exceptions and shows them
            // in a message box.
            WriteExtendedSettingsCommand = new ActionCommand(obj => _ = WriteExtendedSettings(), true);
            // The parameter is cast with as, so anything that is not a RelayModel1 reaches
            // WriteData as null.
            WriteComboItemCommand = new ActionCommand(obj => WriteData(obj as RelayModel1), true);
            // InitRelays reads cfg.settings, so cfg must be assigned before this call.
            InitRelays();
            // Poll period passed to every UpdaterStart call in this class.
            UpdateTime = TimeSpan.FromSeconds(2.0);
        }

        protected override void VisibleChanged(bool visible)
        {
            base.VisibleChanged(visible);
            if (!visible)
                return;
            // When the page becomes visible, the combo boxes are refreshed from the XML. An
            // unparsable or missing "read" value becomes 0, and when no item matches,
            // SelectedItem is null.
            foreach (var relay in Relays)
            {
                int.TryParse(relay.XmlElement.GetAttribute("read"), out var result);
                relay.SelectedItem = relay.Items.FirstOrDefault(x => x.Value == result);
            }
        }

        public RelayModel1 PlotRelay
        {
            get => plotRelay;
            // Private setter: only InitRelays and AddToRelays choose which model feeds the plot.
            private set
            {
                if (Equals(plotRelay, value)) return;
                plotRelay = value;
                OnPropertyChanged(nameof(PlotRelay));
            }
        }

        private void SetRelayState(int index, bool state)
        {
            // Out-of-range indexes are ignored rather than thrown.
            if (index < 0 || index >= Relays.Count)
                return;
            Relays.ElementAt(index).State = state;
        }

        /// <summary>
        /// Matches rows by the number attribute of their XML element and sets only the first match.
        /// A number with no row, such as 5.08, changes nothing.
        /// </summary>
        private void SetRelayState(string number, bool state)
        {
            foreach (var relay in Relays)
            {
                if (relay.XmlElement == null ||
                    relay.XmlElement.GetAttribute("number") != number)
                    continue;
                relay.State = state;
                break;
            }
        }

        private void AddRelayByNumber(string number, bool extended = false)
        {
            // The XPath // searches the whole settings document for an item whose number attribute
            // equals the given text.
            var item = (XmlElement) cfg.settings.SelectSingleNode($"//item[@number='{number}']");
            if (item == null)
            {
                missingParams.Add(number);
                return;
            }

            AddToRelays(Relays, item, extended);
        }

        /// <summary>
        /// The order of these calls fixes the order of Relays. ReadData and WriteData pair that
        /// order index by index with the XML elements they send.
        /// </summary>
        protected virtual void InitRelays()
        {
            AddRelayByNumber("5.00");
            AddRelayByNumber("5.01");
            AddRelayByNumber("5.02");
            AddRelayByNumber("5.03");

            if (isDev3)
            {
                AddRelayByNumber("5.04");
                AddRelayByNumber("5.05");
                AddRelayByNumber("5.06");
                AddRelayByNumber("5.07");
                AddRelayByNumber("5.09");
            }

            // The plot model is never added to Relays. It gets curve settings only when the
            // settings XML has item 5.31; otherwise UpdatePoints and the curve register reads and
            // writes skip it.
            PlotRelay = new RelayModel1();
            if (cfg.settings.SelectSingleNode("//item[@number='5.31']") != null)
                PlotRelay.ExtendedSettings = new RelaySettings1 { Points = new ObservableCollection<DataPoint>() };
            
            AddRelayByNumber("6.21");
            AddRelayByNumber("6.22");
            if (isDev3)
            {
                AddRelayByNumber("6.23");
                AddRelayByNumber("6.24");
            }
        }

        protected override bool UpdateTick(CancellationToken token)
        {
            // Points is an ObservableCollection, so it is rebuilt through the UI thread; the
            // register poll that follows runs on the calling thread.
            uiThread?.Invoke(UpdatePoints);
            return UpdateRelaysState(token);
        }

        /// <summary>
        /// Rebuilds the two-point line from the current curve values. If ExtendedSettings is null,
        /// each Add is skipped before its arguments are evaluated, so settings is never
        /// dereferenced.
        /// </summary>
        private void UpdatePoints()
        {
            PlotRelay?.ExtendedSettings?.Points.Clear();
            var settings = PlotRelay?.ExtendedSettings;
            PlotRelay?.ExtendedSettings?.Points.Add(new DataPoint(settings.Frequency1, settings.Setup1));
            PlotRelay?.ExtendedSettings?.Points.Add(new DataPoint(settings.Frequency2, settings.Setup2));
        }

        /// <summary>
        /// Returns true only after both registers are read and applied. It returns false for an
        /// undefined setup, when no feeder opens, or when the read is cancelled or fails.
        /// </summary>
        protected virtual bool UpdateRelaysState(CancellationToken token)
        {
            var res = false;
            if (SetupNumber == SetupN.Undefined)
                return res;
            df = cfg.OpenFeeder();
            if (df != null)
                try
                {
                    token.ThrowIfCancellationRequested();
                    token.ThrowIfCancellationRequested();
                    var regRelayStates = df.ReadUInt16(0x210E, 0);
                    var regMfrRelayStates = df.ReadUInt16(0x210F, 0);
                    // On usual little-endian platforms, bit i of the BitArray is bit i of the
                    // register. For example, 0x0005 turns on 5.00 and 5.02 and turns off every
                    // other row in the 5.xx group.
                    var relayStates = new BitArray(BitConverter.GetBytes(regRelayStates));
                    var mfrrelayStates = new BitArray(BitConverter.GetBytes(regMfrRelayStates));
                    // Formats 5.00 through 5.09 and 6.21 through 6.24. Bits whose number has no
                    // row are dropped by SetRelayState.
                    for (var i = 0; i <= 9; ++i) SetRelayState($"5.{i:00}", relayStates[i]);
                    for (var i = 0; i <= 3; ++i) SetRelayState($"6.{21 + i}", mfrrelayStates[i]);

                    res = true;
                }
                catch (OperationCanceledException)
                {
                    df.Uninit();
                }
                catch (Exception ex)
                {
                    // Any other failure is shown in a message box, once on each tick where it
                    // happens.
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {
                    df?.Uninit();
                }

            return res;
        }

        protected void AddToRelays(IList<RelayModel1> relays, XmlElement item, bool extended = false)
        {
            if (item == null)
                return;
            // The title is the name attribute with a fixed digital-input suffix removed; Items
            // comes from GetItemValues1 on the same element.
            var model = new RelayModel1
            {
                XmlElement = item,
                Items = GetItemValues1(item),
                Title = item.GetAttribute("name").Replace(", цифровой вход", "")
            };
            // An extended row also gets an empty Points list and becomes PlotRelay.
            if (extended)
            {
                model.ExtendedSettings = new RelaySettings1 { Points = new ObservableCollection<DataPoint>() };
                PlotRelay = model;
            }

            Relays.Add(model);
        }

        /// <summary>
        /// Reads each row's value for the given setup, then the curve registers. An undefined setup
        /// returns before UpdaterStart, which leaves polling stopped.
        /// </summary>
        public async Task ReadData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            UpdaterStop();

            SetupNumber = setupNumber;
            if (SetupNumber == SetupN.Undefined)
            {
                return;
            }

            df = cfg.OpenFeeder();

            if (df != null)
                try
                {
                    var xmlArray = new List<XmlElement>();
                    foreach (var relay in Relays)
                        xmlArray.Add(relay.XmlElement);
                    // The last flag is true for setup 1. After the read, each value is taken from
                    // the attribute read for setup 1 and read1 otherwise.
                    df.ReadXmlData(xmlArray.ToArray(), progress, setupNumber == SetupN.Setup1, token);

                    var suffix = setupNumber == SetupN.Setup1 ? "read" : "read1";

                    for (var i = 0; i < xmlArray.Count; ++i)
                    {
                        // Relays[i] and xmlArray[i] are the same item because xmlArray was built
                        // from Relays in order. A missing or unparsable attribute gives 0, and a
                        // value with no matching item leaves SelectedItem null.
                        int.TryParse(Relays[i].XmlElement.GetAttribute(suffix), out var realValue);
                        Relays[i].SelectedItem = Relays[i].Items.FirstOrDefault(x => x.Value == realValue);
                    }

                    if (PlotRelay?.ExtendedSettings != null)
                    {
                        // Registers hold hundredths, so a raw 5000 becomes 50.00.
                        PlotRelay.ExtendedSettings.Frequency1 = df.ReadUInt16(0x051F, 0) * 0.01;
                        PlotRelay.ExtendedSettings.Frequency2 = df.ReadUInt16(0x0521, 0) * 0.01;
                        PlotRelay.ExtendedSettings.Setup1 = df.ReadUInt16(0x0520, 0) * 0.01;
                        PlotRelay.ExtendedSettings.Setup2 = df.ReadUInt16(0x0522, 0) * 0.01;
                    }
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {
                    df?.Uninit();
                }


            // Also runs after an error, so polling resumes whatever the outcome.
            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Writes each row's selection for the given setup, then the curve registers. As in
        /// ReadData, an undefined setup leaves polling stopped.
        /// </summary>
        public async Task WriteData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            UpdaterStop();

            SetupNumber = setupNumber;
            if (SetupNumber == SetupN.Undefined)
            {
                return;
            }

            df = cfg.OpenFeeder();

            if (df != null)
                try
                {
                    // When CheckAndHandleRunningState returns true, nothing is written, and the
                    // finally block still releases the feeder.
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, df))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    var xmlArray = new List<XmlElement>();
                    foreach (var relay in Relays)
                        xmlArray.Add(relay.XmlElement);

                    progress.Report(1);
                    // Reads the current values first, so each element holds the device's data
                    // before the chosen values replace the attribute for this setup.
                    df.ReadXmlData(xmlArray.ToArray(), token, setupNumber == SetupN.Setup1);

                    var suffix = setupNumber == SetupN.Setup1 ? "read" : "read1";

                    for (var i = 0; i < xmlArray.Count; ++i)
                        xmlArray[i].SetAttribute(suffix, Relays[i].SelectedItem?.Value.ToString());

                    // This write gets a new CancellationToken, so token does not stop it.
                    df.WriteXmlData(xmlArray.ToArray(), new CancellationToken(), progress,
                        setupNumber == SetupN.Setup1);


                    if (PlotRelay?.ExtendedSettings != null)
                    {
                        // Values are divided by 0.01 and rounded, so 50.004 becomes 5000. A ushort
                        // register spans 0 to 655.35 in these units.
                        df.WriteUInt16(0x051F, (ushort) Math.Round(PlotRelay.ExtendedSettings.Frequency1 / 0.01), 0);
                        df.WriteUInt16(0x0521, (ushort) Math.Round(PlotRelay.ExtendedSettings.Frequency2 / 0.01), 0);
                        df.WriteUInt16(0x0520, (ushort) Math.Round(PlotRelay.ExtendedSettings.Setup1 / 0.01), 0);
                        df.WriteUInt16(0x0522, (ushort) Math.Round(PlotRelay.ExtendedSettings.Setup2 / 0.01), 0);
                    }

                    await Task.Delay(100);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {
                    df?.Uninit();
                }


            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Writes the selection of one relay (setup 1).
        /// </summary>
        public void WriteData(RelayModel1 relay)
        {
            UpdaterStop();
            SetupNumber = SetupN.Setup1;
            df = cfg.OpenFeeder();
            if (df != null)
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, df))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }
                    // With no selection, an empty string is stored. Only this one element is sent,
                    // for setup 1, with a new Progress<int> that no caller sees.
                    relay.XmlElement.SetAttribute("read", relay.SelectedItem?.Value.ToString() ?? "");
                    df.WriteXmlData(new[] { relay.XmlElement }, default(CancellationToken), new Progress<int>(), true);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {
                    df?.Uninit();
                }
            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Writes the pulse-input line (5.31–5.34) to its registers, as WriteData does.
        /// </summary>
        public async Task WriteExtendedSettings()
        {
            UpdaterStop();
            SetupNumber = SetupN.Setup1;
            df = cfg.OpenFeeder();
            if (df != null)
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, df))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }
                    // Without curve settings, this method still opens the feeder and runs the
                    // running-state check, but it writes nothing.
                    if (PlotRelay?.ExtendedSettings != null)
                    {
                        df.WriteUInt16(0x051F, (ushort) Math.Round(PlotRelay.ExtendedSettings.Frequency1 / 0.01), 0);
                        df.WriteUInt16(0x0521, (ushort) Math.Round(PlotRelay.ExtendedSettings.Frequency2 / 0.01), 0);
                        df.WriteUInt16(0x0520, (ushort) Math.Round(PlotRelay.ExtendedSettings.Setup1 / 0.01), 0);
                        df.WriteUInt16(0x0522, (ushort) Math.Round(PlotRelay.ExtendedSettings.Setup2 / 0.01), 0);
                    }
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {
                    df?.Uninit();
                }
            UpdaterStart(UpdateTime);
        }
    }
}
