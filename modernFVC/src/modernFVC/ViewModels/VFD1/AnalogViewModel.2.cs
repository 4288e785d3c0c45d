/*
 * Binds two analog inputs, their range settings and two analog-output parameter selectors to
 * device parameters described in the configuration XML. Each property wraps one XML element, found
 * by its parameter number. ReadData pulls those elements from the device and then deserializes
 * them into the properties. WriteData and the single-item writers serialize properties into the
 * XML first and then send it. A base-class timer calls UpdateTick every second to poll the live
 * input values. Each device operation stops the updater, opens a feeder, calls Uninit and restarts
 * the updater. SetupNumber, set by the last operation, also decides whether polling runs.
 */
using System;
using Configurator;
using modernFVC.Common;
using modernFVC.Models;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using System.Xml;
using modernFVC.Views;
using modernFVC.Views.m01;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using System.Collections.Generic;


namespace modernFVC.ViewModels.VFD1
{
    public class AnalogViewModel : BaseViewModel
    {
        /// <summary>
        /// Supplies both the settings XML that the wrappers are built from and the feeders used for
        /// device access.
        /// </summary>
        protected Device cfg;
        private bool isShowLine;
        private string actualValue;
        private ComboModel outputSignalMode;
        private ComboModel outputSignalParamMode;
        private string actualOutputValue;

        private ComboModel aO1ParamSelector;
        private ComboModel aO2ParamSelector;

        private AISettingsM01 aI1Line;
        private AISettingsM01 aI2Line;
        private XmlProperty<double> aI1InputValue;
        private XmlProperty<double> aI2InputValue;

        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually changes, so an equal
        /// assignment does not refresh the bindings.
        /// </summary>
        public bool IsShowLine
        {
            get => isShowLine;
            set
            {
                if (isShowLine == value)
                    return;
                isShowLine = value;
                OnPropertyChanged();
            }
        }

        public string ActualValue
        {
            get => actualValue;
            set
            {
                // Ordinal comparison means only an exact text change triggers a notification.
                if (string.Equals(actualValue, value, StringComparison.Ordinal))
                    return;
                actualValue = value;
                OnPropertyChanged();
            }
        }

        public ComboModel OutputSignalMode
        {
            get => outputSignalMode;
            private set
            {
                if (Equals(outputSignalMode, value))
                    return;
                outputSignalMode = value;
                OnPropertyChanged();
            }
        }

        public ComboModel OutputSignalParamMode
        {
            get => outputSignalParamMode;
            private set
            {
                if (Equals(outputSignalParamMode, value))
                    return;
                outputSignalParamMode = value;
                OnPropertyChanged();
            }
        }

        public string ActualOutputValue
        {
            get => actualOutputValue;
            set
            {
                if (string.Equals(actualOutputValue, value, StringComparison.Ordinal))
                    return;
                actualOutputValue = value;
                OnPropertyChanged();
            }
        }

        public ComboModel AO1ParamSelector
        {
            get => aO1ParamSelector;
            private set
            {
                if (Equals(aO1ParamSelector, value))
                    return;
                aO1ParamSelector = value;
                OnPropertyChanged();
            }
        }

        public ComboModel AO2ParamSelector
        {
            get => aO2ParamSelector;
            private set
            {
                if (Equals(aO2ParamSelector, value))
                    return;
                aO2ParamSelector = value;
                OnPropertyChanged();
            }
        }

        public AISettingsM01 AI1Line
        {
            get => aI1Line;
            private set
            {
                if (Equals(aI1Line, value))
                    return;
                aI1Line = value;
                OnPropertyChanged();
            }
        }

        public AISettingsM01 AI2Line
        {
            get => aI2Line;
            private set
            {
                if (Equals(aI2Line, value))
                    return;
                aI2Line = value;
                OnPropertyChanged();
            }
        }


        public XmlProperty<double> AI1InputValue
        {
            get => aI1InputValue;
            private set
            {
                if (Equals(aI1InputValue, value))
                    return;
                aI1InputValue = value;
                OnPropertyChanged();
            }
        }

        public XmlProperty<double> AI2InputValue
        {
            get => aI2InputValue;
            private set
            {
                if (Equals(aI2InputValue, value))
                    return;
                aI2InputValue = value;
                OnPropertyChanged();
            }
        }


        public ICommand WriteComboItemCommand { get; }
        public ICommand WriteTextBoxCommand { get; }

        /// <summary>
        /// Builds the wrappers from parameter numbers in the settings XML before subscribing to
        /// selector events, because the subscriptions need the selector instances to exist. Each
        /// input line takes four parameter numbers, which AISettingsM01.Create turns into its limit
        /// and limit-setting wrappers.
        /// </summary>
        public AnalogViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            Title = "AI/AO";

