/*
 * Shows and edits a drive's digital input and output relay settings, which are kept as item
 * elements in the device's settings XML. The constructor builds one RelayModel1 per known item, a
 * separate PlotRelay for a frequency plot, and two XmlProperty values for the raw input and output
 * words. On each updater tick the plot points are rebuilt on the UI thread and the relay states
 * are refreshed from two device registers. ReadData and the two WriteData overloads stop that
 * updater, move selected values between the XML and the device through a DataFeeder, then restart
 * it, and each operation releases its own feeder with Uninit in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Configurator;
using modernFVC.Common;
using modernFVC.Views.m01;
using modernFVC.Views;

namespace modernFVC.ViewModels.VFD1
{
    public class DigitalViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// cfg is the device configuration whose settings XML backs every relay; df holds the
        /// feeder of the operation in progress and is replaced each time one is opened.
        /// </summary>
        protected Device cfg;
        protected DataFeeder df;
        protected Task task;

        private XmlProperty<double> _inputValue;
        private XmlProperty<double> _outputValue;
        private RelayModel1 _plotRelay;

        #endregion Fields

        #region Properties


        /// <summary>
        /// Raw 16-bit input word as last read in UpdateRelaysState; its bits 0 to 6 drive the State
        /// of relays 0 to 6.
        /// </summary>
        public XmlProperty<double> InputValue
        {
            get => _inputValue;
            private set
            {
                if (Equals(_inputValue, value)) return;
                _inputValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raw 16-bit output word; its bits 0, 1, 2 and 5 drive the State of relays 7 to 10.
        /// </summary>
        public XmlProperty<double> OutputValue
        {
            get => _outputValue;
            private set
            {
                if (Equals(_outputValue, value)) return;
                _outputValue = value;
                OnPropertyChanged();
            }
        }

        public ICommand WriteExtendedSettings { get; }

        public ICommand WriteComboItemCommand { get; }

        public ObservableCollection<RelayModel1> Relays { get; } = new ObservableCollection<RelayModel1>();

        public ObservableCollection<RelayModel> OutputRelays { get; } = new ObservableCollection<RelayModel>();

        #endregion Properties

        #region Constructors
        public DigitalViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            InitRelays();
            WriteComboItemCommand = new ActionCommand(obj =>
            {
                WriteData(obj as RelayModel1);
            }, true);

            InputValue = InitParam("D0.07");
            OutputValue = InitParam("D0.08");
        }

        private XmlProperty<double> InitParam(string paramNumber)
        {
            // Because the inner XPath starts with //, it searches from the document root rather
            // than only under the DIDO item, but the DIDO item must still exist, since calling
            // SelectSingleNode on a null result throws NullReferenceException.
            var element = (XmlElement) ((XmlElement) cfg.settings.SelectSingleNode("//item[@id='DIDO']")).SelectSingleNode($"//item[@number='{paramNumber}']");
            return new XmlProperty<double>
            {
                XmlElement = element,
                Title = element.GetAttribute("name"),
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            };
        }

        #endregion Constructors

        #region Properties
        

        public RelayModel1 PlotRelay
        {
            get => _plotRelay;
            private set
            {
                if (Equals(_plotRelay, value)) return;
                _plotRelay = value;
                OnPropertyChanged();
            }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// The order of these lookups fixes each relay's index in Relays, and UpdateRelaysState
        /// relies on it: 5.00 to 5.05 become indices 0 to 5, 5.10 becomes 6, and 6.01, 6.02, 6.03
        /// and 6.06 become 7 to 10. AddToRelays skips an item missing from the XML, which shifts
        /// every later index down by one.
        /// </summary>
        protected virtual void InitRelays()
        {
            var element = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5.00']");
            AddToRelays(Relays, element);

            element = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5.01']");
            AddToRelays(Relays, element);

            element = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5.02']");
            AddToRelays(Relays, element);

            element = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5.03']");
            AddToRelays(Relays, element);

            element = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5.04']");
            AddToRelays(Relays, element);

            element = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5.05']");
            AddToRelays(Relays, element);
            
            element = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5.10']");
            AddToRelays(Relays, element);

            // PlotRelay is not added to Relays; it only carries the settings and point collection
            // that UpdatePoints reads.
            PlotRelay = new RelayModel1
            {
                ExtendedSettings = new RelaySettings1
                {
                    Points = new ObservableCollection<OxyPlot.DataPoint>(),
                }
            };

            element = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='6.01']");
            AddToRelays(Relays, element);

            element = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='6.02']");
            AddToRelays(Relays, element);

            element = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='6.03']");
            AddToRelays(Relays, element);
            
            element = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='6.06']");
            AddToRelays(Relays, element);
        }


        /// <summary>
        /// Runs once per updater cycle: the plot refresh is marshalled to the UI thread when one is
        /// set, and the tick's result is the outcome of the register read.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            uiThread?.Invoke(UpdatePoints);
            
            return UpdateRelaysState(token);
        }

        private void UpdatePoints()
        {
            // When PlotRelay or its settings are null, the null-conditional chain skips each call
            // with its arguments, so a null extendedSettings is never dereferenced.
            PlotRelay?.ExtendedSettings?.Points.Clear();
            var extendedSettings = PlotRelay?.ExtendedSettings;
            // The plot gets exactly two points, with frequency on x and setup on y; for example,
            // Frequency1 10 and Setup1 0.5 give the point (10, 0.5).
            PlotRelay?.ExtendedSettings?.Points.Add(new OxyPlot.DataPoint(extendedSettings.Frequency1, extendedSettings.Setup1));
            PlotRelay?.ExtendedSettings?.Points.Add(new OxyPlot.DataPoint(extendedSettings.Frequency2, extendedSettings.Setup2));
        }

        /// <summary>
        /// Returns true only when both registers were read and all eleven relay states assigned; an
        /// undefined setup, an unavailable feeder, cancellation or any exception gives false.
        /// </summary>
        protected virtual bool UpdateRelaysState(CancellationToken token)
        {
            var result = false;
            
            if (SetupNumber == SetupN.Undefined)
                return result;

            df = cfg.OpenFeeder(readAllSetup: true);
            if (df == null)
                return result;
            
            if (df != null)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    
                    var input = df.ReadUInt16(53255);
                    var output = df.ReadUInt16(53256);

                    InputValue.Value = input;
                    OutputValue.Value = output;

                    // BitConverter.GetBytes on a ushort yields two bytes, and BitArray numbers
                    // bits from the least significant bit of the first byte, so on a little-endian
                    // machine index n is bit n of the value; for example, input 5 (binary 101)
                    // turns relays 0 and 2 on and relay 1 off.
                    var inputBits = new BitArray(System.BitConverter.GetBytes(input));
                    var outputBits = new BitArray(System.BitConverter.GetBytes(output));
                    
                    // ElementAt throws ArgumentOutOfRangeException when fewer than eleven relays
                    // were created, and the general catch below reports it in a message window.
                    Relays.ElementAt(0).State = inputBits[0];
                    Relays.ElementAt(1).State = inputBits[1];
                    Relays.ElementAt(2).State = inputBits[2];
                    Relays.ElementAt(3).State = inputBits[3];
                    Relays.ElementAt(4).State = inputBits[4];
                    Relays.ElementAt(5).State = inputBits[5];
                    Relays.ElementAt(6).State = inputBits[6];
                    Relays.ElementAt(7).State = outputBits[0];
                    Relays.ElementAt(8).State = outputBits[1];
                    Relays.ElementAt(9).State = outputBits[2];
                    Relays.ElementAt(10).State = outputBits[5];

                    result = true;
                }
                catch (OperationCanceledException)
                {
                    df.Uninit();
                }
                catch (System.Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {
                    df?.Uninit();
                }
            }

            return result;
        }

        /// <summary>
        /// Items whose element is null are ignored; otherwise the model takes its choices from
        /// GetItemValues1 and its title from the name attribute with the ", цифровой вход" suffix
        /// removed. When extended is true, the new model also gets empty plot settings and replaces
        /// PlotRelay.
        /// </summary>
        protected void AddToRelays(IList<RelayModel1> relays, XmlElement item, bool extended = false)
        {
            if (item != null)
            {
                var model = new RelayModel1
                {
                    XmlElement = item,
                    Items = GetItemValues1(item),
                    Title = item.GetAttribute("name").Replace(", цифровой вход", ""),
                };
                if (extended)
                {
                    model.ExtendedSettings = new RelaySettings1
                    {
                        Points = new ObservableCollection<OxyPlot.DataPoint>()
                    };
                    PlotRelay = model;
                }
                Relays.Add(model);
            }
        }
        
        /// <summary>
        /// Restores each relay's selection from the attribute that ParamWrite.SetupTag returns for
        /// the current setup. int.TryParse leaves realValue at 0 when the attribute is absent or
        /// not numeric, so such a relay selects the item whose Value is 0, or null if there is
        /// none.
        /// </summary>
        public void ReloadFromProject()
        {
            var attrib = ParamWrite.SetupTag(SetupNumber != SetupN.Setup2);

            foreach (var model in Relays)
            {
                int.TryParse(model.XmlElement.GetAttribute(attrib), out var realValue);
                model.SelectedItem = model.Items.FirstOrDefault(x => x.Value == realValue);
            }
        }
        
        protected override void VisibleChanged(bool visible)
        {
            if (visible)
            {
                ReloadFromProject();
            }
            base.VisibleChanged(visible);
        }

        /// <summary>
        /// The updater is stopped so no tick opens a feeder during the read. If no feeder can be
        /// opened, it restarts only when the view is visible, and for an undefined setup it stays
        /// stopped.
        /// </summary>
        public async Task ReadData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;

            if (SetupNumber == SetupN.Undefined)
                return;

            df = cfg.OpenFeeder(readAllSetup: false);
            if (df == null)
            {
                if (Visible)
                {
                    UpdaterStart(UpdateTime);
                }
                
                return;
            }
            
            if (df != null)

            {
                try
                {
                    var list = new List<XmlElement>();
                    foreach (var model in Relays)
                    {
                        list.Add(model.XmlElement);
                    }
                    // The boolean is true only for Setup1; afterwards selections are taken from
                    // "read1" for Setup2 and from "read" for any other setup.
                    df.ReadXmlData(list.ToArray(), progress, setupNumber == SetupN.Setup1, token, false);

                    var attrib = setupNumber == SetupN.Setup2 ? "read1" : "read";

                    for (var i = 0; i < list.Count; i++)
                    {
                        int.TryParse(Relays[i].XmlElement.GetAttribute(attrib), out var realValue);
                        Relays[i].SelectedItem = Relays[i].Items.FirstOrDefault(x => x.Value == realValue);
                    }

                }
                catch (System.Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {
                    df?.Uninit();
                }
            }
            
            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Writes one relay's selection immediately, always against setup 1 and its "read"
        /// attribute, whatever setup was active before.
        /// </summary>
        public async Task WriteData(RelayModel1 relay)
        {
            UpdaterStop();
            SetupNumber = SetupN.Setup1;
            if (SetupNumber == SetupN.Undefined)
                return;
            
            df = cfg.OpenFeeder(readAllSetup: false);
            if (df == null)
            {
                if (Visible)
                {
                    UpdaterStart(UpdateTime);
                }
                return;
            }

            if (df != null)
            
            {

                try
                {
                    // When the helper reports true, the write is abandoned; returning here still
                    // runs the finally block, so the feeder is released and the updater restarted
                    // once.
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, df))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }
                    
                    const string attrib = "read";
                    relay.XmlElement.SetAttribute(attrib, relay.SelectedItem?.Value.ToString());
                    
                    
                    df.WriteXmlData(new [] { relay.XmlElement }, default(CancellationToken), new Progress<int>(), true);
                }
                catch (System.Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {
                    df?.Uninit();
                }
            }

            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Writes every relay's selection for the given setup: the elements are first read from the
        /// device, then their setup attribute is overwritten from SelectedItem, and then all of
        /// them are written back in one call.
        /// </summary>
        public async Task WriteData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            if (SetupNumber == SetupN.Undefined)
                return;
            
            df = cfg.OpenFeeder(readAllSetup: false);
            if (df == null)
            {
                if (Visible)
                {
                    UpdaterStart(UpdateTime);
                }
                return;
            }

            if (df != null)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, df))
                    {
                        UpdaterStart(UpdateTime);
                        return;
                    }
                    
                    var list = new List<XmlElement>();
                    foreach (var model in Relays)
                    {
                        list.Add(model.XmlElement);
                    }
                    // Progress 1 is reported before the read so the caller sees activity; the same
                    // progress object is then handed to WriteXmlData.
                    progress.Report(1);

                    df.ReadXmlData(list.ToArray(), token, setupNumber == SetupN.Setup1, false);

                    var attrib = setupNumber == SetupN.Setup2 ? "read1" : "read";

                    for (var i = 0; i < list.Count; i++)
                    {
                        var model = Relays[i];
                        model.XmlElement.SetAttribute(attrib, model.SelectedItem?.Value.ToString());
                    }
                    df.WriteXmlData(list.ToArray(), default(CancellationToken), progress, setupNumber == SetupN.Setup1);

                    await Task.Delay(100);

                }
                catch (System.Exception ex)
                {
                    // Unlike the other handlers, this one shows ex.ToString(), which includes the
                    // exception type and stack trace.
                    MessageWindow.Show(ex.ToString(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {
                    df?.Uninit();
                }
            }
            
            UpdaterStart(UpdateTime);
        }

        #endregion Methods
    }
}
