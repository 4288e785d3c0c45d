/*
 * Presents a device's digital-input relays and a two-point frequency/setup curve for editing and
 * live monitoring. Construction builds Relays from configuration XML items, plus a separate
 * PlotRelay whose settings bind four numeric items. A periodic tick redraws the curve and polls
 * two device registers into each relay's State. ReadData, both WriteData overloads and
 * WriteExtendedSettings follow one pattern: stop the updater, open a DataFeeder into the shared df
 * field, exchange XML elements with the device, show any exception in a message window, release
 * the feeder, and restart the updater unless they returned early. The elements' "read" attribute
 * is the store that links device values to each relay's SelectedItem.
 */
using Configurator;
using modernFVC.Common;
using modernFVC.Models;
using modernFVC.Views;
using modernFVC.Views.m01;
using Jalmenex.Base;
using OxyPlot;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace modernFVC.ViewModels.m01
{
	public class DigitalViewModel : BaseViewModel
	{
		protected Device cfg;

		/// <summary>
		/// Replaced by every device operation and released with Uninit before that operation ends,
		/// so it does not hold an open connection between calls.
		/// </summary>
		protected DataFeeder df;

		protected Task task;

		public ObservableCollection<RelayModel1> Relays { get; } = new ObservableCollection<RelayModel1>();

		public ICommand WriteComboItemCommand { get; }

		public ICommand WriteExtendedSettingsCommand { get; }

		public DigitalViewModel(Device cfg, UiThread uiThread)
			: base(uiThread)
		{
			this.cfg = cfg;
			// Both commands take the bound item as a loosely typed parameter; a mismatched type
			// arrives as null through the as-casts.
			WriteExtendedSettingsCommand = new ActionCommand(delegate(object obj)
			{
				IXmlProperty property = obj as IXmlProperty;
				_ = WriteExtendedSettings(property);
			}, true);
			WriteComboItemCommand = new ActionCommand(delegate(object obj)
			{
				WriteData(obj as RelayModel1);
			}, true);
			InitRelays();
			// Polling interval handed to UpdaterStart after every device operation.
			UpdateTime = TimeSpan.FromSeconds(2.0);
		}

		/// <summary>
		/// Each time the view is shown, every relay's selection is rebuilt from its "read"
		/// attribute. An unparsable or missing attribute leaves 0, so an item with Value 0 is
		/// selected if one exists, otherwise none.
		/// </summary>
		protected override void VisibleChanged(bool visible)
		{
			base.VisibleChanged(visible);
			if (!visible)
			{
				return;
			}
			foreach (RelayModel1 relay in Relays)
			{
				int.TryParse(relay.XmlElement.GetAttribute("read"), out var result);
				relay.SelectedItem = relay.Items.FirstOrDefault((ItemValue x) => x.Value == result);
			}
			PlotRelay?.ExtendedSettings?.Deserialize();
		}

		private RelayModel1? _plotRelay;

		public RelayModel1? PlotRelay
		{
			get
			{
				return this._plotRelay;
			}
			private set
			{
				if (Equals(this._plotRelay, value))
				{
					return;
				}

				this._plotRelay = value;
				this.OnPropertyChanged(nameof(PlotRelay));
			}
		}

		/// <summary>
		/// The order of the AddToRelays calls fixes relay indexes 0–5, which UpdateRelaysState
		/// relies on when it maps register bits.
		/// </summary>
		protected virtual void InitRelays()
		{
			XmlElement xmlElement;
			xmlElement = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5.00']");
			AddToRelays(Relays, xmlElement);
			xmlElement = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5.01']");
			AddToRelays(Relays, xmlElement);
			xmlElement = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5.02']");
			AddToRelays(Relays, xmlElement);
			xmlElement = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='5.03']");
			AddToRelays(Relays, xmlElement);
            // This plot model is not added to Relays; it exists only to carry the curve settings.
            PlotRelay = new RelayModel1
            {
                ExtendedSettings = new RelaySettings1
                {
                    Points = new ObservableCollection<DataPoint>()
                }
            };
            xmlElement = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6.21']");
			AddToRelays(Relays, xmlElement);
			xmlElement = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6.22']");
			AddToRelays(Relays, xmlElement);
			// The curve's first point is (5.31, 5.32) and its second is (5.33, 5.34), as paired in
			// UpdatePoints.
			PlotRelay.ExtendedSettings.Frequency1 = CreateXmlProperty(cfg, "5.31");
			PlotRelay.ExtendedSettings.Frequency2 = CreateXmlProperty(cfg, "5.33");
			PlotRelay.ExtendedSettings.Setup1 = CreateXmlProperty(cfg, "5.32");
			PlotRelay.ExtendedSettings.Setup2 = CreateXmlProperty(cfg, "5.34");
		}

		/// <summary>
		/// Wraps one configuration item as a double-valued property. If no item has the given
		/// number, GetAttribute is called on null and throws.
		/// </summary>
		private static XmlProperty<double> CreateXmlProperty(Device cfg, string paramNumber)
		{
			XmlElement xmlElement = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='" + paramNumber + "']");
			return new XmlProperty<double>
			{
				XmlElement = xmlElement,
				Title = xmlElement.GetAttribute("name"),
				Serializer = XmlSerializers.DoubleSerializer,
				Deserializer = XmlSerializers.DoubleDeserializer
			};
		}

		/// <summary>
		/// Redraws the curve on the UI thread before polling the device. The tick's result is true
		/// only when both registers were read.
		/// </summary>
		protected override bool UpdateTick(CancellationToken token)
		{
			uiThread?.Invoke(UpdatePoints);
			return UpdateRelaysState(token);
		}

		/// <summary>
		/// Rebuilds the curve from scratch each tick, so Points always holds exactly the two
		/// current points. For example, Frequency1=50 and Setup1=10 give the first point (50, 10).
		/// </summary>
		private void UpdatePoints()
		{
			PlotRelay?.ExtendedSettings?.Points.Clear();
			RelaySettings1 extendedSettings = PlotRelay?.ExtendedSettings;
			PlotRelay?.ExtendedSettings?.Points.Add(new DataPoint(extendedSettings.Frequency1.Value, extendedSettings.Setup1.Value));
			PlotRelay?.ExtendedSettings?.Points.Add(new DataPoint(extendedSettings.Frequency2.Value, extendedSettings.Setup2.Value));
		}

		/// <summary>
		/// Returns false without touching the device when no setup is chosen or the feeder cannot
		/// be opened.
		/// </summary>
		protected virtual bool UpdateRelaysState(CancellationToken token)
		{
			bool result = false;
			if (SetupNumber == SetupN.SetupUnknown)
			{
				return result;
			}
			Result<DataFeeder> result2 = cfg.OpenFeeder(null, firstConnect: false, setupGalvanicInterface: false);
			if (result2.IsError)
			{
				return result;
			}
			df = result2.Data;
			if (df != null)
			{
				try
				{
					token.ThrowIfCancellationRequested();
					token.ThrowIfCancellationRequested();
					ushort value = df.ReadUInt16(8462, 0);
					ushort value2 = df.ReadUInt16(8463, 0);
					// BitConverter follows machine byte order; on a little-endian machine bit 0 is
					// the register's lowest bit. For example, register 8462 = 0x0005 turns relays
					// 0 and 2 on and relays 1 and 3 off.
					BitArray bitArray = new BitArray(BitConverter.GetBytes(value));
					BitArray bitArray2 = new BitArray(BitConverter.GetBytes(value2));
					// ElementAt is positional, so these lines expect all six relays from
					// InitRelays to be present, in that order.
					Relays.ElementAt(0).State = bitArray[0];
					Relays.ElementAt(1).State = bitArray[1];
					Relays.ElementAt(2).State = bitArray[2];
					Relays.ElementAt(3).State = bitArray[3];
					Relays.ElementAt(4).State = bitArray2[0];
					Relays.ElementAt(5).State = bitArray2[1];
					result = true;
				}
				catch (OperationCanceledException)
				{
					df.Uninit();
					return result;
				}
				catch (Exception ex)
				{
					MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				df?.Uninit();
			}
			return result;
		}

		/// <summary>
		/// Null items, which come from numbers absent in the configuration, are skipped silently.
		/// The new model is always appended to the Relays property.
		/// </summary>
		protected void AddToRelays(IList<RelayModel1> relays, XmlElement item, bool extended = false)
		{
			if (item != null)
			{
				RelayModel1? relayModel = new RelayModel1
				{
					XmlElement = item,
					Items = BaseViewModel.GetItemValues1(item),
					Title = item.GetAttribute("name").Replace(", цифровой вход", "")
				};
				if (extended)
				{
					relayModel.ExtendedSettings = new RelaySettings1
					{
						Points = new ObservableCollection<DataPoint>()
					};
					// With extended set, this relay replaces the current PlotRelay and gets an
					// empty points collection.
					PlotRelay = relayModel;
				}
				Relays.Add(relayModel);
			}
		}

		public async Task ReadData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
		{
			// The updater is stopped first so the polling tick and this read do not use df at the
			// same time. It stays stopped if the method returns early.
			UpdaterStop();
			SetupNumber = setupNumber;
			if (SetupNumber == SetupN.SetupUnknown)
			{
				return;
			}
			Result<DataFeeder> result = cfg.OpenFeeder(null, firstConnect: false, setupGalvanicInterface: false);
			if (result.IsError)
			{
				return;
			}
			df = result.Data;
			if (df != null)
			{
				try
				{
					List<XmlElement> list = new List<XmlElement>();
					foreach (RelayModel1 relay in Relays)
					{
                        list.Add(relay.XmlElement);
					}
					if (PlotRelay?.ExtendedSettings != null)
					{
						list.AddRange(PlotRelay?.ExtendedSettings.GetAllXmlElements());
					}
					// The final flag selects setup 1; after the read, selections are rebuilt from
					// the "read" attribute.
					df.ReadXmlData(list.ToArray(), progress, setupNumber == SetupN.Setup1, token);
					foreach (RelayModel1 relay2 in Relays)
					{
						int.TryParse(relay2.XmlElement.GetAttribute("read"), out var result2);
						relay2.SelectedItem = relay2.Items.FirstOrDefault((ItemValue x) => x.Value == result2);
					}
					PlotRelay?.ExtendedSettings?.Deserialize();
				}
				catch (Exception ex)
				{
					MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				df?.Uninit();
			}
			UpdaterStart(UpdateTime);
		}

		/// <summary>
		/// Pushes the UI selections for the chosen setup to the device. This is skipped when the
		/// device reports a running state.
		/// </summary>
		public async Task WriteData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
		{
			UpdaterStop();
			SetupNumber = setupNumber;
			if (SetupNumber == SetupN.SetupUnknown)
			{
				return;
			}
			Result<DataFeeder> result = cfg.OpenFeeder(null, firstConnect: false, setupGalvanicInterface: false);
			if (result.IsError)
			{
				return;
			}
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
					List<XmlElement> list = new List<XmlElement>();
                    foreach (RelayModel1 relay in Relays)
					{
                        list.Add(relay.XmlElement);
					}
					if (PlotRelay?.ExtendedSettings != null)
					{
						list.AddRange(PlotRelay?.ExtendedSettings.GetAllXmlElements());
					}
					progress.Report(1);
					// Elements are refreshed from the device first. Only the setup's selected
					// attribute is then overwritten from the UI, so the write sends the UI
					// choices.
					df.ReadXmlData(list.ToArray(), token, setupNumber == SetupN.Setup1);
					// Setup 1 stores values in "read" and any other setup in "read1".
					string text = ((setupNumber == SetupN.Setup1) ? "read" : "read1");
					foreach (RelayModel1 relay2 in Relays)
					{
                        XmlElement xmlElement = relay2.XmlElement;
						string name = text;
						ItemValue selectedItem = relay2.SelectedItem;
						xmlElement.SetAttribute(name, (selectedItem == null) ? null : selectedItem.Value.ToString());
					}
					PlotRelay?.ExtendedSettings?.Serialize();
					df.WriteXmlData(list.ToArray(), default(CancellationToken), progress, setupNumber == SetupN.Setup1);
					// Short pause after writing, before the feeder is released.
					await Task.Delay(100);
				}
				catch (Exception ex)
				{
					MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				df?.Uninit();
			}
			UpdaterStart(UpdateTime);
		}

		/// <summary>
		/// Writes one relay's selection to setup 1. SetupNumber is forced to Setup1, so the
		/// unknown-setup check cannot return here.
		/// </summary>
		public void WriteData(RelayModel1 relayModel1)
		{
			UpdaterStop();
			SetupNumber = SetupN.Setup1;
			if (SetupNumber == SetupN.SetupUnknown)
			{
				return;
			}
			Result<DataFeeder> result = cfg.OpenFeeder(null, firstConnect: false, setupGalvanicInterface: false);
			if (result.IsError)
			{
				return;
			}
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
					List<XmlElement> list = new List<XmlElement>();
					df.ReadXmlData(list.ToArray(), CancellationToken.None, true);
					// A relay with no selection writes an empty string.
					relayModel1.XmlElement.SetAttribute("read", relayModel1.SelectedItem?.Value.ToString() ?? "");
					df.WriteXmlData(new XmlElement[1] { relayModel1.XmlElement }, default(CancellationToken), new Progress<int>(), true);
				}
				catch (Exception ex)
				{
					MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				df?.Uninit();
			}
			UpdaterStart(UpdateTime);
		}

		/// <summary>
		/// Serialises a single curve property into its "read" attribute and writes only that
		/// element to setup 1.
		/// </summary>
		public async Task WriteExtendedSettings(IXmlProperty prop)
		{
			UpdaterStop();
			SetupNumber = SetupN.Setup1;
			if (SetupNumber == SetupN.SetupUnknown)
			{
				return;
			}
			Result<DataFeeder> result = cfg.OpenFeeder(null, firstConnect: false, setupGalvanicInterface: false);
			if (result.IsError)
			{
				return;
			}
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
					prop.Serialize("read");
					df.WriteXmlData(new XmlElement[1] { prop.XmlElement }, default(CancellationToken), new Progress<int>(), true);
				}
				catch (Exception ex)
				{
					MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				df?.Uninit();
			}
			UpdaterStart(UpdateTime);
		}
	}

	/// <summary>
	/// Bindable model of one relay or of the plot settings. Each setter raises PropertyChanged only
	/// when the value actually changes: by ordinal comparison for Title, by Equals for reference
	/// members, and by value for State.
	/// </summary>
	public class RelayModel1 : BaseViewModel, INotifyPropertyChanged
	{
		private string _title;

		private XmlElement _xmlElement;

		/// <summary>
		/// Live on/off state, set from the register bits by UpdateRelaysState.
		/// </summary>
		private bool _state;

		private ItemValue[]? _items;

		/// <summary>
		/// Choice shown in the UI; its Value is what the write operations store in the XML
		/// attribute.
		/// </summary>
		private ItemValue _selectedItem;

		/// <summary>
		/// Non-null only on the plot model built by InitRelays or on a relay added with extended
		/// set.
		/// </summary>
		private RelaySettings1? _extendedSettings;

		public RelayModel1()
			: base(null)
		{
		}

		public string Title
		{
			get
			{
				return this._title;
			}
			set
			{
				if (string.Equals(this._title, value, StringComparison.Ordinal))
				{
					return;
				}

				this._title = value;
				this.OnPropertyChanged(nameof(Title));
			}
		}

		public XmlElement XmlElement
		{
			get
			{
				return this._xmlElement;
			}
			set
			{
				if (Equals(this._xmlElement, value))
				{
					return;
				}

				this._xmlElement = value;
				this.OnPropertyChanged(nameof(XmlElement));
			}
		}

		public bool State
		{
			get
			{
				return this._state;
			}
			set
			{
				if (this._state == value)
				{
					return;
				}

				this._state = value;
				this.OnPropertyChanged(nameof(State));
			}
		}

		public ItemValue[]? Items
		{
			get
			{
				return this._items;
			}
			set
			{
				if (Equals(this._items, value))
				{
					return;
				}

				this._items = value;
				this.OnPropertyChanged(nameof(Items));
			}
		}

		public ItemValue SelectedItem
		{
			get
			{
				return this._selectedItem;
			}
			set
			{
				if (Equals(this._selectedItem, value))
				{
					return;
				}

				this._selectedItem = value;
				this.OnPropertyChanged(nameof(SelectedItem));
			}
		}

		public RelaySettings1? ExtendedSettings
		{
			get
			{
				return this._extendedSettings;
			}
			set
			{
				if (Equals(this._extendedSettings, value))
				{
					return;
				}

				this._extendedSettings = value;
				this.OnPropertyChanged(nameof(ExtendedSettings));
			}
		}
	}
}
