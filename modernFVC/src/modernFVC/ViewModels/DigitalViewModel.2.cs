/*
 * Reads and writes the relay output settings of a device for one setup, and polls the live relay
 * states for display. DigitalViewModel builds one RelayModel per relay item found in the device
 * settings XML. Its periodic tick redraws the plot points and reads status registers into each
 * relay's State. ReadData and WriteData stop that polling, move values between the device and each
 * relay's SelectedItem through the relay XML elements, and then restart it. DigitalViewModel3
 * keeps the same flow but uses a different relay list and a different status bit layout.
 */
using Configurator;
using Jalmenex.Base;
using OxyPlot;
using OxyPlot.Wpf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using Configurator.Interfaces;
using LineSeries = OxyPlot.Series.LineSeries;
using modernFVC.Views;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// The order of Relays matters: UpdateRelaysState addresses relays by position, and the
    /// read/write loops pair Relays[i] with the i-th element passed to the feeder.
    /// </summary>
    public class DigitalViewModel : BaseViewModel
    {
        public ObservableCollection<RelayModel> Relays { get; } = new ObservableCollection<RelayModel>();
        /// <summary>
        /// Device whose settings XML supplies the relay items and whose OpenFeeder gives the
        /// connection used by every read and write here.
        /// </summary>
        protected Device cfg;
        /// <summary>
        /// Feeder opened by the most recent polling tick; read, write and UpdateData use their own
        /// local feeder instead.
        /// </summary>
        protected DataFeeder df;
        protected Task task;
        /// <summary>
        /// The one relay created with extended settings. Only the 5-15 item in the base InitRelays
        /// sets it, so it stays null in DigitalViewModel3 and the plot code is skipped there.
        /// </summary>
        RelayModel PlotRelay;

        public DigitalViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            // Runs during construction, so an override in a subclass builds the list before that
            // subclass's constructor body runs.
            InitRelays();
        }

        /// <summary>
        /// Looks up each relay item by its number attribute with an XPath search over the whole
        /// settings document. AddToRelays drops items that are not found, which shifts the
        /// positions of the relays after them.
        /// </summary>
        protected virtual void InitRelays()
        {
            // выход реле 01
            var xmlItem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-10']");
            AddToRelays(Relays, xmlItem);

            // выход реле 02
            xmlItem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-11']");
            AddToRelays(Relays, xmlItem);

            // выход реле 03
            xmlItem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-12']");
            AddToRelays(Relays, xmlItem);

            // выход реле 04
            xmlItem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-13']");
            AddToRelays(Relays, xmlItem);

            // выход реле 05
            xmlItem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-15']");
            // Only this relay gets extended settings, which makes it the PlotRelay.
            AddToRelays(Relays, xmlItem, true);

            // выход реле 06
            xmlItem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-40']");
            AddToRelays(Relays, xmlItem);
        }

        /// <summary>
        /// Called by the base updater on each timer tick. The plot refresh is sent to the UI
        /// thread, then the device is polled. The returned flag is false when no setup is selected,
        /// the feeder could not be opened, or the poll was cancelled or failed.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            uiThread?.Invoke(UpdatePoints);
            return UpdateRelaysState(token);
        }

        /// <summary>
        /// Rebuilds the two-point curve (Frequency1, Setup1) and (Frequency2, Setup2) from the
        /// values loaded by ReadData or UpdateData. Clearing first keeps the curve at exactly two
        /// points.
        /// </summary>
        void UpdatePoints()
        {
            PlotRelay?.ExtendedSettings?.Points.Clear();
            var relaySettings = PlotRelay?.ExtendedSettings;
            // When PlotRelay or its settings are null, the null-conditional skips the whole call,
            // so relaySettings is never dereferenced.
            PlotRelay?.ExtendedSettings?.Points.Add(new DataPoint(relaySettings.Frequency1, relaySettings.Setup1));
            PlotRelay?.ExtendedSettings?.Points.Add(new DataPoint(relaySettings.Frequency2, relaySettings.Setup2));
        }

        protected virtual bool UpdateRelaysState(CancellationToken token)
        {
            bool ret = false;

            // No device access happens until a setup has been chosen, for example by ReadData or
            // WriteData.
            if (SetupNumber == SetupN.None) return ret;

            var result = cfg.OpenFeeder(null);
            if (result.IsError) return false;
            df = result.Data;
            if(df != null)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    // Selects the setup on the device before reading, so the registers below refer
                    // to that setup.
                    df.SetChangeingSetup(SetupNumber);
                    token.ThrowIfCancellationRequested();

                    // The 16-bit register is widened to 32 bits and split into bytes. On a
                    // little-endian machine, BitArray index n is then bit n of the register value.
                    // Here bits 12, 8, 4 and 0 feed relays 1, 2, 3 and 5.
                    BitArray bitArray = new BitArray(BitConverter.GetBytes((UInt32)df.ReadUInt16(16599, 0)));
                    Relays.ElementAt(0).State = bitArray[12];
                    Relays.ElementAt(1).State = bitArray[8];
                    Relays.ElementAt(2).State = bitArray[4];
                    // Relay 4 comes from its own byte register and is on only when that byte
                    // equals 1, not for any other non-zero value.
                    Relays.ElementAt(3).State = df.ReadByte(16609, 0) == 1;
                    token.ThrowIfCancellationRequested();

                    Relays.ElementAt(4).State = bitArray[0];
                    token.ThrowIfCancellationRequested();

                    // Relay 6 is likewise on only when the 16-bit register reads exactly 1.
                    Relays.ElementAt(5).State = df.ReadInt16(16709, 0) == 1;
                    token.ThrowIfCancellationRequested();

                    ret = true;
                }
                catch (OperationCanceledException)
                {
                    // ignore this exception
                    df.Uninit();
                    return ret;
                }
                catch (Exception e)
                {
                    // Any other device or index error is shown to the user, and the method falls
                    // through to release the feeder and return false.
                    MessageWindow.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                df?.Uninit();
            }
            
            return ret;
        }

        /// <summary>
        /// Creates a relay from a settings item. Its choices come from GetItemValues1, and its
        /// title is the item's name with the ", цифровой вход" suffix removed. A null item adds
        /// nothing. The new relay is appended to the Relays property.
        /// </summary>
        protected void AddToRelays(IList<RelayModel> relays, XmlElement item, bool extended = false)
        {
            if (item != null)
            {
                var relay = new RelayModel
                {
                    XmlElement = item,
                    Items = GetItemValues1(item),
                    Title = item.GetAttribute("name").Replace(", цифровой вход", "")
                };

                if (extended)
                {
                    // Extended relays get an empty point collection; UpdatePoints fills it on the
                    // next tick.
                    relay.ExtendedSettings = new RelaySettings
                    {
                        Points = new ObservableCollection<DataPoint>()
                    };
                    PlotRelay = relay;
                }
                Relays.Add(relay);
            }
        }

        /// <summary>
        /// Refreshes each relay's selection from the XML attribute that a previous read stored, and
        /// reloads the plot parameters from the device. The check uses the SetupNumber property,
        /// while setupNumber only chooses the attribute.
        /// </summary>
        public void UpdateData(XmlElement[] listElements, SetupN setupNumber)
        {
            if (SetupNumber == SetupN.None) return;

            var result = cfg.OpenFeeder(null);
            if (result.IsError) return;
            var df = result.Data;
            if(df != null)
            {
                try
                {
                    // Setup1 values are kept in the "read" attribute and the other setup in
                    // "read1". The same choice is made in ReadData and WriteData.
                    var listToWrite = setupNumber == SetupN.Setup1 ? "read" : "read1";
                    for (var i = 0; i < listElements.Length; i++)
                    {
                        // If the attribute is missing or not a number, realValue stays 0. The
                        // selection then becomes the item whose Value is 0, or null if there is
                        // none.
                        int.TryParse(Relays[i].XmlElement.GetAttribute(listToWrite), out var realValue);
                        Relays[i].SelectedItem = Relays[i].Items.FirstOrDefault(x => x.Value == realValue);
                    }
                    if (PlotRelay?.ExtendedSettings != null)
                    {
                        PlotRelay.ExtendedSettings.Frequency1 = df.ReadUInt16(5549, 0);
                        PlotRelay.ExtendedSettings.Frequency2 = df.ReadUInt16(5559, 0);
                        // Setup points are stored as integers in thousandths. For example, a raw
                        // 12500 becomes 12.5. WriteData applies the reverse scaling.
                        PlotRelay.ExtendedSettings.Setup1 = df.ReadInt32(5569, 0) * 0.001;
                        PlotRelay.ExtendedSettings.Setup2 = df.ReadInt32(5579, 0) * 0.001;
                    }
                }
                catch (Exception e)
                {
                    MessageWindow.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                df.Uninit();
            }
        }

        /// <summary>
        /// Polling is stopped first so that the timer does not use the device while the bulk read
        /// runs. It is restarted at the end, and also when the feeder cannot be opened. Choosing
        /// SetupN.None returns early and leaves polling stopped.
        /// </summary>
        public async Task ReadData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            if (SetupNumber == SetupN.None) return;

            var result = cfg.OpenFeeder(null);
            if (result.IsError) { UpdaterStart(UpdateTime); return; }
            var df = result.Data;
            if(df != null)
            {
                try
                {
                    df.SetChangeingSetup(SetupNumber);
                    var elms = new List<XmlElement>();
                    foreach (var replayModel in Relays)
                    {
                        elms.Add(replayModel.XmlElement);
                    }
                    // The feeder fills the relay XML elements with device values for the chosen
                    // setup and reports progress. The loop below then maps those values onto
                    // SelectedItem.
                    df.ReadXmlData(elms.ToArray(), progress, setupNumber == SetupN.Setup1, token);
                    var listToWrite = setupNumber == SetupN.Setup1 ? "read" : "read1";
                    for (var i = 0; i < elms.Count; i++)
                    {
                        int.TryParse(Relays[i].XmlElement.GetAttribute(listToWrite), out var realValue);
                        Relays[i].SelectedItem = Relays[i].Items.FirstOrDefault(x => x.Value == realValue);
                    }
                    if(PlotRelay?.ExtendedSettings!=null)
                    {
                        PlotRelay.ExtendedSettings.Frequency1 = df.ReadUInt16(5549, 0);
                        PlotRelay.ExtendedSettings.Frequency2 = df.ReadUInt16(5559, 0);
                        PlotRelay.ExtendedSettings.Setup1 = df.ReadInt32(5569, 0) * 0.001;
                        PlotRelay.ExtendedSettings.Setup2 = df.ReadInt32(5579, 0) * 0.001;
                    }
                }
                catch (Exception e)
                {
                    MessageWindow.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                df?.Uninit();
            }
            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Writes the relay selections and plot parameters to the device for the chosen setup.
        /// Polling is paused in the same way as in ReadData.
        /// </summary>
        public async Task WriteData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            if (SetupNumber == SetupN.None) return;
            var result = cfg.OpenFeeder(null);
            if (result.IsError) { UpdaterStart(UpdateTime); return; }
            var df = result.Data;
            if(df != null)
            {
                try
                {
                    df.SetChangeingSetup(SetupNumber);
                    var elms = new List<XmlElement>();
                    foreach (var replayModel in Relays)
                    {
                        elms.Add(replayModel.XmlElement);
                    }
                    // progress must be non-null here, because it is reported before the first
                    // device access.
                    progress.Report(1);
                    // The current values are read into the XML elements first. The selected values
                    // then overwrite only the matching read/read1 attribute, and the whole element
                    // set is written back.
                    df.ReadXmlData(elms.ToArray(), token, setupNumber == SetupN.Setup1);
                    var listToWrite = setupNumber == SetupN.Setup1 ? "read" : "read1";
                    for (var i = 0; i < elms.Count; i++)
                    {
                        Relays[i].XmlElement.SetAttribute(listToWrite, Relays[i].SelectedItem?.Value.ToString());
                    }
                    // The setup is selected again right before writing, after the read above.
                    df.SetChangeingSetup(SetupNumber);
                    // The write uses a fresh token, so the caller's token cannot cancel it once it
                    // has started.
                    df.WriteXmlData(elms.ToArray(), new CancellationToken(), progress, setupNumber == SetupN.Setup1);

                    //записываем параметры графика
                    if (PlotRelay?.ExtendedSettings != null)
                    {
                        df.WriteUInt16(5549, (ushort)PlotRelay.ExtendedSettings.Frequency1, 0);
                        df.WriteUInt16(5559, (ushort)PlotRelay.ExtendedSettings.Frequency2, 0);
                        // Inverse of the read scaling, rounded to the nearest thousandth. For
                        // example, 12.5 becomes 12500. Frequencies are cast directly to ushort.
                        df.WriteInt32(5569, (int)Math.Round(PlotRelay.ExtendedSettings.Setup1 / 0.001), 0);
                        df.WriteInt32(5579, (int)Math.Round(PlotRelay.ExtendedSettings.Setup2 / 0.001), 0);
                    }
                    await Task.Delay(100);
                }
                catch (Exception e)
                {
                    MessageWindow.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                df?.Uninit();
            }
            UpdaterStart(UpdateTime);
        }
    }

    /// <summary>
    /// Bindable state for one relay: its settings XML element, the selectable values with the
    /// current choice, the live on/off State, and optional plot settings. Each setter raises
    /// PropertyChanged only when the value actually changes.
    /// </summary>
    public class RelayModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Created without a UI thread.
        /// </summary>
        public RelayModel() : base(null)
        {
        }

        private string title;

        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal)) return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private XmlElement xmlElement;

        public XmlElement XmlElement
        {
            get => xmlElement;
            set
            {
                if (Equals(xmlElement, value)) return;
                xmlElement = value;
                OnPropertyChanged(nameof(XmlElement));
            }
        }

        private bool state;

        public bool State
        {
            get => state;
            set
            {
                if (state == value) return;
                state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        private ItemValue[] items;

        public ItemValue[] Items
        {
            get => items;
            set
            {
                if (Equals(items, value)) return;
                items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        private ItemValue selectedItem;

        public ItemValue SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value)) return;
                selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        private RelaySettings extendedSettings;

        public RelaySettings ExtendedSettings
        {
            get => extendedSettings;
            set
            {
                if (Equals(extendedSettings, value)) return;
                extendedSettings = value;
                OnPropertyChanged(nameof(ExtendedSettings));
            }
        }
    }

    /// <summary>
    /// One selectable option. Value is matched against the integer stored in the relay's XML
    /// attribute, and Text is shown to the user.
    /// </summary>
    public class ItemValue
    {
        public int Value { get; set; }
        public string Text { get; set; }
    }
    
    /// <summary>
    /// Variant with a faster 500 ms poll and a different register layout. Outputs 5 and 6 come from
    /// one combined register.
    /// </summary>
    public class DigitalViewModel3 : DigitalViewModel
    {
        public DigitalViewModel3(Device cfg, UiThread uiThread) : base(cfg, uiThread)
        {
            // timer belongs to the base class; it is already set up when this constructor body
            // runs.
            timer.Interval = TimeSpan.FromMilliseconds(500);
        }

        protected override void InitRelays()
        {
            // выход реле 01
            var xmlItem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-10']");
            AddToRelays(Relays, xmlItem);

            // выход реле 02
            xmlItem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-11']");
            AddToRelays(Relays, xmlItem);

            // выход реле 03
            xmlItem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-12']");
            AddToRelays(Relays, xmlItem);

            // выход реле 04
            xmlItem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-13']");
            AddToRelays(Relays, xmlItem);

            // выход реле 05
            xmlItem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-15']");
            // Unlike the base list, this relay has no extended settings, so no plot curve exists
            // in this variant.
            AddToRelays(Relays, xmlItem);

            // выход реле 06
            var myXmlNodeList = cfg.settings.SelectNodes("//item[@number='5-40']");
            xmlItem = (XmlElement)myXmlNodeList?[0];
            AddToRelays(Relays, xmlItem);
            xmlItem = (XmlElement)myXmlNodeList?[1];
            AddToRelays(Relays, xmlItem);
        }

        protected override bool UpdateRelaysState(CancellationToken token)
        {
            bool ret = false;

            if (SetupNumber == SetupN.None) return ret;

            var result = cfg.OpenFeeder(null);
            if (result.IsError) return false;
            df = result.Data;
            if(df != null)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    df.SetChangeingSetup(SetupNumber);
                    token.ThrowIfCancellationRequested();

                    BitArray bitArray = new BitArray(BitConverter.GetBytes((UInt32)df.ReadUInt16(16599, 0)));
                    // Here bits 5, 4, 3 and 2 of the status register map to relays 1 to 4.
                    Relays.ElementAt(0).State = bitArray[5];
                    Relays.ElementAt(1).State = bitArray[4];
                    Relays.ElementAt(2).State = bitArray[3];
                    Relays.ElementAt(3).State = bitArray[2];
                    token.ThrowIfCancellationRequested();

                    // The register holds a combination of 16 and 8: 16 turns relay 5 on, 8 turns
                    // relay 6 on, and 24 (16 + 8) turns both on. Any other value, such as 0,
                    // leaves both off.
                    var kz = df.ReadInt16(16709, 0);
                    Relays.ElementAt(4).State = kz == 16 || kz == 24;
                    Relays.ElementAt(5).State = kz == 8 || kz == 24;

                    ret = true;
                }
                catch (OperationCanceledException)
                {
                    // ignore this exception
                    df.Uninit();
                }
                catch (Exception e)
                {
                    MessageWindow.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                df?.Uninit();
            }

            return ret;
        }
    }
}