            this.cfg = cfg;
            timer.Interval = TimeSpan.FromMilliseconds(1000);


            // Input values are looked up through InitParam, starting from the AIAO group item.
            AI1InputValue = InitParam("0.09");
            AI2InputValue = InitParam("0.10");

            AO1ParamSelector = InitCombo("6.12");
            AO2ParamSelector = InitCombo("6.13");
            AI1Line = AISettingsM01.Create(cfg, "5.18", "5.19", "5.20", "5.21");
            AI2Line = AISettingsM01.Create(cfg, "5.23", "5.24", "5.25", "5.26");

            IsShowLine = true;

            AO1ParamSelector.PropertyChanged += AO1ParamSelector_PropertyChanged;
            AO2ParamSelector.PropertyChanged += AO2ParamSelector_PropertyChanged;

            // The command parameter is the bound ComboModel. It is written to the main setup with
            // a throwaway progress reporter and no cancellation.
            WriteComboItemCommand = new ActionCommand(obj =>
            {
                var item = obj as ComboModel;
                WriteComboItem(item, SetupN.Main, new Progress<int>(), CancellationToken.None);
            }, true);

            // The command parameter is the bound XmlProperty. Only its XML element is written,
            // again to the main setup.
            WriteTextBoxCommand = new ActionCommand(obj =>
            {
                var item = obj as XmlProperty<double>;
                WriteXmlItem(item.XmlElement, SetupN.Main, new Progress<int>(), CancellationToken.None);
            }, true);
        }

        /// <summary>
        /// Serializes both AO selectors into the XML under the chosen method name, then sends only
        /// the element of the item passed in. Main uses "read" and passes true to WriteXmlData; any
        /// other setup uses "read1" and passes false. If the running-state check returns true, the
        /// write is abandoned: the feeder is released and the updater restarted. Errors are shown
        /// in a message box, and the updater restarts afterwards.
        /// </summary>
        public void WriteComboItem(ComboModel item, SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var df = cfg.OpenFeeder(null, false, false);
            if (df.IsError)
                return;
            DataFeeder feeder = df.Data;
            string method = setupNumber == SetupN.Main ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        feeder.Uninit();
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    List<XmlElement> list = new List<XmlElement>();

                    // Both selectors are serialized first, so the element being sent carries the
                    // current selection whichever selector the item is.
                    AO1ParamSelector.Serialize(method);
                    AO2ParamSelector.Serialize(method);


                    list.Add(item.XmlElement);

                    feeder.WriteXmlData(list.ToArray(), progress, setupNumber == SetupN.Main, token);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }

