/*
 * Drives a PI-regulator page: six settings and three live values, each bound to an item of the
 * device settings XML by its parameter number. UpdateTick reads the live values for the current
 * setup, copies them into the properties, and appends the first two to the chart series. ReadData
 * and WriteData exchange the live values and settings, or the settings only, with progress
 * reporting. StartCommand and StopCommand each write one command word. Every device access opens a
 * DataFeeder and calls Uninit afterwards, and the manual operations stop the updater and restart
 * it once they finish, unless the feeder fails to open.
 */
using Configurator;
using Microsoft.Win32;
using modernFVC.Common;
using modernFVC.Models;
using modernFVC.Views;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Wpf;
using Jalmenex.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Xml;

namespace modernFVC.ViewModels
{
    public class PidViewModel : BaseChartViewModel
    {
        /// <summary>
        /// Order matters: index 0 (16-01) feeds TaskPoints and index 1 (16-52) feeds
        /// ReferencePoints; 16-13 is shown but not plotted.
        /// </summary>
        private ObservableCollection<XmlProperty<double>> actualValues;
        /// <summary>
        /// Setup values shown to the user; only these are written by WriteData.
        /// </summary>
        private ObservableCollection<XmlProperty<int>> settings;
        private ICommand startCommand;
        private ICommand stopCommand;

        public ObservableCollection<XmlProperty<double>> ActualValues
        {
            get => actualValues;
            set
            {
                if (Equals(actualValues, value))
                {
                    return;
                }
                actualValues = value;
                OnPropertyChanged(nameof(ActualValues));
            }
        }

        public ObservableCollection<XmlProperty<int>> Settings
        {
            get => settings;
            set
            {
                if (Equals(settings, value))
                {
                    return;
                }
                settings = value;
                OnPropertyChanged(nameof(Settings));
            }
        }

        public ICommand StartCommand
        {
            get => startCommand;
            set
            {
                if (Equals(startCommand, value))
                {
                    return;
                }
                startCommand = value;
                OnPropertyChanged(nameof(StartCommand));
            }
        }

        public ICommand StopCommand
        {
            get => stopCommand;
            set
            {
                if (Equals(stopCommand, value))
                {
                    return;
                }
                stopCommand = value;
                OnPropertyChanged(nameof(StopCommand));
            }
        }

        /// <summary>
        /// Chart series fed from ActualValues[0] on each tick; points are only ever appended.
        /// </summary>
        public ObservableCollection<DataPoint> TaskPoints
        {
            get => taskPoints;
            set
            {
                if (Equals(taskPoints, value))
                {
                    return;
                }
                taskPoints = value;
                OnPropertyChanged(nameof(TaskPoints));
            }
        }
        /// <summary>
        /// Chart series fed from ActualValues[1] on each tick.
        /// </summary>
        public ObservableCollection<DataPoint> ReferencePoints
        {
            get => referencePoints;
            set
            {
                if (Equals(referencePoints, value))
                {
                    return;
                }
                referencePoints = value;
                OnPropertyChanged(nameof(ReferencePoints));
            }
        }

        private ObservableCollection<DataPoint> taskPoints = new ObservableCollection<DataPoint>();
        private ObservableCollection<DataPoint> referencePoints = new ObservableCollection<DataPoint>();

        /// <summary>
        /// Device whose settings document holds every bound element and which opens the feeders.
        /// </summary>
        protected Device cfg;

        /// <summary>
        /// Chart whose first axis is auto-scrolled when auto mode is on.
        /// </summary>
        private OxyPlot.Wpf.Plot plot;

        /// <summary>
        /// The collections and commands are not built here; Init must run before ticks, reads or
        /// writes, because they iterate ActualValues and Settings.
        /// </summary>
        public PidViewModel(OxyPlot.Wpf.Plot plot, Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            this.plot = plot;
            Title = "ПИ-регулятор";
        }

        public override void Init()
        {
            // Base initialization runs first, then the bound collections and the two commands are
            // created.
            base.Init();
            Settings = InitSettings();
            ActualValues = InitActualValues();
            StartCommand = InitStartCommand();
            StopCommand = InitStopCommand();
        }

