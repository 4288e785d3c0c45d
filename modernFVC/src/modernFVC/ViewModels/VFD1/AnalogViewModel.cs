/*
 * Backs the AI/AO page: two analog-input settings lines, two live input readings and two
 * analog-output selector combos, all bound to elements of the device's XML settings map. The
 * constructor builds them from parameter numbers. ReloadFromProject, called whenever the page
 * becomes visible, fills them from the "read" attribute. ReadData, WriteData and the two
 * single-item writes share one pattern: stop the periodic updater, open a feeder, move XML
 * elements to or from the device, release the feeder in finally, then restart the updater. Between
 * these calls, UpdateTick polls two input registers every second.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels.m01;
using modernFVC.Views;
using modernFVC.Views.m01;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using LineSeries = OxyPlot.Series.LineSeries;
using System.Xml;

namespace modernFVC.ViewModels.VFD1
{
    public class AnalogViewModel : BaseViewModel
    {
        private bool isShowLine;
        private ComboModel outputSignalMode;
        private ComboModel outputSignalParamMode;
        private string actualOutputValue;
        private ComboModel aO1ParamSelector;
        private ComboModel aO2ParamSelector;
        private AISettingsM01 aI1Line;
        private AISettingsM01 aI2Line;
        /// <summary>
        /// Live analog input readings: UpdateActualValue refreshes them and ReadData reads them,
        /// but no write method sends them.
        /// </summary>
        private XmlProperty<double> aI1InputValue;
        private XmlProperty<double> aI2InputValue;

        public bool IsShowLine
        {
            get
            {
                return this.isShowLine;
            }

            set
            {
                if (this.isShowLine == value)
                {
                    return;
                }

                this.isShowLine = value;
                OnPropertyChanged(nameof(IsShowLine));
            }
        }

        private string actualValue;

        public string ActualValue
        {
            get { return actualValue; }
            set
            {
                if (String.Equals(actualValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                actualValue = value;
                OnPropertyChanged(nameof(ActualValue));
            }
        }

        public ComboModel OutputSignalMode { get => outputSignalMode; private set { if (Equals(this.outputSignalMode, value)) {
                    return;
                } this.outputSignalMode = value; OnPropertyChanged(nameof(OutputSignalMode)); } }
        public ComboModel OutputSignalParamMode { get => outputSignalParamMode; private set { if (Equals(this.outputSignalParamMode, value)) {
                    return;
                } this.outputSignalParamMode = value; OnPropertyChanged(nameof(OutputSignalParamMode)); } }

        public string ActualOutputValue
        {
            get { return actualOutputValue; }
            set
            {
                if (String.Equals(actualOutputValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                actualOutputValue = value;
                OnPropertyChanged(nameof(ActualOutputValue));
            }
        }

        public ComboModel AO1ParamSelector { get => aO1ParamSelector; private set {
                if (Equals(this.aO1ParamSelector, value)) {
                    return;
                }
                this.aO1ParamSelector = value;
                OnPropertyChanged(nameof(AO1ParamSelector)); } }
        public ComboModel AO2ParamSelector { get => aO2ParamSelector; private set {
                if (Equals(this.aO2ParamSelector, value)) {
                    return;
                }
                this.aO2ParamSelector = value;
                OnPropertyChanged(nameof(AO2ParamSelector)); } }

        public AISettingsM01 AI1Line { get => aI1Line; private set {
                if (Equals(this.aI1Line, value)) {
                    return;
                }
                this.aI1Line = value;
                OnPropertyChanged(nameof(AI1Line)); } }
        public AISettingsM01 AI2Line { get => aI2Line; private set {
                if (Equals(this.aI2Line, value)) {
                    return;
                }
                this.aI2Line = value;
                OnPropertyChanged(nameof(AI2Line)); } }

        public XmlProperty<double> AI1InputValue { get => aI1InputValue; private set {
                if (Equals(this.aI1InputValue, value)) {
                    return;
                }
                this.aI1InputValue = value;
                OnPropertyChanged(nameof(AI1InputValue)); } }
        public XmlProperty<double> AI2InputValue { get => aI2InputValue; private set {
                if (Equals(this.aI2InputValue, value)) {
                    return;
                }
                this.aI2InputValue = value;
                OnPropertyChanged(nameof(AI2InputValue)); } }

        protected Device cfg;

        public ICommand WriteComboItemCommand { get; }
        public ICommand WriteTextBoxCommand { get; }

        public AnalogViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            Title = "AI/AO";
            this.cfg = cfg;
            // The poll period for UpdateTick, and the interval passed to UpdaterStart each time an
            // operation finishes.
            UpdateTime = TimeSpan.FromMilliseconds(1000);

            // These are display values read from the drive. They are also included in full reads,
            // but never written back.
            AI1InputValue = InitParam("0.09");
            // Unlike the combos, these are found under the AIAO item by InitParam.
            AI2InputValue = InitParam("0.10");

            // Parameters 6.12 and 6.13 become the two output selector combos.
            AO1ParamSelector = InitCombo("6.12");
            AO2ParamSelector = InitCombo("6.13");

            // Each input line is built from four consecutive parameter numbers passed to
            // AISettingsM01.Create.
            AI1Line = AISettingsM01.Create(cfg, "5.18", "5.19", "5.20", "5.21");
            AI2Line = AISettingsM01.Create(cfg, "5.23", "5.24", "5.25", "5.26");
            IsShowLine = true;

            AO1ParamSelector.PropertyChanged += AO1ParamSelector_PropertyChanged;
            AO2ParamSelector.PropertyChanged += AO2ParamSelector_PropertyChanged;

            // Single-item writes from the UI always target Setup1, with a fresh progress reporter
            // and no cancellation.
            WriteComboItemCommand = new ActionCommand((obj) =>
            {
                var item = obj as ComboModel;
                WriteComboItem(item, SetupN.Setup1, new Progress<int>(), CancellationToken.None);
            }, true);
            WriteTextBoxCommand = new ActionCommand((obj) =>
            {
                // The command parameter is cast to XmlProperty<double>, and only its XmlElement is
                // sent.
                var item = obj as XmlProperty<double>;
                WriteXmlItem(item.XmlElement, SetupN.Setup1, new Progress<int>(), CancellationToken.None);
            }, true);
        }

        /// <summary>
        /// Writes one combo element. Both selectors are serialized into the setup's tag first, so
        /// the element sent carries the value chosen in the UI.
        /// </summary>
        public void WriteComboItem(ComboModel item, SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            // Stopping the updater keeps polling off the device while this write runs. Each path
            // below restarts it, except a null feeder on a hidden page.
            UpdaterStop();
            SetupNumber = setupNumber;
            var feeder = this.cfg.OpenFeeder(null, false);
            if (feeder == null)
            {
                if (Visible)
                {
                    UpdaterStart(UpdateTime);
                }
                return;
            }
            // Setup1 maps to the "read" attribute and any other setup to "read1".
            var tag = setupNumber == SetupN.Setup1 ? "read" : "read1";
            using (feeder)
            {
                try
                {
                    // When this returns true nothing is written. The updater is restarted here
                    // because the return skips the restart after the using block, while finally
                    // still releases the feeder.
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }
                    var allVisibleItems = new List<XmlElement>();
                    AO1ParamSelector.Serialize(tag);
                    AO2ParamSelector.Serialize(tag);

                    allVisibleItems.Add(item.XmlElement);
                    // The boolean argument is true only when the target is Setup1.
                    feeder.WriteXmlData(allVisibleItems.ToArray(), progress, setupNumber == SetupN.Setup1, token);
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

        /// <summary>
        /// Writes one XML element, usually an input-line limit coming from the text box command.
        /// </summary>
        public void WriteXmlItem(XmlElement item, SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var feeder = this.cfg.OpenFeeder(null, false);
            if (feeder == null)
            {
                if (Visible)
                {
                    UpdaterStart(UpdateTime);
                }
                return;
            }
            var tag = setupNumber == SetupN.Setup1 ? "read" : "read1";
            using (feeder)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }
                    var allVisibleItems = new List<XmlElement>();

                    // Serializes all eight limit properties of both input lines into the tag, so
                    // whichever one is passed carries its UI value; only the passed element is
                    // sent.
                    AI1Line.UpperLimit.Serialize(tag);
                    AI1Line.LowerLimit.Serialize(tag);
                    AI1Line.UpperLimitSetting.Serialize(tag);
                    AI1Line.LowerLimitSetting.Serialize(tag);
                    AI2Line.UpperLimit.Serialize(tag);
                    AI2Line.LowerLimit.Serialize(tag);
                    AI2Line.UpperLimitSetting.Serialize(tag);
                    AI2Line.LowerLimitSetting.Serialize(tag);

                    allVisibleItems.Add(item);
                    feeder.WriteXmlData(allVisibleItems.ToArray(), progress, setupNumber == SetupN.Setup1, token);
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

        private void AO1ParamSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var value = AO1ParamSelector.SelectedItem.Value;
        }

        private void AO2ParamSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var value = AO2ParamSelector.SelectedItem.Value;
        }

        private void UpdateVisibilitySettings(ComboModel curveType)
        {

        }

        /// <summary>
        /// Delegates to UpdateActualValue and passes its success flag back to the updater.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            return UpdateActualValue(token);
        }

        /// <summary>
        /// Returns false until a read or write has set SetupNumber, so polling does nothing before
        /// the first explicit operation. It also returns false when no feeder opens or a read
        /// fails.
        /// </summary>
        protected virtual bool UpdateActualValue(CancellationToken token)
        {
            var result = false;
            if (this.SetupNumber == SetupN.Undefined)
            {
                return result;
            }

            var feeder = this.cfg.OpenFeeder(null, true);
            if (feeder == null)
            {
                return result;
            }
            using (feeder)
            {
                try
                {
                    // Checks cancellation before any register access, so a cancelled tick does no
                    // device reads.
                    token.ThrowIfCancellationRequested();

                    // Raw 16-bit register values are scaled by 0.01, so a reading of 1234 becomes
                    // 12.34.
                    AI1InputValue.Value = feeder.ReadUInt16(0xd009) * 0.01;
                    AI2InputValue.Value = feeder.ReadUInt16(0xd00a) * 0.01;

                    result = true;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends the tick quietly with false, without a message box.
                    feeder.Uninit();
                    return result;
                }
                catch (Exception ex)
                {
                    // Other errors are shown, and the method still returns false because result is
                    // set only after both reads succeed.
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    feeder?.Uninit();
                }
            }
            return result;
        }

        private ComboModel InitCombo(string paramNumber)
        {
            // The XPath searches the whole settings document for the first item whose number
            // attribute equals the given string, for example "6.12".
            return new ComboModel((XmlElement)cfg.settings.SelectSingleNode($"//item[@number='{paramNumber}']"), XmlSerializers.IntSerializer, XmlSerializers.IntDeserializer);
        }

        private XmlProperty<double> InitParam(string paramNumber)
        {
            // Looks up the AIAO item, then the parameter by number. The property uses the double
            // serializer pair and takes its title from the name attribute.
            var aioController = (XmlElement)cfg.settings.SelectSingleNode("//item[@id='AIAO']");
            var setting = (XmlElement)aioController.SelectSingleNode($"//item[@number='{paramNumber}']");
            return new XmlProperty<double>()
            {
                XmlElement = setting,
                Title = setting.GetAttribute("name"),
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            };
        }

        /// <summary>
        /// Each get creates a new command, whose action posts an empty delegate to the UI thread.
        /// </summary>
        public ICommand UpdatePlot => new ActionCommand(obj =>
        {
            uiThread?.Invoke(() =>
            {
            });
        }, true);

        /// <summary>
        /// Loads the UI from the project XML without touching the device: the input lines use their
        /// own Deserialize, and the other four items read the "read" attribute.
        /// </summary>
        public void ReloadFromProject()
        {
            AI1Line.Deserialize();
            AI2Line.Deserialize();
            AI1InputValue.Deserialize("read");
            AI2InputValue.Deserialize("read");
            AO1ParamSelector.Deserialize("read");
            AO2ParamSelector.Deserialize("read");
        }

        /// <summary>
        /// Reloads before calling the base, so the controls already hold project values when the
        /// base class reacts to the page becoming visible.
        /// </summary>
        protected override void VisibleChanged(bool visible)
        {
            if (visible)
            {
                ReloadFromProject();
            }
            base.VisibleChanged(visible);
        }

        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var feeder = this.cfg.OpenFeeder(null, false);
            if (feeder == null)
            {
                if (Visible)
                {
                    UpdaterStart(UpdateTime);
                }
                return;
            }
            using (feeder)
            {
                try
                {
                    // Collects every element shown on the page, including the two live inputs, and
                    // reads them in one call; each item then deserializes from "read".
                    var allVisibleItems = new List<XmlElement>();

                    allVisibleItems.AddRange(AI1Line.GetAllXmlElements());
                    allVisibleItems.AddRange(AI2Line.GetAllXmlElements());
                    allVisibleItems.Add(AI1InputValue.XmlElement);
                    allVisibleItems.Add(AI2InputValue.XmlElement);
                    allVisibleItems.Add(AO1ParamSelector.XmlElement);
                    allVisibleItems.Add(AO2ParamSelector.XmlElement);

                    // If ReadXmlData throws, the Deserialize calls below are skipped and the
                    // message box shows the error.
                    feeder.ReadXmlData(allVisibleItems.ToArray(), progress, setupNumber == SetupN.Setup1, token, ignoreException: false);

                    // Items deserialize from "read" whatever setupNumber was passed.
                    AI1Line.Deserialize();
                    AI2Line.Deserialize();
                    AI1InputValue.Deserialize("read");
                    AI2InputValue.Deserialize("read");
                    AO1ParamSelector.Deserialize("read");
                    AO2ParamSelector.Deserialize("read");
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    feeder.Uninit();
                    // Unlike the write paths, the restart sits in finally, so the updater runs
                    // again after both success and failure.
                    UpdaterStart(UpdateTime);
                }
            }
        }

        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var feeder = this.cfg.OpenFeeder(null, false);
            if (feeder == null)
            {
                if (Visible)
                {
                    UpdaterStart(UpdateTime);
                }
                return;
            }
            using (feeder)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }
                    var allVisibleItems = new List<XmlElement>();

                    // UI values must be in the XML elements before WriteXmlData sends the list.
                    // The element order matches ReadData, without the two live input values.
                    AI1Line.Serialize();
                    // The selectors are serialized into "read" for either setup number.
                    AI2Line.Serialize();
                    AO1ParamSelector.Serialize("read");
                    AO2ParamSelector.Serialize("read");

                    allVisibleItems.AddRange(AI1Line.GetAllXmlElements());
                    allVisibleItems.AddRange(AI2Line.GetAllXmlElements());
                    allVisibleItems.Add(AO1ParamSelector.XmlElement);
                    allVisibleItems.Add(AO2ParamSelector.XmlElement);

                    // The boolean argument selects Setup1 exactly as in ReadData.
                    feeder.WriteXmlData(allVisibleItems.ToArray(), progress, setupNumber == SetupN.Setup1, token);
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