                feeder.Uninit();
                UpdaterStart(UpdateTime);
            }
        }

        /// <summary>
        /// Same flow as WriteComboItem, but it serializes all four limit values of both input lines
        /// before sending the single element passed in. The caller's element therefore has to be
        /// one of those already refreshed, or it goes out with whatever its XML currently holds.
        /// </summary>
        public void WriteXmlItem(XmlElement item, SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var df = cfg.OpenFeeder(null, false, false);
            if (df.IsError)
                return;
            DataFeeder feeder = df.Data;
            string method = setupNumber == SetupN.Main ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        feeder.Uninit();
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    List<XmlElement> list = new List<XmlElement>();

                    AI1Line.UpperLimit.Serialize(method);
                    AI1Line.LowerLimit.Serialize(method);
                    AI1Line.UpperLimitSetting.Serialize(method);
                    AI1Line.LowerLimitSetting.Serialize(method);

                    AI2Line.UpperLimit.Serialize(method);
                    AI2Line.LowerLimit.Serialize(method);
                    AI2Line.UpperLimitSetting.Serialize(method);
                    AI2Line.LowerLimitSetting.Serialize(method);


                    list.Add(item);

                    feeder.WriteXmlData(list.ToArray(), progress, setupNumber == SetupN.Main, token);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }

                feeder.Uninit();
                UpdaterStart(UpdateTime);
            }
        }

        private void AO1ParamSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var curveType = AO1ParamSelector.SelectedItem.Value;
        }

        private void AO2ParamSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var curveType = AO2ParamSelector.SelectedItem.Value;
        }

        private void UpdateVisibilitySettings(ComboModel curveType)
        {
        }


        /// <summary>
        /// The tick succeeds only if the live values were actually read.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            return UpdateActualValue(token);
        }

        /// <summary>
        /// Returns false without device access while the setup is Page1. Otherwise it reads two raw
        /// 16-bit registers and scales each by 0.01: a raw 1234 becomes 12.34. The method returns
        /// true only when both reads succeed.
        /// </summary>
        protected virtual bool UpdateActualValue(CancellationToken token)
        {
            bool complete = false;

            if (SetupNumber == SetupN.Page1)
                return complete;
            var df = cfg.OpenFeeder(null, false, true);
            if (df.IsError)
                return complete;
            DataFeeder feeder = df.Data;
            if (feeder != null)
            {
                try
                {
                    // Checking cancellation before the reads avoids device traffic once a stop is
                    // requested.
                    token.ThrowIfCancellationRequested();

                    AI1InputValue.Value = feeder.ReadUInt16(0xD009) * 0.01;
                    AI2InputValue.Value = feeder.ReadUInt16(0xD00A) * 0.01;

                    complete = true;
                }
                catch (OperationCanceledException)
                {
                    feeder.Uninit();
                    return complete;
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }

                feeder?.Uninit();
            }

            return complete;
        }

        /// <summary>
        /// Takes the first item anywhere in the settings whose number attribute matches and stores
        /// its value as an integer. If no item matches, the cast element is null.
        /// </summary>
        private ComboModel InitCombo(string paramNumber)
        {
            return new ComboModel((XmlElement)cfg.settings.SelectSingleNode("//item[@number='" + paramNumber + "']"),
                XmlSerializers.IntSerializer, XmlSerializers.IntDeserializer);
        }

        /// <summary>
        /// Wraps an input parameter as a double, using the item's name attribute as its title.
        /// </summary>
        private XmlProperty<double> InitParam(string paramNumber)
        {
            var s = (XmlElement)cfg.settings.SelectSingleNode("//item[@id='AIAO']");
            var item = (XmlElement)s.SelectSingleNode("//item[@number='" + paramNumber + "']");
            return new XmlProperty<double>
            {
                XmlElement = item,
                Title = item.GetAttribute("name"),
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            };
        }

        public ICommand UpdatePlot
        {
            get
            {
                return new ActionCommand(obj =>
                {
                    uiThread?.Invoke(() => { });
                }, true);
            }
        }

        /// <summary>
        /// Gathers every element of both input lines, both input values and both selectors, and
        /// reads them from the device in a single call. Only after that read does it deserialize
        /// the XML into the properties, so the UI reflects the fresh device data. Unlike the write
        /// methods, there is no running-state check. The updater is restarted even when the read
        /// fails.
        /// </summary>
        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var df = cfg.OpenFeeder(null, false, false);
            if (df.IsError)
                return;
            DataFeeder feeder = df.Data;
            if (feeder != null)
            {
                try
                {
                    List<XmlElement> list = new List<XmlElement>();

                    list.AddRange(AI1Line.GetAllXmlElements());
                    list.AddRange(AI2Line.GetAllXmlElements());
                    list.Add(AI1InputValue.XmlElement);
                    list.Add(AI2InputValue.XmlElement);

                    list.Add(AO1ParamSelector.XmlElement);
                    list.Add(AO2ParamSelector.XmlElement);

                    feeder.ReadXmlData(list.ToArray(), progress, setupNumber == SetupN.Main, token);

                    AI1Line.Deserialize();
                    AI2Line.Deserialize();

                    AI1InputValue.Deserialize("read");
                    AI2InputValue.Deserialize("read");

                    AO1ParamSelector.Deserialize("read");
                    AO2ParamSelector.Deserialize("read");
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }

                feeder.Uninit();
            }

            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Serializes every property into its XML element before collecting the elements. The order
        /// matters because the elements must carry the current values when WriteXmlData sends them
        /// together in one call. Main uses method "read" and the flag true; other setups use
        /// "read1" and false. The running-state check can abort the write before anything is
        /// serialized.
        /// </summary>
        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var df = cfg.OpenFeeder(null, false, false);
            if (df.IsError)
                return;
            DataFeeder feeder = df.Data;
            if (feeder != null)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        feeder.Uninit();
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    List<XmlElement> list = new List<XmlElement>();

                    AI1Line.Serialize();
                    AI2Line.Serialize();
                    string method = setupNumber == SetupN.Main ? "read" : "read1";
                    AI1InputValue.Serialize(method);
                    AI2InputValue.Serialize(method);

                    AO1ParamSelector.Serialize(method);
                    AO2ParamSelector.Serialize(method);

                    list.AddRange(AI1Line.GetAllXmlElements());
                    list.AddRange(AI2Line.GetAllXmlElements());
                    list.Add(AI1InputValue.XmlElement);
                    list.Add(AI2InputValue.XmlElement);
                    list.Add(AO1ParamSelector.XmlElement);
                    list.Add(AO2ParamSelector.XmlElement);

                    feeder.WriteXmlData(list.ToArray(), progress, setupNumber == SetupN.Main, token);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }

                feeder.Uninit();
                UpdaterStart(UpdateTime);
            }
        }
    }
}
