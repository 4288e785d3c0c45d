/*
 * Presents a device's analog input and output terminals for editing and live monitoring. Each
 * terminal model holds XmlElement nodes taken from cfg.settings by their number attribute. Every
 * transfer goes through a DataFeeder opened from cfg, and values are then taken from the node
 * attribute named by the tag: "read" for setup one and "read1" otherwise. ReadData and WriteData
 * stop the updater, move every node of every terminal, then restart it. Between them, UpdateTick
 * polls only the actual-value nodes, and UpdatePlot turns each input's ranges into a two-point
 * line.
 */
using Configurator;
using modernFVC.Views;
using Jalmenex.Base;
using OxyPlot;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// The terminal models are built once, in the constructor. Every read, write and poll then
    /// works on the same XmlElement instances, so the model properties are parsed copies of
    /// attributes kept in the settings document.
    /// </summary>
    public class AnalogViewModel : BaseViewModel
    {
        private ObservableCollection<InputClaimModel> inputClaims;
        public ObservableCollection<InputClaimModel> InputClaims
        {
            get { return inputClaims; }
            set
            {
                // Reassigning the same collection instance raises no notification.
                if (object.Equals(inputClaims, value)) return;
                inputClaims = value;
                // Also raises a change for UpdatePlot, so bindings to that command re-query it
                // when the input set is replaced.
                OnPropertyChanged(nameof(UpdatePlot));
                OnPropertyChanged(nameof(InputClaims));
            }
        }

        private ObservableCollection<OutputClaimModel> outputClaims;
        public ObservableCollection<OutputClaimModel> OutputClaims
        {
            get { return outputClaims; }
            set
            {
                // Only a new instance is reported here; adds and removes inside the collection are
                // reported by ObservableCollection itself.
                if (object.Equals(outputClaims, value)) return;
                outputClaims = value;
                OnPropertyChanged(nameof(OutputClaims));
            }
        }
        /// <summary>
        /// Device configuration: its settings document supplies every node, and OpenFeeder gives
        /// the channel used for each transfer.
        /// </summary>
        protected Configurator.Device cfg;
        /// <summary>
        /// Both init methods are virtual and are called from this constructor. An override
        /// therefore runs before a derived class's own constructor body and must not rely on state
        /// that body sets.
        /// </summary>
        public AnalogViewModel(Configurator.Device cfg, UiThread uiThread)
            : base(uiThread)
        {
            Title = "AI/AO";
            this.cfg = cfg;

            InputClaims = InitInputClaims();
            OutputClaims = InitOutputClaims();

            // Sets the base timer to fire once a second.
            timer.Interval = TimeSpan.FromMilliseconds(1000);
        }

        /// <summary>
        /// Each node is found with an XPath that searches the whole settings document for an item
        /// with a matching number attribute. If no such item exists, SelectSingleNode gives null,
        /// and the cast keeps it null. On the read side, null checks and ValueToDouble treat such a
        /// node as absent, with value 0.
        /// </summary>
        protected virtual ObservableCollection<InputClaimModel> InitInputClaims()
        {
            ObservableCollection<InputClaimModel> inputClaims = new ObservableCollection<InputClaimModel>();

            // The first input supports both current and voltage and has a mode node that chooses
            // between them.
            InputClaimModel inputClaimModel1 = new InputClaimModel
            {
                Title = "Клемма 53",
                CurrentEnable = true,
                VoltageEnable = true,
                ModeEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-19']"),
                
                CurrentMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-12']"),
                CurrentMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-13']"),
                CurrentActualValueEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-63']"),

                VoltageMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-10']"),
                VoltageMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-11']"),
                VoltageActualValueEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-62']"),

                SetupMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-14']"),
                SetupMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-15']"),
            };

            // The second input is current-only. It has no voltage or mode nodes, so its voltage
            // values read as 0 and ReadData always marks it as current.
            InputClaimModel inputClaimModel2 = new InputClaimModel
            {
                Title = "Клемма 60",
                CurrentEnable = true,

                CurrentMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-22']"),
                CurrentMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-23']"),
                CurrentActualValueEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-64']"),

                SetupMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-24']"),
                SetupMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-25']"),
            };

            inputClaims.Add(inputClaimModel1);
            inputClaims.Add(inputClaimModel2);

            return inputClaims;
        }

        /// <summary>
        /// Builds the single output terminal. ReadData and WriteData move its mode, source and
        /// scale nodes, while UpdateTick polls only its actual value.
        /// </summary>
        protected virtual ObservableCollection<OutputClaimModel> InitOutputClaims()
        {
            ObservableCollection<OutputClaimModel> outputClaims = new ObservableCollection<OutputClaimModel>();

            OutputClaimModel outputClaimModel1 = new OutputClaimModel
            {
                Title = "Клемма 42",

                ModeEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-90']"),

                AnalogSourceEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-91']"),
                DigitalSourceEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-92']"),

                ScaleMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-93']"),
                ScaleMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-94']"),
                CurrentActualValueEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-65']"),

            };

            // The source lists are built from the source nodes by GetItemValues1. ReadData later
            // picks the selected entry by matching Value against the node attribute, so these
            // lists must exist before the first read.
            outputClaimModel1.AnalogSource = GetItemValues1(outputClaimModel1.AnalogSourceEl);

            outputClaimModel1.DigitalSource = GetItemValues1(outputClaimModel1.DigitalSourceEl);

            outputClaims.Add(outputClaimModel1);

            return outputClaims;
        }

        /// <summary>
        /// Polls only the actual-value nodes; with the default terminals that is four nodes,
        /// against the full set ReadData moves. Returns the flag from ReadXmlData, and every
        /// failure path returns false.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            bool needClose = false;
            // Each tick opens its own feeder and releases it before returning. If the feeder
            // cannot be opened, the tick ends with false.
            Result<DataFeeder> feederResult = cfg.OpenFeeder();
            if (feederResult.IsError) return needClose;
            DataFeeder feeder = feederResult.Data;

            // The same SetupNumber comparison picks the attribute parsed below and is passed to
            // ReadXmlData, so the read and the parse refer to the same setup.
            string tag = SetupNumber == Configurator.SetupN.One ? "read" : "read1";
            if (feeder != null)
            {
                try
                {
                    List<System.Xml.XmlElement> elements = new List<System.Xml.XmlElement>();

                    foreach (InputClaimModel inputClaim in InputClaims)
                    {
                        if (inputClaim.CurrentActualValueEl != null)
                        {
                            elements.Add(inputClaim.CurrentActualValueEl);
                        }
                        if (inputClaim.VoltageActualValueEl != null)
                        {
                            elements.Add(inputClaim.VoltageActualValueEl);
                        }
                    }

                    foreach (OutputClaimModel outputClaim in OutputClaims)
                    {
                        if (outputClaim.CurrentActualValueEl != null)
                        {
                            elements.Add(outputClaim.CurrentActualValueEl);
                        }
                       
                    }

                    // Checks for cancellation before the transfer starts; the cancel handler below
                    // then releases the feeder.
                    token.ThrowIfCancellationRequested();

                    needClose = feeder.ReadXmlData(elements.ToArray(), token, SetupNumber == Configurator.SetupN.One);

                    // Values are parsed only after the read has filled the attributes.
                    // ValueToDouble turns a null node into 0, so a terminal without a voltage node
                    // shows 0.
                    foreach (InputClaimModel inputClaim in InputClaims)
                    {
                        inputClaim.CurrentActualValue = ValueToDouble(inputClaim.CurrentActualValueEl, tag);
                        inputClaim.VoltageActualValue = ValueToDouble(inputClaim.VoltageActualValueEl, tag);
                    }

                    foreach (OutputClaimModel outputClaim in OutputClaims)
                    {
                        outputClaim.CurrentActualValue = ValueToDouble(outputClaim.CurrentActualValueEl, tag);
                    }


                }
                catch (OperationCanceledException)
                {
                    // Each catch releases the feeder and returns. Together with the Uninit after
                    // the try, the feeder is released exactly once on every path.
                    feeder.Uninit();
                    return false;
                }
                catch (Exception ex)
                {
                    // The error is shown to the user, and the tick ends as if no close was
                    // requested.
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    feeder.Uninit();
                    return false;
                }
                feeder.Uninit();
            }
            return needClose;
        }

        /// <summary>
        /// Each get returns a new command. Executing it runs on the UI thread through uiThread and
        /// does nothing when uiThread is null. Each input plot is a line from (min, SetupMin) to
        /// (max, SetupMax) on the selected axis. For example, CurrentMin 4, CurrentMax 20, SetupMin
        /// 0 and SetupMax 50 give the points (4, 0) and (20, 50).
        /// </summary>
        public ICommand UpdatePlot
        {
            get
            {
                return new ActionCommand(obj =>
                {
                    uiThread?.Invoke(() =>
                    {
                        foreach (InputClaimModel inputClaim in InputClaims)
                        {
                            // The axis label follows the same flag that picks the current or
                            // voltage range below.
                            inputClaim.XAxisValueType = inputClaim.CurrentSelected ? "I, мА" : "U, В";

                            if (inputClaim.CurrentSelected)
                            {
                                inputClaim.Points = new List<DataPoint>()
                                    {
                                        new DataPoint(inputClaim.CurrentMin, inputClaim.SetupMin),
                                        new DataPoint(inputClaim.CurrentMax, inputClaim.SetupMax)
                                    };
                            }
                            else
                            {
                                inputClaim.Points = new List<DataPoint>()
                                    {
                                        new DataPoint(inputClaim.VoltageMin, inputClaim.SetupMin),
                                        new DataPoint(inputClaim.VoltageMax, inputClaim.SetupMax)
                                    };
                            }
                        }
                    });
                }, true);
            }
        }

        /// <summary>
        /// Full read of every terminal node. The updater is stopped before the transfer and
        /// restarted after it. SetupNumber is stored so that later ticks use the same setup. If an
        /// exception occurs it is shown, but the plot rebuild and the restart still run with
        /// whatever values were parsed before it.
        /// </summary>
        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;

            Result<DataFeeder> feederResult = cfg.OpenFeeder();
            if (feederResult.IsError) return;
            DataFeeder feeder = feederResult.Data;

            string tag = setupNumber == Configurator.SetupN.One ? "read" : "read1";
            if (feeder != null)
            {
                try
                {
                    List<System.Xml.XmlElement> elements = new List<System.Xml.XmlElement>();

                    foreach (InputClaimModel inputClaim in InputClaims)
                    {
                        // Reflection collects every public property whose declared type is exactly
                        // XmlElement, so a node property added to a model is transferred without
                        // changing this loop. Properties declared as another node type are not
                        // collected.
                        foreach (PropertyInfo checkProp in inputClaim.GetType().GetProperties())
                        {
                            if (checkProp.PropertyType == typeof(System.Xml.XmlElement))
                            {
                                XmlElement el = (XmlElement)checkProp.GetValue(inputClaim, null);
                                if (el != null)
                                {
                                    elements.Add(el);
                                }
                            }
                        }
                    }

                    foreach (OutputClaimModel outputClaim in OutputClaims)
                    {
                        foreach (PropertyInfo checkProp in outputClaim.GetType().GetProperties())
                        {
                            if (checkProp.PropertyType == typeof(System.Xml.XmlElement))
                            {
                                XmlElement el = (XmlElement)checkProp.GetValue(outputClaim, null);
                                if (el != null)
                                {
                                    elements.Add(el);
                                }
                            }
                        }
                    }

                    feeder.ReadXmlData(elements.ToArray(), progress, setupNumber == Configurator.SetupN.One, token);

                    foreach (InputClaimModel inputClaim in InputClaims)
                    {
                        // Each value comes from the tag attribute filled by the read. Absent nodes
                        // give 0, as the second input's voltage range does.
                        inputClaim.CurrentMin = ValueToDouble(inputClaim.CurrentMinEl, tag);
                        inputClaim.CurrentMax = ValueToDouble(inputClaim.CurrentMaxEl, tag);
                        inputClaim.CurrentActualValue = ValueToDouble(inputClaim.CurrentActualValueEl, tag);
                        inputClaim.VoltageMin = ValueToDouble(inputClaim.VoltageMinEl, tag);
                        inputClaim.VoltageMax = ValueToDouble(inputClaim.VoltageMaxEl, tag);
                        inputClaim.VoltageActualValue = ValueToDouble(inputClaim.VoltageActualValueEl, tag);

                        inputClaim.SetupMin = ValueToDouble(inputClaim.SetupMinEl, tag);
                        inputClaim.SetupMax = ValueToDouble(inputClaim.SetupMaxEl, tag);

                        // A mode value of "1" means voltage; any other value, or no mode node at
                        // all, selects current. WriteData writes "0" or "1" back to match.
                        var isVoltage = inputClaim.ModeEl?.GetAttribute(tag) == "1";
                        inputClaim.CurrentSelected = !isVoltage;
                        inputClaim.VoltageSelected = isVoltage;

                    }

                    foreach (OutputClaimModel outputClaim in OutputClaims)
                    {
                        outputClaim.CurrentActualValue = ValueToDouble(outputClaim.CurrentActualValueEl, tag);

                        outputClaim.ScaleMin = ValueToDouble(outputClaim.ScaleMinEl, tag);
                        outputClaim.ScaleMax = ValueToDouble(outputClaim.ScaleMaxEl, tag);

                        int realValue;

                        // A missing or non-numeric attribute makes TryParse leave realValue at 0,
                        // so an entry with Value 0 is selected if one exists. If nothing matches,
                        // FirstOrDefault gives null and no entry is selected.
                        Int32.TryParse(outputClaim.AnalogSourceEl.GetAttribute(tag), out realValue);
                        outputClaim.AnalogItemSelected = outputClaim.AnalogSource.FirstOrDefault(x => x.Value == realValue);

                        Int32.TryParse(outputClaim.DigitalSourceEl.GetAttribute(tag), out realValue);
                        outputClaim.DigitalItemSelected = outputClaim.DigitalSource.FirstOrDefault(x => x.Value == realValue);

                        // Modes "0" and "1" pick the two current modes. Any other value, including
                        // a missing node, selects digital mode. WriteData maps the three flags
                        // back to "0", "1" and "2".
                        switch (outputClaim.ModeEl?.GetAttribute(tag))
                        {
                            case "0":
                                outputClaim.CurrentMode1Selected = true;
                                outputClaim.CurrentMode2Selected = false;
                                outputClaim.DigitalModeSelected = false;

                                break;
                            case "1":
                                outputClaim.CurrentMode1Selected = false;
                                outputClaim.CurrentMode2Selected = true;
                                outputClaim.DigitalModeSelected = false;
                                break;

                            default:
                                outputClaim.CurrentMode1Selected = false;
                                outputClaim.CurrentMode2Selected = false;
                                outputClaim.DigitalModeSelected = true;
                                break;

                        }
                    }

                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                feeder.Uninit();
            }
            // Rebuilds the plot lines from the freshly read ranges before polling resumes.
            UpdatePlot.Execute(null);
            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// First copies model values into each node's tag attribute. Then it sends every XmlElement
        /// node of every terminal, including read-only ones such as actual values, with one
        /// WriteXmlData call. Doubles are written with the invariant culture, so ValueToDouble
        /// parses them back the same way on any locale.
        /// </summary>
        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            Result<DataFeeder> feederResult = cfg.OpenFeeder();
            if (feederResult.IsError) return;
            DataFeeder feeder = feederResult.Data;

            string tag = setupNumber == Configurator.SetupN.One ? "read" : "read1";
            if (feeder != null)
            {
                try
                {
                    foreach (InputClaimModel inputClaim in InputClaims)
                    {
                        DataFeeder.SetItemAttribute(inputClaim.CurrentMinEl, tag,
                            inputClaim.CurrentMin.ToString(CultureInfo.InvariantCulture));
                        DataFeeder.SetItemAttribute(inputClaim.CurrentMaxEl, tag,
                            inputClaim.CurrentMax.ToString(CultureInfo.InvariantCulture));
                        
                        // Voltage limits are written only when the terminal has a voltage min
                        // node, and the max node is taken to be present alongside it.
                        if (inputClaim.VoltageMinEl != null)
                        {
                            DataFeeder.SetItemAttribute(inputClaim.VoltageMinEl, tag,
                            inputClaim.VoltageMin.ToString(CultureInfo.InvariantCulture));
                            DataFeeder.SetItemAttribute(inputClaim.VoltageMaxEl, tag,
                            inputClaim.VoltageMax.ToString(CultureInfo.InvariantCulture));
                        }

                        DataFeeder.SetItemAttribute(inputClaim.SetupMinEl, tag, 
                            inputClaim.SetupMin.ToString(CultureInfo.InvariantCulture));
                        DataFeeder.SetItemAttribute(inputClaim.SetupMaxEl, tag, 
                            inputClaim.SetupMax.ToString(CultureInfo.InvariantCulture));

                        // The inverse of the mode check in ReadData: current gives "0", voltage
                        // gives "1".
                        if (inputClaim.ModeEl != null) DataFeeder.SetItemAttribute(inputClaim.ModeEl, tag, 
                            inputClaim.CurrentSelected ? "0" : "1");

                    }
                    foreach (OutputClaimModel outputClaim in OutputClaims)
                    {
                        DataFeeder.SetItemAttribute(outputClaim.ScaleMinEl, tag, 
                            outputClaim.ScaleMin.ToString(CultureInfo.InvariantCulture));
                        DataFeeder.SetItemAttribute(outputClaim.ScaleMaxEl, tag, 
                            outputClaim.ScaleMax.ToString(CultureInfo.InvariantCulture));
                        DataFeeder.SetItemAttribute(outputClaim.AnalogSourceEl, tag, 
                            outputClaim.AnalogItemSelected?.Value.ToString());
                        DataFeeder.SetItemAttribute(outputClaim.DigitalSourceEl, tag, 
                            outputClaim.DigitalItemSelected?.Value.ToString());
                        // If neither current mode flag is set, digital mode "2" is written.
                        if (outputClaim.CurrentMode1Selected)
                        {
                            DataFeeder.SetItemAttribute(outputClaim.ModeEl, tag, "0");
                        }
                        else if (outputClaim.CurrentMode2Selected)
                        {
                            DataFeeder.SetItemAttribute(outputClaim.ModeEl, tag, "1");
                        }
                        else
                        {
                            DataFeeder.SetItemAttribute(outputClaim.ModeEl, tag, "2");
                        }
                    }

                    // Same reflection-based collection as in ReadData, so the attributes set above
                    // go out together with every other node.
                    List<XmlElement> elements = new List<XmlElement>();

                    foreach (InputClaimModel inputClaim in InputClaims)
                    {
                        foreach (PropertyInfo checkProp in inputClaim.GetType().GetProperties())
                        {
                            if (checkProp.PropertyType == typeof(XmlElement))
                            {
                                XmlElement el = (XmlElement)checkProp.GetValue(inputClaim, null);
                                if (el != null)
                                {
                                    elements.Add(el);
                                }
                            }
                        }
                    }

                    foreach (OutputClaimModel outputClaim in OutputClaims)
                    {
                        foreach (PropertyInfo checkProp in outputClaim.GetType().GetProperties())
                        {
                            if (checkProp.PropertyType == typeof(XmlElement))
                            {
                                XmlElement el = (XmlElement)checkProp.GetValue(outputClaim, null);
                                if (el != null)
                                {
                                    elements.Add(el);
                                }
                            }
                        }
                    }

                    // Passes the same setup choice as the tag used above, so the feeder writes the
                    // setup whose attributes were just filled.
                    feeder.WriteXmlData(
                        elements.ToArray(),
                        progress, setupNumber == Configurator.SetupN.One, token
                        );
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                feeder.Uninit();
                UpdaterStart(UpdateTime);
            }
        }

        /// <summary>
        /// Parses the tag attribute with the invariant culture and NumberStyles.Any, so "12.5"
        /// reads as 12.5 on any UI locale. A null node gives 0, and unparsable text also gives 0
        /// because TryParse leaves result at 0 on failure.
        /// </summary>
        private double ValueToDouble(XmlElement element, string tag)
        {
            if (element == null) return 0;
            double.TryParse(element.GetAttribute(tag), NumberStyles.Any, CultureInfo.InvariantCulture, out double result);
            return result;
        }
    }
}
