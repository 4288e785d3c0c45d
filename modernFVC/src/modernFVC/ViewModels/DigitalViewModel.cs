/*
 * Shows a drive's digital inputs as RelayModel rows built from items in the device settings XML,
 * and keeps their live on/off state and configured function in step with the drive. The
 * constructor calls InitRelays, which fills Relays in a fixed order, and UpdateRelaysState later
 * maps register bits onto Relays by position, so that order ties the two together. ReadData and
 * WriteData stop the updater, set SetupNumber, exchange values through a DataFeeder opened from
 * the device, then restart the updater. After that, each UpdateTick refreshes the plot points and
 * the input states for that setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Configurator;
using modernFVC.Views;
using OxyPlot;

namespace modernFVC.ViewModels
{
    public class DigitalViewModel : BaseViewModel
    {
        /// <summary>
        /// Device whose settings XML supplies the relay items and which opens the feeder for every
        /// exchange with the drive.
        /// </summary>
        protected Device cfg;
        public ObservableCollection<RelayModel> Relays { get; } = new ObservableCollection<RelayModel>();
        /// <summary>
        /// Holds the feeder from the latest cfg.OpenFeeder call; each method reassigns it and
        /// releases it with Uninit in its finally block, so no feeder stays open between calls.
        /// </summary>
        protected DataFeeder df;
        protected Task task;
        /// <summary>
        /// The relay added with extended set to true, or null if there is none; the plot and the
        /// reads and writes at 5549 to 5579 are skipped while it is null.
        /// </summary>
        private RelayModel? PlotRelay;


        /// <summary>
        /// InitRelays is virtual, so a derived override runs here, before the derived constructor's
        /// own body.
        /// </summary>
        public DigitalViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            InitRelays();
        }

        /// <summary>
        /// Adds six inputs in this order: 5-10, 5-11, 5-12, 5-13, 5-15 with extended settings (so
        /// it becomes PlotRelay) and 5-40. An item missing from the settings is skipped, which
        /// moves every later relay down one index and shifts the state mapping in
        /// UpdateRelaysState.
        /// </summary>
        protected virtual void InitRelays()
        {
            var item = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-10']");
            AddToRelays(Relays, item);
            item = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-11']");
            AddToRelays(Relays, item);
            item = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-12']");
            AddToRelays(Relays, item);
            item = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-13']");
            AddToRelays(Relays, item);
            item = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-15']");
            AddToRelays(Relays, item,true);
            item = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-40']");
            AddToRelays(Relays, item);
        }

        /// <summary>
        /// Rebuilds the plot points through uiThread when one is set, then polls the input states
        /// and returns whether that poll succeeded.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            uiThread?.Invoke(UpdatePoints);
            return UpdateRelaysState(token);
        }

        /// <summary>
        /// Replaces the points with (Frequency1, Setup1) and (Frequency2, Setup2), so the plot
        /// shows one segment between the two characteristic points; with Frequency1 50 and Setup1
        /// 1.5 the first point is (50, 1.5).
        /// </summary>
        private void UpdatePoints()
        {
            PlotRelay?.ExtendedSettings?.Points.Clear();
            var settings = PlotRelay?.ExtendedSettings;
            PlotRelay?.ExtendedSettings?.Points.Add(new DataPoint(settings.Frequency1, settings.Setup1));
            PlotRelay?.ExtendedSettings?.Points.Add(new DataPoint(settings.Frequency2, settings.Setup2));
        }

        /// <summary>
        /// Returns true only when every read finished; it returns false without touching the drive
        /// while SetupNumber is Undefined, when no feeder opens, after a cancellation, or after an
        /// error.
        /// </summary>
        protected virtual bool UpdateRelaysState(CancellationToken token)
        {
            var success = false;
            if (SetupNumber == SetupN.Undefined) return success;
            df = cfg.OpenFeeder();
            if (df != null)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    df.SetChangeingSetup(SetupNumber);
                    token.ThrowIfCancellationRequested();
                    // The 16-bit word becomes two bytes and then 16 flags, index 0 being its
                    // lowest bit on a little-endian machine. For 4113 (0x1011) bits 12, 4 and 0
                    // are set, so relays 0 and 2 turn on and relay 1 turns off.
                    var bits = new BitArray(BitConverter.GetBytes(df.ReadUInt16(16599)));
                    Relays.ElementAt(0).State = bits[12];
                    Relays.ElementAt(1).State = bits[8];
                    Relays.ElementAt(2).State = bits[4];
                    // Relay 3 is on only when this byte is exactly 1; any other value turns it
                    // off.
                    Relays.ElementAt(3).State = df.ReadByte(16609) == 1;
                    token.ThrowIfCancellationRequested();
                    Relays.ElementAt(4).State = bits[0];
                    token.ThrowIfCancellationRequested();
                    // As with relay 3, only a value of exactly 1 means on; 2 or -1 read as off.
                    Relays.ElementAt(5).State = df.ReadInt16(16709) == 1;
                    token.ThrowIfCancellationRequested();
                    success = true;
                }
                catch (OperationCanceledException) { df.Uninit();
                }
                catch (Exception ex)
                {
                    // Errors other than cancellation are shown in a message box and the method
                    // returns false.
                    MessageWindow.Show(ex.Message, "Ошибка");
                }
                finally
                {
                    // Releases the feeder on every path out of the try.
                    df?.Uninit();
                }
            }
            return success;
        }

        /// <summary>
        /// Builds a row from a settings item: Items holds its selectable values and Title is the
        /// name attribute with a fixed suffix removed. A null item adds nothing.
        /// </summary>
        protected void AddToRelays(IList<RelayModel> relays, XmlElement item, bool extended=false)
        {
            if (item == null) return;
            var model = new RelayModel()
            {
                XmlElement = item, 
                Items = GetItemValues1(item),
                Title = item.GetAttribute("name").Replace(", цифровой вход", ""),
            };

            if (extended)
            {
                model.ExtendedSettings = new RelaySettings()
                {
                    Points = new ObservableCollection<DataPoint>(),
                };
                // Only one plotted relay is kept, so a later extended relay would replace this
                // one.
                PlotRelay = model;
            }
            Relays.Add(model);
        }
        

        /// <summary>
        /// Sets each relay's selection from the value stored in its XML item and refreshes
        /// PlotRelay's pairs from the drive. listElements.Length sets how many relays, from index
        /// 0, are updated, so it must not exceed Relays.Count.
        /// </summary>
        public void UpdateData(XmlElement[] listElements, SetupN setupNumber)
        {
            if (SetupNumber == SetupN.Undefined) return;
            df = cfg.OpenFeeder();
            if (df != null)
            {
                try
                {
                    // Setup 1 values live in the read attribute and every other setup's values in
                    // read1.
                    var code = setupNumber == SetupN.Setup1 ? "read" : "read1";
                    for (int i = 0; i < listElements.Length; i++)
                    {
                        // A missing or non-numeric attribute parses to 0, and a value that matches
                        // no item leaves SelectedItem null.
                        int.TryParse(Relays[i].XmlElement.GetAttribute(code), out var realValue);
                        var relay = Relays[i];
                        relay.SelectedItem = relay.Items.FirstOrDefault(x => x.Value == realValue);
                    }

                    if (PlotRelay?.ExtendedSettings != null)
                    {
                        PlotRelay.ExtendedSettings.Frequency1 = df.ReadUInt16(5549);
                        PlotRelay.ExtendedSettings.Frequency2 = df.ReadUInt16(5559);
                        // The drive holds setup values in thousandths, so 1500 read here becomes
                        // 1.5.
                        PlotRelay.ExtendedSettings.Setup1 = df.ReadInt32(5569) * 0.001;
                        PlotRelay.ExtendedSettings.Setup2 = df.ReadInt32(5579) * 0.001;
                    }
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка");
                }
                finally
                {
                    df.Uninit();
                }
            }
        }

        /// <summary>
        /// Reads the relay items for the given setup with progress and cancellation, then updates
        /// selections and PlotRelay's pairs. Polling is stopped first and restarted at the end,
        /// also after a reported error. An Undefined setup returns early and leaves the updater
        /// stopped.
        /// </summary>
        public async Task ReadData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            if (SetupNumber == SetupN.Undefined) return;
            df = cfg.OpenFeeder();
            if (df != null)
            {
                try
                {
                    // Selects which setup the following reads address.
                    df.SetChangeingSetup(SetupNumber);
                    // Elements are collected in Relays order, so index i in list matches Relays[i]
                    // in the loop below.
                    var list = new List<XmlElement>();
                    foreach (var relay in Relays)
                    {
                        list.Add(relay.XmlElement);
                    }
                    df.ReadXmlData(list.ToArray(), progress, setupNumber == SetupN.Setup1, token);
                    var code = setupNumber == SetupN.Setup1 ? "read" : "read1";
                    
                    for (int i = 0; i < list.Count; i++)
                    {
                        int.TryParse(Relays[i].XmlElement.GetAttribute(code), out var realValue);
                        var relay = Relays[i];
                        relay.SelectedItem = relay.Items.FirstOrDefault(x => x.Value == realValue);
                    }

                    if (PlotRelay?.ExtendedSettings != null)
                    {
                        // The pairs are read with the same scaling as in UpdateData.
                        PlotRelay.ExtendedSettings.Frequency1 = df.ReadUInt16(5549);
                        PlotRelay.ExtendedSettings.Frequency2 = df.ReadUInt16(5559);
                        PlotRelay.ExtendedSettings.Setup1 = df.ReadInt32(5569) * 0.001;
                        PlotRelay.ExtendedSettings.Setup2 = df.ReadInt32(5579) * 0.001;
                    }
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка");
                }
                finally
                {
                    df?.Uninit();
                }
            }
            // Reached after success or after a reported error, so polling resumes either way.
            UpdaterStart(UpdateTime);
        }
        
        /// <summary>
        /// Writes each relay's selected value and PlotRelay's pairs to the drive for the given
        /// setup. If the device helper reports a running state, nothing is written and polling
        /// resumes at once.
        /// </summary>
        public async Task WriteData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            if (SetupNumber == SetupN.Undefined) return;
            df = cfg.OpenFeeder();
            if (df != null)
            {
                try
                {
                    if (Views.m01.DeviceHelper.CheckAndHandleRunningState(cfg, df))
                    {
                        UpdaterStart(UpdateTime);
                        // Returning inside try still runs the finally block, so the feeder is
                        // released.
                        return;
                    }

                    df.SetChangeingSetup(SetupNumber);
                    var list = new List<XmlElement>();
                    foreach (var relay in Relays)
                    {
                        list.Add(relay.XmlElement);
                    }

                    // Progress starts at 1, and the same progress object is later handed to
                    // WriteXmlData.
                    progress.Report(1);
                    df.ReadXmlData(list.ToArray(), token, setupNumber == SetupN.Setup1, false);
                    var code = setupNumber == SetupN.Setup1 ? "read" : "read1";
                    for (int i = 0; i < list.Count; i++)
                    {
                        var relay = Relays[i];
                        var item = list[i];
                        // Stores the selected value in read or read1 by setup, passing null when a
                        // relay has no selection.
                        item.SetAttribute(code, relay.SelectedItem?.Value.ToString());
                    }

                    // Selects the setup again right before the write.
                    df.SetChangeingSetup(SetupNumber);
                    // The write gets a new token, so the caller's token cannot cancel it.
                    df.WriteXmlData(list.ToArray(), new CancellationToken(), progress, setupNumber == SetupN.Setup1);

                    if (PlotRelay?.ExtendedSettings != null)
                    {
                        df.WriteUInt16(5549, (ushort)PlotRelay.ExtendedSettings.Frequency1);
                        df.WriteUInt16(5559, (ushort)PlotRelay.ExtendedSettings.Frequency2);
                        // Frequencies are cast to ushort without range checks.
                        df.WriteInt32(5569, RelaySettings.ToRegister(PlotRelay.ExtendedSettings.Setup1));
                        df.WriteInt32(5579, RelaySettings.ToRegister(PlotRelay.ExtendedSettings.Setup2));
                    }

                    await Task.Delay(100);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка");
                }
                finally
                {
                    df?.Uninit();
                }
            }

            UpdaterStart(UpdateTime);
        }
    }

    /// <summary>
    /// Bindable row for one digital input, holding its XML settings item, its selectable values,
    /// the chosen value, its live State and, for the plotted input, extended settings. Each setter
    /// raises a change notification only when the value differs, comparing Title ordinally and the
    /// rest with Equals.
    /// </summary>
    public class RelayModel : BaseViewModel, System.ComponentModel.INotifyPropertyChanged
    {
        private string _title;
        private XmlElement _xmlElement;
        private bool _state;
        private ItemValue[] _items;
        private ItemValue _selectedItem;
        private RelaySettings? _extendedSettings;

        /// <summary>
        /// Created with a null UI thread passed to the base class.
        /// </summary>
        public RelayModel() : base(null)
        {
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                OnPropertyChanged();
            }
        }

        public XmlElement XmlElement
        {
            get => _xmlElement;
            set
            {
                if (Equals(_xmlElement, value))
                    return;
                _xmlElement = value;
                OnPropertyChanged();
            }
        }

        public bool State
        {
            get => _state;
            set
            {
                if (_state == value) return;
                _state = value;
                OnPropertyChanged();
            }
        }

        public ItemValue[] Items
        {
            get => _items;
            set
            {
                if (Equals(_items, value))
                    return;
                _items = value;
                OnPropertyChanged();
            }
        }

        public ItemValue SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        public RelaySettings? ExtendedSettings
        {
            get => _extendedSettings;
            set
            {
                if (Equals(_extendedSettings, value))
                    return;
                _extendedSettings = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// One selectable value of an input: Value is the number stored in the XML attribute and
    /// matched in ReadData and UpdateData, and Text is its label.
    /// </summary>
    public class ItemValue
    {
        public int Value { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Returning Text means any text rendering of the item shows its label.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }


    /// <summary>
    /// Two characteristic points for the plotted input. The frequencies are written to the drive as
    /// 16-bit values, and the setups are held in units but stored as thousandths through
    /// ToRegister. Points holds the line that UpdatePoints rebuilds.
    /// </summary>
    public class RelaySettings : System.ComponentModel.INotifyPropertyChanged
    {
        private int _frequency1;
        private int _frequency2;
        private double _setup1;
        private double _setup2;
        private ObservableCollection<DataPoint>? _points;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Frequency1
        {
            get => _frequency1;
            set
            {
                if (_frequency1 == value) return;
                _frequency1 = value;
                OnPropertyChanged();
            }
        }

        public int Frequency2
        {
            get => _frequency2;
            set
            {
                if (_frequency2 == value) return;
                _frequency2 = value;
                OnPropertyChanged();
            }
        }

        public double Setup1
        {
            get => _setup1;
            set
            {
                if (_setup1 == value) return;
                _setup1 = value;
                OnPropertyChanged();
            }
        }

        public double Setup2
        {
            get => _setup2;
            set
            {
                if (_setup2 == value) return;
                _setup2 = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<DataPoint>? Points
        {
            get => _points;
            set
            {
                if (Equals(_points, value))
                    return;
                _points = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises its own
        /// name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The drive keeps a setup value of the characteristic in thousandths, rounded: 1.5 is
        /// written as 1500 and 0.7 as 700.
        /// </summary>
        public static int ToRegister(double setup)
        {
            return (int)Math.Round(setup / 0.001);
        }
    }
}
