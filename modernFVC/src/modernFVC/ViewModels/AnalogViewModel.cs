/*
 * View model for an analog input/output page. It binds two input claims and one output claim to
 * `item` elements of the device settings XML. `ReadData` and `WriteData` pause polling, move the
 * values of every element through a feeder opened from the device, and then restart polling.
 * `UpdateTick` runs between those calls and refreshes only the actual-value elements. Values
 * travel as attributes named "read" or "read1", depending on `SetupNumber`. They are converted to
 * and from doubles with the invariant culture. `InputClaimModel` is the bindable holder for one
 * input's elements, numeric values and plot points.
 */
using Configurator;
using modernFVC.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.ComponentModel;
using System.Xml;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using OxyPlot;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// Holds the claim collections and the device they are bound to. It inherits the polling
    /// machinery (`UpdaterStart`, `UpdaterStop`, `UpdateTick`, `UpdateTime`, `SetupNumber`) from
    /// `BaseViewModel`.
    /// </summary>
    public class AnalogViewModel : BaseViewModel
    {
        private ObservableCollection<InputClaimModel> inputClaims;
        /// <summary>
        /// Replacing the collection raises a change for `UpdatePlot` as well as for `InputClaims`,
        /// so bindings re-read the command that rebuilds the plots.
        /// </summary>
        public ObservableCollection<InputClaimModel> InputClaims { get => inputClaims; set { if (Equals(inputClaims, value)) return; inputClaims = value; OnPropertyChanged("UpdatePlot"); OnPropertyChanged(); } }
        private ObservableCollection<OutputClaimModel> outputClaims;
        public ObservableCollection<OutputClaimModel> OutputClaims { get => outputClaims; set { if (Equals(outputClaims, value)) return; outputClaims = value; OnPropertyChanged(); } }

        /// <summary>
        /// Supplies both the settings document queried by the `Init` methods and the feeder used
        /// for every read and write. The claim elements are nodes of `cfg.settings`, so setting
        /// their attributes changes that shared document.
        /// </summary>
        protected Device cfg;
        /// <summary>
        /// `cfg` must be assigned before the `Init` calls, because both read `cfg.settings`.
        /// Overrides of the virtual `Init` methods run before any derived constructor body.
        /// </summary>
        public AnalogViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            Title = "AI/AO";
            this.cfg = cfg;
            InputClaims = InitInputClaims();
            OutputClaims = InitOutputClaims();
            // This interval is passed to `UpdaterStart` each time `ReadData` or `WriteData`
            // resumes polling.
            UpdateTime = TimeSpan.FromMilliseconds(1000);
        }

        /// <summary>
        /// Builds the input claims by looking up `item` elements by their `number` attribute. The
        /// `//` XPath finds the first match anywhere in the document. A missing node becomes null
        /// through `as`, is skipped when elements are collected, and reads back as 0.
        /// </summary>
        protected virtual ObservableCollection<InputClaimModel> InitInputClaims()
        {
            var claims = new ObservableCollection<InputClaimModel>();

            // The first claim has both current and voltage elements plus a mode element, so the
            // user can switch between the two signal types.
            var conf53 = new InputClaimModel
            {
                Title = "Клемма 53",
                CurrentEnable = true,
                VoltageEnable = true,
                ModeEl = cfg.settings.SelectSingleNode("//item[@number='6-19']") as XmlElement,
                CurrentMinEl = cfg.settings.SelectSingleNode("//item[@number='6-12']") as XmlElement,
                CurrentMaxEl = cfg.settings.SelectSingleNode("//item[@number='6-13']") as XmlElement,
                CurrentActualValueEl = cfg.settings.SelectSingleNode("//item[@number='16-63']") as XmlElement,
                VoltageMinEl = cfg.settings.SelectSingleNode("//item[@number='6-10']") as XmlElement,
                VoltageMaxEl = cfg.settings.SelectSingleNode("//item[@number='6-11']") as XmlElement,
                VoltageActualValueEl = cfg.settings.SelectSingleNode("//item[@number='16-62']") as XmlElement,
                SetupMinEl = cfg.settings.SelectSingleNode("//item[@number='6-14']") as XmlElement,
                SetupMaxEl = cfg.settings.SelectSingleNode("//item[@number='6-15']") as XmlElement
            };

            // The second claim is current only. Its voltage elements and `ModeEl` stay null.
            // `ReadData` therefore always selects current for it, and `WriteData` writes no
            // voltage or mode attributes for it.
            var conf60 = new InputClaimModel
            {
                Title = "Клемма 60",
                CurrentEnable = true,
                CurrentMinEl = cfg.settings.SelectSingleNode("//item[@number='6-22']") as XmlElement,
                CurrentMaxEl = cfg.settings.SelectSingleNode("//item[@number='6-23']") as XmlElement,
                CurrentActualValueEl = cfg.settings.SelectSingleNode("//item[@number='16-64']") as XmlElement,
                SetupMinEl = cfg.settings.SelectSingleNode("//item[@number='6-24']") as XmlElement,
                SetupMaxEl = cfg.settings.SelectSingleNode("//item[@number='6-25']") as XmlElement
            };

            // Insertion order sets both the display order and the order in which elements are
            // gathered for feeder reads.
            claims.Add(conf53);
            claims.Add(conf60);

            return claims;
        }

        /// <summary>
        /// Builds the single output claim. It has a mode element, an analog and a digital source
        /// element, a scale range and an actual-value element.
        /// </summary>
        protected virtual ObservableCollection<OutputClaimModel> InitOutputClaims()
        {
            var claims = new ObservableCollection<OutputClaimModel>();

            var conf42 = new OutputClaimModel
            {
                Title = "Клемма 42",
                ModeEl = cfg.settings.SelectSingleNode("//item[@number='6-90']") as XmlElement,
                AnalogSourceEl = cfg.settings.SelectSingleNode("//item[@number='6-91']") as XmlElement,
                DigitalSourceEl = cfg.settings.SelectSingleNode("//item[@number='6-92']") as XmlElement,
                ScaleMinEl = cfg.settings.SelectSingleNode("//item[@number='6-93']") as XmlElement,
                ScaleMaxEl = cfg.settings.SelectSingleNode("//item[@number='6-94']") as XmlElement,
                CurrentActualValueEl = cfg.settings.SelectSingleNode("//item[@number='16-65']") as XmlElement,
            };
            // `ReadData` searches these lists by `Value` to restore the selection, and `WriteData`
            // writes the selected entry's `Value` back.
            conf42.AnalogSource = GetItemValues1(conf42.AnalogSourceEl);
            conf42.DigitalSource = GetItemValues1(conf42.DigitalSourceEl);

            claims.Add(conf42);

            return claims;
        }

        /// <summary>
        /// Periodic poll for live values only. It collects the actual-value elements, reads them,
        /// and copies them into the claims. It returns false when there is no feeder or when any
        /// exception occurs; otherwise it returns the feeder's result.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            bool success = false;
            var feeder = cfg.OpenFeeder();
            // The first setup stores its values in the "read" attribute and any other setup in
            // "read1". The same choice appears in `ReadData` and `WriteData`.
            var tag = SetupNumber == SetupN.Setup1 ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    // собираем все элементы с фактическими значениями
                    var items = new List<XmlElement>();

                    // Only the two actual-value elements of each input are polled. The range and
                    // setup elements change only through `ReadData` and `WriteData`.
                    foreach (InputClaimModel claim in InputClaims)
                    {
                        if (claim.CurrentActualValueEl != null)
                            items.Add(claim.CurrentActualValueEl);
                        if (claim.VoltageActualValueEl != null)
                            items.Add(claim.VoltageActualValueEl);
                    }

                    foreach (OutputClaimModel claim in OutputClaims)
                    {
                        if (claim.CurrentActualValueEl != null)
                            items.Add(claim.CurrentActualValueEl);
                    }

                    // Checked before the device read starts, so a tick cancelled while elements
                    // were being gathered does no I/O.
                    token.ThrowIfCancellationRequested();
                    // The bool argument tells the feeder which setup is targeted. The loops below
                    // then parse the matching attribute of the same elements.
                    success = feeder.ReadXmlData(items.ToArray(), token, SetupNumber == SetupN.Setup1);

                    // обновляем фактические значения
                    foreach (InputClaimModel claim in InputClaims)
                    {
                        // A claim without a voltage element gets 0 here, because `ValueToDouble`
                        // returns 0 for null.
                        claim.CurrentActualValue = ValueToDouble(claim.CurrentActualValueEl, tag);
                        claim.VoltageActualValue = ValueToDouble(claim.VoltageActualValueEl, tag);
                    }

                    foreach (OutputClaimModel claim in OutputClaims)
                    {
                        claim.CurrentActualValue = ValueToDouble(claim.CurrentActualValueEl, tag);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation and any other failure both make the tick report false. The
                    // finally block below runs after these handlers as well.
                    feeder.Uninit();
                    return false;
                }
                catch (Exception)
                {
                    feeder.Uninit();
                    return false;
                }
                finally
                {
                    feeder.Uninit();
                }
            }
            return success;
        }

        /// <summary>
        /// Each access returns a new command that, on the UI thread, gives every input claim a
        /// two-point line. The line maps the selected signal's range to `SetupMin`..`SetupMax`. For
        /// example, current 4..20 with setup 0..50 gives points (4,0) and (20,50). Nothing runs
        /// when `uiThread` is null.
        /// </summary>
        public ICommand UpdatePlot
        {
            get => new ActionCommand((obj) =>
            {
                // построение графиков
                uiThread?.Invoke(() =>
                {
                    foreach (InputClaimModel claim in InputClaims)
                    {
                        // The axis label follows the same flag that selects which range becomes
                        // the X values.
                        claim.XAxisValueType = claim.CurrentSelected ? "I, мА" : "U, В";
                        if (claim.CurrentSelected)
                        {
                            // A new list is assigned rather than the existing one modified, so the
                            // `Points` setter's reference comparison always sees a change and
                            // notifies the plot.
                            claim.Points = new List<DataPoint>
                            {
                                new DataPoint(claim.CurrentMin, claim.SetupMin),
                                new DataPoint(claim.CurrentMax, claim.SetupMax),
                            };
                        }
                        else
                        {
                            claim.Points = new List<DataPoint>
                            {
                                new DataPoint(claim.VoltageMin, claim.SetupMin),
                                new DataPoint(claim.VoltageMax, claim.SetupMax),
                            };
                        }
                    }
                });
            }, true);
        }

        /// <summary>
        /// Full read of every element. Polling is stopped first and restarted at the end.
        /// `SetupNumber` is stored, so later ticks read the same attribute.
        /// </summary>
        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var feeder = cfg.OpenFeeder();
            var tag = setupNumber == SetupN.Setup1 ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    var items = new List<XmlElement>();
                    // заполняем список элементов для чтения
                    foreach (InputClaimModel claim in InputClaims)
                    {
                        // Reflection gathers every public `XmlElement` property that is not null,
                        // including mode and source elements. A new `XmlElement` property added to
                        // a claim model is therefore read and written automatically.
                        var type = claim.GetType();
                        foreach (PropertyInfo prop in type.GetProperties())
                        {
                            if (prop.PropertyType == typeof(XmlElement))
                            {
                                XmlElement value = (XmlElement)prop.GetValue(claim, null);
                                if (value != null)
                                    items.Add(value);
                            }
                        }
                    }

                    foreach (OutputClaimModel claim in OutputClaims)
                    {
                        var type = claim.GetType();
                        foreach (PropertyInfo prop in type.GetProperties())
                        {
                            if (prop.PropertyType == typeof(XmlElement))
                            {
                                XmlElement value = (XmlElement)prop.GetValue(claim, null);
                                if (value != null)
                                    items.Add(value);
                            }
                        }
                    }

                    // This overload reports progress. Its return value is not checked; values are
                    // parsed from the attributes regardless.
                    feeder.ReadXmlData(items.ToArray(), progress, SetupNumber == SetupN.Setup1, token);

                    foreach (InputClaimModel claim in InputClaims)
                    {
                        claim.CurrentMin = ValueToDouble(claim.CurrentMinEl, tag);
                        claim.CurrentMax = ValueToDouble(claim.CurrentMaxEl, tag);
                        claim.CurrentActualValue = ValueToDouble(claim.CurrentActualValueEl, tag);

                        claim.VoltageMin = ValueToDouble(claim.VoltageMinEl, tag);
                        claim.VoltageMax = ValueToDouble(claim.VoltageMaxEl, tag);
                        claim.VoltageActualValue = ValueToDouble(claim.VoltageActualValueEl, tag);

                        claim.SetupMin = ValueToDouble(claim.SetupMinEl, tag);
                        claim.SetupMax = ValueToDouble(claim.SetupMaxEl, tag);

                        // A mode attribute of "1" selects voltage. Any other value, including a
                        // null `ModeEl`, selects current. The two flags are always set as
                        // complements.
                        bool mode = claim.ModeEl?.GetAttribute(tag) == "1";
                        claim.CurrentSelected = !mode;
                        claim.VoltageSelected = mode;
                    }

                    foreach (OutputClaimModel claim in OutputClaims)
                    {
                        // `realValue` is reused for both sources.
                        int realValue;
                        claim.CurrentActualValue = ValueToDouble(claim.CurrentActualValueEl, tag);
                        claim.ScaleMin = ValueToDouble(claim.ScaleMinEl, tag);
                        claim.ScaleMax = ValueToDouble(claim.ScaleMaxEl, tag);

                        // If parsing fails, `realValue` is 0. `FirstOrDefault` yields null when no
                        // entry has that `Value`, which leaves the selection empty.
                        int.TryParse(claim.AnalogSourceEl.GetAttribute(tag), out realValue);
                        claim.AnalogItemSelected = claim.AnalogSource.FirstOrDefault(x => x.Value == realValue);
                        
                        int.TryParse(claim.DigitalSourceEl.GetAttribute(tag), out realValue);
                        claim.DigitalItemSelected = claim.DigitalSource.FirstOrDefault(x => x.Value == realValue);

                        // "0" selects current mode 1 and "1" selects current mode 2. Anything
                        // else, including "2" or a missing `ModeEl`, selects digital mode. Exactly
                        // one flag ends up true.
                        switch (claim.ModeEl?.GetAttribute(tag))
                        {
                            case "0":
                                claim.CurrentMode1Selected = true;
                                claim.CurrentMode2Selected = false;
                                claim.DigitalModeSelected = false;
                                break;
                            case "1":
                                claim.CurrentMode1Selected = false;
                                claim.CurrentMode2Selected = true;
                                claim.DigitalModeSelected = false;
                                break;
                            default:
                                claim.CurrentMode1Selected = false;
                                claim.CurrentMode2Selected = false;
                                claim.DigitalModeSelected = true;
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure shows its message in a dialog. Claims keep whatever values were
                    // assigned before the exception.
                    MessageWindow.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                finally
                {
                    feeder.Uninit();
                }
            }

            // The plot is rebuilt and polling restarted even when the feeder is null or the read
            // failed.
            UpdatePlot.Execute(null);
            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Write path. Polling stops, the claim values are copied into the element attributes for
        /// the selected setup, and then every non-null element is sent to the device.
        /// </summary>
        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var feeder = cfg.OpenFeeder();
            var tag = setupNumber == SetupN.Setup1 ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    // When this returns true, the write is abandoned and polling resumes. The
                    // finally block still releases the feeder.
                    if (Views.m01.DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    // заполняем в XmlDocument
                    foreach (InputClaimModel claim in InputClaims)
                    {
                        // The invariant culture keeps the decimal point as ".", matching the
                        // parsing in `ValueToDouble`. For example, 4.5 becomes "4.5" regardless of
                        // system locale.
                        DataFeeder.SetItemAttribute(claim.CurrentMinEl, tag, claim.CurrentMin.ToString(CultureInfo.InvariantCulture));
                        DataFeeder.SetItemAttribute(claim.CurrentMaxEl, tag, claim.CurrentMax.ToString(CultureInfo.InvariantCulture));
                        // Voltage values are written only for claims that have a voltage element.
                        // Only the min element is tested.
                        if (claim.VoltageMinEl != null)
                        {
                            DataFeeder.SetItemAttribute(claim.VoltageMinEl, tag, claim.VoltageMin.ToString(CultureInfo.InvariantCulture));
                            DataFeeder.SetItemAttribute(claim.VoltageMaxEl, tag, claim.VoltageMax.ToString(CultureInfo.InvariantCulture));
                        }
                        DataFeeder.SetItemAttribute(claim.SetupMinEl, tag, claim.SetupMin.ToString(CultureInfo.InvariantCulture));
                        DataFeeder.SetItemAttribute(claim.SetupMaxEl, tag, claim.SetupMax.ToString(CultureInfo.InvariantCulture));

                        // This is the inverse of the read mapping: current becomes "0" and voltage
                        // becomes "1".
                        if (claim.ModeEl != null)
                            DataFeeder.SetItemAttribute(claim.ModeEl, tag, claim.CurrentSelected ? "0" : "1");
                    }

                    foreach (OutputClaimModel claim in OutputClaims)
                    {
                        DataFeeder.SetItemAttribute(claim.ScaleMinEl, tag, claim.ScaleMin.ToString(CultureInfo.InvariantCulture));
                        DataFeeder.SetItemAttribute(claim.ScaleMaxEl, tag, claim.ScaleMax.ToString(CultureInfo.InvariantCulture));
                        // With no selection, the null-conditional passes null as the attribute
                        // value.
                        DataFeeder.SetItemAttribute(claim.AnalogSourceEl, tag, claim.AnalogItemSelected?.Value.ToString());
                        DataFeeder.SetItemAttribute(claim.DigitalSourceEl, tag, claim.DigitalItemSelected?.Value.ToString());

                        // Mode is encoded as "0", "1" or "2". On read, "2" and any unknown value
                        // both map back to digital mode.
                        if (claim.CurrentMode1Selected)
                            DataFeeder.SetItemAttribute(claim.ModeEl, tag, "0");
                        else if (claim.CurrentMode2Selected)
                            DataFeeder.SetItemAttribute(claim.ModeEl, tag, "1");
                        else
                            DataFeeder.SetItemAttribute(claim.ModeEl, tag, "2");
                    }

                    // собираем все элементы в коллекцию для записи
                    var items = new List<XmlElement>();
                    // The same reflection gathering as in `ReadData`, so actual-value, mode and
                    // source elements are sent along with the edited ones.
                    foreach (InputClaimModel claim in InputClaims)
                    {
                        var type = claim.GetType();
                        foreach (PropertyInfo prop in type.GetProperties())
                        {
                            if (prop.PropertyType == typeof(XmlElement))
                            {
                                XmlElement value = (XmlElement)prop.GetValue(claim, null);
                                if(value != null)
                                    items.Add(value);
                            }
                        }
                    }

                    foreach (OutputClaimModel claim in OutputClaims)
                    {
                        var type = claim.GetType();
                        foreach (PropertyInfo prop in type.GetProperties())
                        {
                            if (prop.PropertyType == typeof(XmlElement))
                            {
                                XmlElement value = (XmlElement)prop.GetValue(claim, null);
                                if (value != null)
                                    items.Add(value);
                            }
                        }
                    }

                    feeder.WriteXmlData(items.ToArray(), progress, SetupNumber == SetupN.Setup1, token);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                finally
                {
                    feeder.Uninit();
                }
                // This runs after success, error or the finally block, but it sits inside the
                // feeder check, so polling is not restarted when `OpenFeeder` returns null.
                UpdaterStart(UpdateTime);
            }
        }

        /// <summary>
        /// Parses the given attribute as a double. A null element gives 0. `GetAttribute` returns
        /// an empty string when the attribute is absent, and a failed `TryParse` leaves `val` at 0.
        /// So "12.5" gives 12.5 and "abc" gives 0. `NumberStyles.Any` also accepts signs, exponents
        /// and group separators.
        /// </summary>
        private double ValueToDouble(XmlElement element, string tag)
        {
            if(element == null) return 0;
            double.TryParse(element.GetAttribute(tag), NumberStyles.Any, CultureInfo.InvariantCulture, out double val);
            return val;
        }
    }

    /// <summary>
    /// Bindable state for one analog input. Each setter returns early when the value is unchanged;
    /// otherwise it stores the value and raises `PropertyChanged` with the property's own name.
    /// </summary>
    public class InputClaimModel : INotifyPropertyChanged
    {
        private string title;
        public string Title { get => title; set { if (string.Equals(title, value, StringComparison.Ordinal)) return; title = value; OnPropertyChanged(); } }

        /// <summary>
        /// This label applies until `UpdatePlot` sets it from `CurrentSelected`.
        /// </summary>
        private string xAxisValueType = "U, В";
        public string XAxisValueType { get => xAxisValueType; set { if (string.Equals(xAxisValueType, value, StringComparison.Ordinal)) return; xAxisValueType = value; OnPropertyChanged(); } }

        private bool currentEnable;
        /// <summary>
        /// Set per claim in `InitInputClaims`. The second input enables current only.
        /// </summary>
        public bool CurrentEnable { get => currentEnable; set { if (currentEnable == value) return; currentEnable = value; OnPropertyChanged(); } }

        private bool voltageEnable;
        public bool VoltageEnable { get => voltageEnable; set { if (voltageEnable == value) return; voltageEnable = value; OnPropertyChanged(); } }

        private XmlElement modeEl;
        /// <summary>
        /// Its attribute is "1" for voltage; any other read value means current.
        /// </summary>
        public XmlElement ModeEl { get => modeEl; set { if (Equals(modeEl, value)) return; modeEl = value; OnPropertyChanged(); } }

        #region Current

        private bool currentSelected;
        /// <summary>
        /// `ReadData` sets this as the complement of `VoltageSelected`. `WriteData` and
        /// `UpdatePlot` consult only this flag.
        /// </summary>
        public bool CurrentSelected { get => currentSelected; set { if (currentSelected == value) return; currentSelected = value; OnPropertyChanged(); } }

        private double currentMin;
        public double CurrentMin { get => currentMin; set { if (currentMin == value) return; currentMin = value; OnPropertyChanged(); } }

        private double currentMax;
        public double CurrentMax { get => currentMax; set { if (currentMax == value) return; currentMax = value; OnPropertyChanged(); } }

        private double currentActualValue;
        /// <summary>
        /// Refreshed by both `ReadData` and each `UpdateTick`.
        /// </summary>
        public double CurrentActualValue { get => currentActualValue; set { if (currentActualValue == value) return; currentActualValue = value; OnPropertyChanged(); } }

        private XmlElement currentMinEl;
        public XmlElement CurrentMinEl { get => currentMinEl; set { if (Equals(currentMinEl, value)) return; currentMinEl = value; OnPropertyChanged(); } }

        private XmlElement currentMaxEl;
        public XmlElement CurrentMaxEl { get => currentMaxEl; set { if (Equals(currentMaxEl, value)) return; currentMaxEl = value; OnPropertyChanged(); } }

        private XmlElement currentActualValueEl;
        public XmlElement CurrentActualValueEl { get => currentActualValueEl; set { if (Equals(currentActualValueEl, value)) return; currentActualValueEl = value; OnPropertyChanged(); } }

        #endregion

        #region Voltage

        private bool voltageSelected;
        public bool VoltageSelected { get => voltageSelected; set { if (voltageSelected == value) return; voltageSelected = value; OnPropertyChanged(); } }

        private double voltageMin;
        public double VoltageMin { get => voltageMin; set { if (voltageMin == value) return; voltageMin = value; OnPropertyChanged(); } }

        private double voltageMax;
        public double VoltageMax { get => voltageMax; set { if (voltageMax == value) return; voltageMax = value; OnPropertyChanged(); } }

        private double voltageActualValue;
        public double VoltageActualValue { get => voltageActualValue; set { if (voltageActualValue == value) return; voltageActualValue = value; OnPropertyChanged(); } }

        private XmlElement voltageMinEl;
        public XmlElement VoltageMinEl { get => voltageMinEl; set { if (Equals(voltageMinEl, value)) return; voltageMinEl = value; OnPropertyChanged(); } }

        private XmlElement voltageMaxEl;
        public XmlElement VoltageMaxEl { get => voltageMaxEl; set { if (Equals(voltageMaxEl, value)) return; voltageMaxEl = value; OnPropertyChanged(); } }

        private XmlElement voltageActualValueEl;
        public XmlElement VoltageActualValueEl { get => voltageActualValueEl; set { if (Equals(voltageActualValueEl, value)) return; voltageActualValueEl = value; OnPropertyChanged(); } }

        #endregion

        private double setupMin;
        /// <summary>
        /// Used as the Y value of the first plot point, paired with `CurrentMin` or `VoltageMin`.
        /// </summary>
        public double SetupMin { get => setupMin; set { if (setupMin == value) return; setupMin = value; OnPropertyChanged(); } }

        private double setupMax;
        /// <summary>
        /// Used as the Y value of the second plot point.
        /// </summary>
        public double SetupMax { get => setupMax; set { if (setupMax == value) return; setupMax = value; OnPropertyChanged(); } }

        private XmlElement setupMinEl;
        public XmlElement SetupMinEl { get => setupMinEl; set { if (Equals(setupMinEl, value)) return; setupMinEl = value; OnPropertyChanged(); } }

        private XmlElement setupMaxEl;
        public XmlElement SetupMaxEl { get => setupMaxEl; set { if (Equals(setupMaxEl, value)) return; setupMaxEl = value; OnPropertyChanged(); } }

        private List<DataPoint> points;
        /// <summary>
        /// `Equals` on a list compares references, so assigning a new list always notifies and
        /// re-assigning the same instance never does.
        /// </summary>
        public List<DataPoint> Points { get => points; set { if (Equals(points, value)) return; points = value; OnPropertyChanged(); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// `CallerMemberName` supplies the calling property's name, so setters can call this
        /// without arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string s = null) => OnPropertyChanged(new PropertyChangedEventArgs(s));
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) => PropertyChanged?.Invoke(this, eventArgs);

        public InputClaimModel() { }
    }
}