        /// <summary>
        /// Stops polling, writes 0 to command word 1148, shows any device error in a message box,
        /// then closes the feeder and restarts polling. If the feeder cannot be opened, it returns
        /// at once and polling stays stopped.
        /// </summary>
        protected virtual ICommand InitStartCommand()
        {
            return new ActionCommand((object v) =>
            {
                UpdaterStop();
                Result<DataFeeder> r_df = cfg.OpenFeeder();
                if (r_df.IsError)
                {
                    return;
                }
                DataFeeder df = r_df.Data;
                if (df != null)
                {
                    try
                    {
                        df.WriteCommandWord(1148, 0);
                    }
                    catch (Exception e)
                    {
                        MessageWindow.Show(e.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                    df.Uninit();
                }
                UpdaterStart(UpdateTime);
            }, true);
        }

        /// <summary>
        /// Same sequence as the start command, but the value 0 goes to command word 1140.
        /// </summary>
        protected virtual ICommand InitStopCommand()
        {
            return new ActionCommand(async (object v) =>
            {
                UpdaterStop();
                Result<DataFeeder> r_df = cfg.OpenFeeder();
                if (r_df.IsError)
                {
                    return;
                }
                DataFeeder df = r_df.Data;
                if (df != null)
                {
                    try
                    {
                        df.WriteCommandWord(1140, 0);
                    }
                    catch (Exception e)
                    {
                        MessageWindow.Show(e.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                    df.Uninit();
                }
                UpdaterStart(UpdateTime);
            }, true);
        }

        /// <summary>
        /// Looks each parameter up anywhere in the settings document by its number. The first three
        /// become combo boxes whose choices come from GetItemValues1, and the last three become
        /// plain integers; insertion order is display order.
        /// </summary>
        protected virtual ObservableCollection<XmlProperty<int>> InitSettings()
        {
            var collection = new ObservableCollection<XmlProperty<int>>();
            XmlElement elem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='1-00']");
            collection.Add(new XmlPropertyCombo(GetItemValues1(elem))
            {
                Title = DataFeeder.GetItemAttribute(elem, "name"),
                XmlElement = elem,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer
            });
            elem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='7-20']");
            collection.Add(new XmlPropertyCombo(GetItemValues1(elem))
            {
                Title = DataFeeder.GetItemAttribute(elem, "name"),
                XmlElement = elem,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer
            });
            elem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='7-30']");
            collection.Add(new XmlPropertyCombo(GetItemValues1(elem))
            {
                Title = DataFeeder.GetItemAttribute(elem, "name"),
                XmlElement = elem,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer
            });
            elem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='7-39']");
            collection.Add(new XmlProperty<int>
            {
                Title = DataFeeder.GetItemAttribute(elem, "name"),
                XmlElement = elem,
                Serializer = XmlSerializers.IntSerializer,
                Deserializer = XmlSerializers.IntDeserializer
            });
            elem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='7-33']");
            collection.Add(new XmlProperty<int>
            {
                Title = DataFeeder.GetItemAttribute(elem, "name"),
                XmlElement = elem,
                Serializer = XmlSerializers.IntSerializer,
                Deserializer = XmlSerializers.IntDeserializer
            });
            elem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='7-34']");
            collection.Add(new XmlProperty<int>
            {
                Title = DataFeeder.GetItemAttribute(elem, "name"),
                XmlElement = elem,
                Serializer = XmlSerializers.IntSerializer,
                Deserializer = XmlSerializers.IntDeserializer
            });
            return collection;
        }

        /// <summary>
        /// Builds the three live values in the order the chart depends on: 16-01, then 16-52, then
        /// 16-13.
        /// </summary>
        protected virtual ObservableCollection<XmlProperty<double>> InitActualValues()
        {
            var collection = new ObservableCollection<XmlProperty<double>>();
            XmlElement elem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-01']");
            collection.Add(new XmlProperty<double>
            {
                Title = DataFeeder.GetItemAttribute(elem, "name"),
                XmlElement = elem,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });
            elem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-52']");
            collection.Add(new XmlProperty<double>
            {
                Title = DataFeeder.GetItemAttribute(elem, "name"),
                XmlElement = elem,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });
            elem = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-13']");
            collection.Add(new XmlProperty<double>
            {
                Title = DataFeeder.GetItemAttribute(elem, "name"),
                XmlElement = elem,
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            });
            return collection;
        }

        /// <summary>
        /// Reads only the live values, not the settings, for the setup chosen by the last ReadData
        /// or WriteData, then plots them. Points are appended even when the read reports failure,
        /// but not after an exception.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            bool success = false;
            var r_df = cfg.OpenFeeder();
            if (r_df.IsError)
            {
                return success;
            }
            DataFeeder df = r_df.Data;
            // The attribute name matches the setup; for example, SetupN.Second deserializes from
            // "read1".
            string read = SetupNumber == SetupN.First ? "read" : "read1";
            if (df != null)
            {
                try
                {
                    var list = new System.Collections.Generic.List<XmlElement>();
                    foreach (var valuesItem in ActualValues)
                    {
                        list.Add(valuesItem.XmlElement);
                    }
                    // Checks for cancellation before opening any transfer, so a stopped updater
                    // skips the device read.
                    token.ThrowIfCancellationRequested();
                    success = df.ReadXmlData(list.ToArray(), token, SetupNumber == SetupN.First);
                    foreach (var valuesItem in ActualValues)
                    {
                        valuesItem.Deserialize(read);
                    }
                }
                catch (OperationCanceledException)
                {
                    df.Uninit();
                    return false;
                }
                catch (Exception e)
                {
                    MessageWindow.Show(e.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    df.Uninit();
                    return false;
                }
                df.Uninit();
            }

            // The chart is updated on the UI thread after the feeder is closed; with no uiThread,
            // no points are added.
            uiThread?.Invoke(() =>
            {
                AddPoint(TaskPoints, DateTime.Now, ActualValues[0].Value);
                AddPoint(ReferencePoints, DateTime.Now, ActualValues[1].Value);

                // Scrolling starts only once there are at least three points, and only when auto
                // mode is enabled.
                if (ChartSettings.IsAutoModeEnable && TaskPoints.Count > 2)
                {
                    AutoScroll(plot.ActualModel.Axes[0]);
                }
            });
            return success;
        }

        private void AddPoint(ObservableCollection<DataPoint> points, DateTime x, double y)
        {
            points.Add(new DataPoint(DateTimeAxis.ToDouble(x), y));
        }

        /// <summary>
        /// Also stores the setup so later ticks poll the same one. It reads live values and
        /// settings in one batch and then deserializes both. Errors are shown, and polling still
        /// restarts.
        /// </summary>
        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var r_df = cfg.OpenFeeder();
            if (r_df.IsError)
            {
                return;
            }
            DataFeeder df = r_df.Data;
            string read = setupNumber == SetupN.First ? "read" : "read1";
            if (df != null)
            {
                try
                {
                    var list = new System.Collections.Generic.List<XmlElement>();
                    foreach (var valuesItem in ActualValues)
                    {
                        list.Add(valuesItem.XmlElement);
                    }
                    foreach (var settingsItem in Settings)
                    {
                        list.Add(settingsItem.XmlElement);
                    }
                    df.ReadXmlData(list.ToArray(), progress, setupNumber == SetupN.First, token);
                    foreach (var valuesItem in ActualValues)
                    {
                        valuesItem.Deserialize(read);
                    }
                    foreach (var settingsItem in Settings)
                    {
                        settingsItem.Deserialize(read);
                    }
                }
                catch (Exception e)
                {
                    MessageWindow.Show(e.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                df.Uninit();
            }
            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Stores the setup for later ticks. It copies each setting's current UI value into its
        /// "read" or "read1" attribute, then writes the settings only; live values are never
        /// written.
        /// </summary>
        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var r_df = cfg.OpenFeeder();
            if (r_df.IsError)
            {
                return;
            }
            DataFeeder df = r_df.Data;
            string read = setupNumber == SetupN.First ? "read" : "read1";
            if (df != null)
            {
                try
                {
                    var list = new System.Collections.Generic.List<XmlElement>();
                    foreach (var settingsItem in Settings)
                    {
                        list.Add(settingsItem.XmlElement);
                        // Serializing before WriteXmlData is what puts the edited UI values into
                        // the XML that gets sent.
                        settingsItem.Serialize(read);
                    }
                    df.WriteXmlData(list.ToArray(), progress, setupNumber == SetupN.First, token);
                }
                catch (Exception e)
                {
                    MessageWindow.Show(e.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                df.Uninit();
            }
            UpdaterStart(UpdateTime);
        }
    }
}
