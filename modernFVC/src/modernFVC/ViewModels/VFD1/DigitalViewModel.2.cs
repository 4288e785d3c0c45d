/*
 * Presents a drive's digital input and output settings as a list of relay rows and keeps them in
 * step with the device. The constructor builds Relays from configuration items and binds two raw
 * status parameters. UpdateTick runs on each base updater tick: it redraws the plot points on the
 * UI thread, then polls two status registers and splits their bits into each relay's State.
 * ReadData and both WriteData overloads stop the updater, open a DataFeeder into the shared df
 * field, and move relay selections between the XML elements and the device. They then release the
 * feeder and restart polling. Positions in Relays must match the bit mapping in UpdateRelaysState.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows;
using Configurator;
using OxyPlot;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Xml;
using modernFVC.Common;
using Jalmenex.Base;
using modernFVC.Models;
using modernFVC.Views;
using modernFVC.Views.m01;

namespace modernFVC.ViewModels.VFD1
{
    public class DigitalViewModel : BaseViewModel
    {
        /// <summary>
        /// Configuration whose settings document supplies every XmlElement used here and which
        /// opens the DataFeeder connections.
        /// </summary>
        protected Device cfg;
        /// <summary>
        /// Reassigned by each device operation and released with Uninit when that operation
        /// finishes.
        /// </summary>
        protected DataFeeder df;
        protected Task task;
        
        private XmlProperty<double> _inputValue;
        
        /// <summary>
        /// Holds the first raw status word after each successful poll; its XmlElement comes from
        /// parameter 0.07.
        /// </summary>
        public XmlProperty<double> InputValue
        {
            get { return _inputValue; }
            private set
            {
                if (Equals(_inputValue, value)) return;
                _inputValue = value;
                OnPropertyChanged();
            }
        }
        
        private XmlProperty<double> _outputValue;
        /// <summary>
        /// Holds the second raw status word after each successful poll; its XmlElement comes from
        /// parameter 0.08.
        /// </summary>
        public XmlProperty<double> OutputValue
        {
            get { return _outputValue; }
            private set
            {
                if (Equals(_outputValue, value)) return;
                _outputValue = value;
                OnPropertyChanged();
            }
        }
        
        public ICommand WriteExtendedSettings { get; }
        
        public ICommand WriteComboItemCommand { get; }
        
        /// <summary>
        /// Relay rows in the order InitRelays adds them; UpdateRelaysState, ReadData and WriteData
        /// all address them by index.
        /// </summary>
        public ObservableCollection<RelayModel1> Relays { get; } = new ObservableCollection<RelayModel1>();
        
        public ObservableCollection<RelayModel> OutputRelays { get; } = new ObservableCollection<RelayModel>();

        

        public DigitalViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            InitRelays();

            // The returned task is discarded; WriteData reports its own errors in a message
            // window.
            WriteComboItemCommand = new ActionCommand(obj =>
            {
                WriteData(obj as RelayModel1);
            }, true);
            
            InputValue = InitParam("0.07");
            OutputValue = InitParam("0.08");
        }

        /// <summary>
        /// Builds a double-valued XmlProperty over the item whose number attribute equals
        /// paramNumber, titled by its name attribute. The inner query starts with //, which in
        /// XPath searches from the document root, so the number is matched anywhere in the
        /// document. A missing DIDO item or a missing number item leads to a
        /// NullReferenceException.
        /// </summary>
        private XmlProperty<double> InitParam(string paramNumber)
        {
            var element = (XmlElement)((XmlElement)cfg.settings.SelectSingleNode("//item[@id='DIDO']"))
                .SelectSingleNode($"//item[@number='{paramNumber}']");

            return new XmlProperty<double>
            {
                XmlElement = element,
                Title = element.GetAttribute("name"),
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer,
            };
        }
        
        private RelayModel1 _plotRelay;
        /// <summary>
        /// Source of the two-point plot drawn by UpdatePoints; AddToRelays replaces it only when
        /// called with extended set.
        /// </summary>
        public RelayModel1 PlotRelay
        {
            get { return _plotRelay; }
            private set
            {
                if (Equals(_plotRelay, value)) return;
                _plotRelay = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Looks up the relay items by number and appends the found ones in a fixed order:
        /// 5.00–5.05 and 5.10 become indices 0–6, 6.01–6.03 become 7–9, and 6.06 becomes 10. A
        /// missing item is skipped, which shifts every later index and leaves fewer than the 11
        /// rows UpdateRelaysState expects.
        /// </summary>
        protected virtual void InitRelays()
        {
            XmlElement element = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5.00']");
            AddToRelays(Relays, element);
            element = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5.01']");
            AddToRelays(Relays, element);
            element = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5.02']");
            AddToRelays(Relays, element);
            element = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5.03']");
            AddToRelays(Relays, element);
            element = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5.04']");
            AddToRelays(Relays, element);
            element = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5.05']");
            AddToRelays(Relays, element);
            element = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5.10']");
            AddToRelays(Relays, element);
            
            // Placeholder with an empty point list so UpdatePoints has settings to read; no call
            // below passes extended, so it stays in place.
            PlotRelay = new RelayModel1 { ExtendedSettings = new RelaySettings1() { Points = new ObservableCollection<DataPoint>() } };
            element = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6.01']");
            AddToRelays(Relays, element);
            element = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6.02']");
            AddToRelays(Relays, element);
            element = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6.03']");
            AddToRelays(Relays, element);
            element = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6.06']");
            AddToRelays(Relays, element);
        }

        /// <summary>
        /// Points are rebuilt through uiThread, when one is set, before the relay registers are
        /// polled on the calling thread; the poll's success flag is returned to the base updater.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            uiThread?.Invoke(UpdatePoints);

            return UpdateRelaysState(token);
        }

        
        /// <summary>
        /// Replaces the plot with exactly two points, (Frequency1, Setup1) and (Frequency2,
        /// Setup2), forming a single segment. If PlotRelay or its settings are null, each
        /// null-conditional chain stops before its arguments are evaluated, so nothing is added.
        /// </summary>
        private void UpdatePoints()
        {
            PlotRelay?.ExtendedSettings?.Points.Clear();
            var settings = PlotRelay?.ExtendedSettings;
            PlotRelay?.ExtendedSettings?.Points.Add(new DataPoint(settings.Frequency1, settings.Setup1));
            PlotRelay?.ExtendedSettings?.Points.Add(new DataPoint(settings.Frequency2, settings.Setup2));
        }
        
        /// <summary>
        /// Returns true only when both words were read and every relay state was set. No setup, a
        /// feeder error, cancellation or any exception gives false.
        /// </summary>
        protected virtual bool UpdateRelaysState(CancellationToken token)
        {
            bool status = false;
            if (SetupNumber == SetupN.None) return status;
            var result = cfg.OpenFeeder(null, false, true);
            if (result.IsError) return status;
            df = result.Data;
            if (df != null)
            {
                try
                {
                    token.ThrowIfCancellationRequested();

                    // Both words are read before anything is assigned, so a failure in the second
                    // read leaves the previous values and states untouched.
                    ushort state1 = df.ReadUInt16(53255);
                    ushort state2 = df.ReadUInt16(53256);

                    InputValue.Value = state1;
                    OutputValue.Value = state2;

                    // BitConverter gives the bytes in machine order, and BitArray numbers bits
                    // from the least significant bit of the first byte. On a little-endian
                    // machine, index k is therefore bit k of the word. Example: state1 = 5 (binary
                    // 101) turns relays 0 and 2 on and relays 1 and 3–6 off.
                    var state1Array = new BitArray(BitConverter.GetBytes(state1));
                    var state2Array = new BitArray(BitConverter.GetBytes(state2));
                    
                    Relays.ElementAt(0).State = state1Array[0];
                    Relays.ElementAt(1).State = state1Array[1];
                    Relays.ElementAt(2).State = state1Array[2];
                    Relays.ElementAt(3).State = state1Array[3];
                    Relays.ElementAt(4).State = state1Array[4];
                    Relays.ElementAt(5).State = state1Array[5];
                    Relays.ElementAt(6).State = state1Array[6];

                    // Only bits 0–2 and 5 of the second word are used, feeding rows 7–10. If
                    // Relays has fewer than 11 rows, ElementAt throws after the earlier rows were
                    // updated, and the error window is shown.
                    Relays.ElementAt(7).State = state2Array[0];
                    Relays.ElementAt(8).State = state2Array[1];
                    Relays.ElementAt(9).State = state2Array[2];
                    Relays.ElementAt(10).State = state2Array[5];

                    status = true;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation releases the feeder and returns false at once, without the
                    // error window.
                    df.Uninit();
                    return status;
                }
                catch (Exception exception)
                {
                    MessageWindow.Show(exception.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                df?.Uninit();
            }

            return status;
        }
        
        /// <summary>
        /// Wraps a configuration item in a RelayModel1 with its selectable values and a title that
        /// has a fixed suffix removed, then appends it to Relays. A null item adds nothing. With
        /// extended set, the row also gets an empty point list and becomes PlotRelay.
        /// </summary>
        protected void AddToRelays(IList<RelayModel1> relays, XmlElement item, bool extended = false)
        {
            if (item != null)
            {
                RelayModel1 relayModel = new RelayModel1
                {
                    XmlElement = item,
                    Items = GetItemValues1(item),
                    Title = item.GetAttribute("name").Replace(", цифровой вход", ""),
                };

                if (extended)
                {
                    relayModel.ExtendedSettings = new RelaySettings1(){ Points = new ObservableCollection<DataPoint>()};
                    PlotRelay = relayModel;
                }

                Relays.Add(relayModel);
            }
        }

        /// <summary>
        /// Loads the stored choice of every relay for the given setup. The body has no await, so it
        /// runs to completion synchronously on the caller. ReadXmlData fills each element's read
        /// attribute for Setup1, or read1 otherwise, and that attribute selects the matching item.
        /// </summary>
        public async Task ReadData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            if (SetupNumber == SetupN.None) return;
            var result = cfg.OpenFeeder(null);
            if (result.IsError) return;
            df = result.Data;
            if (df != null)
            {
                try
                {
                    List<XmlElement> elements = new List<XmlElement>();

                    foreach (RelayModel1 item in Relays)
                    {
                        elements.Add(item.XmlElement);
                    }

                    df.ReadXmlData(elements.ToArray(), progress, setupNumber == SetupN.Setup1, token);

                    string setUp = (setupNumber == SetupN.Setup1) ? "read" : "read1";
                    
                    for (int i = 0; i < elements.Count; i++)
                    {
                        // Relays[i] and elements[i] are the same row because elements was filled
                        // from Relays in order. An unparsable attribute yields 0, and a value with
                        // no matching item leaves SelectedItem null.
                        int.TryParse(Relays[i].XmlElement.GetAttribute(setUp), out int realValue);
                        
                        Relays[i].SelectedItem = Relays[i].Items.FirstOrDefault(x => x.Value == realValue);
                    }
                }
                catch (Exception exception)
                {
                    MessageWindow.Show(exception.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                df?.Uninit();
            }

            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Writes one relay's selection, always as Setup1, so the None check below cannot return.
        /// If DeviceHelper.CheckAndHandleRunningState returns true, the write is aborted, the
        /// feeder is released and polling resumes.
        /// </summary>
        public async Task WriteData(RelayModel1 relayModel1)
        {
            
            
            UpdaterStop();
            SetupNumber = SetupN.Setup1;
            if (SetupNumber == SetupN.None) return;
            
            var result = cfg.OpenFeeder(null);
            
            if (result.IsError) return;
            
            df = result.Data;
            if (df != null)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, df))
                    {
                        df.Uninit();
                        UpdaterStart(UpdateTime);
                        return;
                    }

                    // The chosen value goes into the read attribute, the one used for Setup1. A
                    // null relayModel1 throws here, and the catch reports it.
                    relayModel1.XmlElement.SetAttribute("read", relayModel1.SelectedItem?.Value.ToString());
                    df.WriteXmlData(new[] { relayModel1.XmlElement }, default(CancellationToken), new Progress<int>(), true);
                    
                }
                catch (Exception exception)
                {
                    MessageWindow.Show(exception.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                df?.Uninit();
            }

            UpdaterStart(UpdateTime);
        }
        

        /// <summary>
        /// Writes every relay's selection for the given setup in one batch, behind the same
        /// running-state guard as the single-relay write.
        /// </summary>
        public async Task WriteData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            if (SetupNumber == SetupN.None) return;
            var result = cfg.OpenFeeder(null);
            if (result.IsError) return;

            df = result.Data;
            if (df != null)
            {
                try
                {
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, df))
                    {
                        df.Uninit();
                        UpdaterStart(UpdateTime);
                        return;
                    }
                    
                    List<XmlElement> elements = new List<XmlElement>();

                    foreach (RelayModel1 item in Relays)
                    {
                        elements.Add(item.XmlElement);
                    }
                    
                    // Progress starts at 1, and the device values are read into the elements
                    // first. Only the setup's attribute, read or read1, is then overwritten with
                    // each row's selection before the whole batch is written.
                    progress.Report(1);
                    df.ReadXmlData(elements.ToArray(), token, setupNumber == SetupN.Setup1);
                    
                    string setUp = (setupNumber == SetupN.Setup1) ? "read" : "read1";
                    
                    for (int i = 0; i < elements.Count; i++)
                    {
                        elements[i].SetAttribute(setUp, Relays[i].SelectedItem?.Value.ToString());
                    }
                    df.WriteXmlData(elements.ToArray(), default(CancellationToken), progress, setupNumber == SetupN.Setup1);
                    // This pause is the only await in the class; it delays releasing the feeder by
                    // 100 ms after the batch write.
                    await Task.Delay(100);
                }
                catch (Exception exception)
                {
                    // Unlike the other handlers, this one shows the full exception text, including
                    // the stack trace.
                    MessageWindow.Show(exception.ToString(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                df?.Uninit();
            }

            UpdaterStart(UpdateTime);
        }
    }
}
