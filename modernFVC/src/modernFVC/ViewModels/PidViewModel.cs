/*
 * Drives the PI-regulator page. It binds six regulator settings and three live values to XML items
 * in the device settings, plots the first two live values over time, and sends start and stop
 * command words. Init must run before polling starts, because UpdateTick reads ActualValues. Each
 * tick reads the live values for the selected setup and appends chart points on the UI thread.
 * ReadData, WriteData and both commands stop the updater, talk to the device through a feeder, and
 * restart the updater with UpdateTime. XmlPropertyCombo adds a list of choices to an integer
 * property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using Configurator;
using FvcLcpLib;
using modernFVC.Common;
using modernFVC.Views;
using modernFVC.Views.m01;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;

namespace modernFVC.ViewModels
{
	public class PidViewModel : BaseChartViewModel
	{
		/// <summary>
		/// Holds the regulator parameters the user edits; ReadData reads all of them and WriteData
		/// writes all of them.
		/// </summary>
		ObservableCollection<XmlProperty<int>> _settings;
		/// <summary>
		/// Holds the live values polled on each tick. Order matters, because UpdateTick plots item
		/// 0 into TaskPoints and item 1 into ReferencePoints.
		/// </summary>
		ObservableCollection<XmlProperty<double>> _actualValues;
		/// <summary>
		/// These series are bound to the chart, and this class only ever appends points to them.
		/// </summary>
		ObservableCollection<DataPoint> _taskPoints = new ObservableCollection<DataPoint>();
		ObservableCollection<DataPoint> _referencePoints = new ObservableCollection<DataPoint>();
		ICommand _startCommand;
		ICommand _stopCommand;

		protected Device cfg;
		Plot plot;

		public ObservableCollection<XmlProperty<double>> ActualValues
		{
			get { return _actualValues; }
			set
			{
				if (Equals(_actualValues, value))
				{
					return;
				}

				_actualValues = value;
				OnPropertyChanged("ActualValues");
			}
		}

		public ObservableCollection<XmlProperty<int>> Settings
		{
			get { return _settings; }
			set
			{
				if (Equals(_settings, value))
				{
					return;
				}

				_settings = value;
				OnPropertyChanged("Settings");
			}
		}

		public ICommand StartCommand
		{
			get { return _startCommand; }
			set
			{
				if (Equals(_startCommand, value))
				{
					return;
				}

				_startCommand = value;
				OnPropertyChanged("StartCommand");
			}
		}

		public ICommand StopCommand
		{
			get { return _stopCommand; }
			set
			{
				if (Equals(_stopCommand, value))
				{
					return;
				}

				_stopCommand = value;
				OnPropertyChanged("StopCommand");
			}
		}

		#region Plot

		public ObservableCollection<DataPoint> TaskPoints
		{
			get
			{
				return _taskPoints;
			}
			set
			{
				if (Equals(_taskPoints, value))
				{
					return;
				}

				_taskPoints = value;
				OnPropertyChanged("TaskPoints");
			}
		}

		public ObservableCollection<DataPoint> ReferencePoints
		{
			get
			{
				return _referencePoints;
			}
			set
			{
				if (Equals(_referencePoints, value))
				{
					return;
				}

				_referencePoints = value;
				OnPropertyChanged("ReferencePoints");
			}
		}

		#endregion

		public PidViewModel(OxyPlot.Wpf.Plot plot, Device cfg, UiThread uiThread) :
			base(uiThread)
		{
			this.cfg = cfg;
			this.plot = plot;
			Title = "ПИ-регулятор";
		}

		/// <summary>
		/// base.Init runs first. The collections and commands are then replaced, and each setter
		/// raises a property change for bindings.
		/// </summary>
		public override void Init()
		{
			base.Init();
			Settings = InitSettings();
			ActualValues = InitActualValues();
			StartCommand = InitStartCommand();
			StopCommand = InitStopCommand();
		}

		protected virtual ICommand InitStartCommand()
		{
			// Polling is stopped for the write of command word 0x047C with value 0 and restarted
			// with UpdateTime even when the write fails. A failure is shown in a message window,
			// and the feeder is always released.
			return new ActionCommand((v) =>
			{
				UpdaterStop();
				var feeder = cfg.OpenFeeder(null, false);
				if (feeder != null)
				{
					try
					{
						feeder.WriteCommandWord(0x047C, 0);
					}
					catch (Exception ex)
					{
						MessageWindow.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
					}
					finally
					{
						feeder.Uninit();
					}
				}
				UpdaterStart(UpdateTime);
			},
			true);
		}

		protected virtual ICommand InitStopCommand()
		{
			// Follows the same sequence as the start command but writes command word 0x0474.
			return new ActionCommand(async (v) =>
			{
				UpdaterStop();
				var feeder = cfg.OpenFeeder(null, false);
				if (feeder != null)
				{
					try
					{
						feeder.WriteCommandWord(0x0474, 0);
					}
					catch (Exception ex)
					{
						MessageWindow.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
					}
					finally
					{
						feeder.Uninit();
					}
				}
				UpdaterStart(UpdateTime);
			},
			true);
		}

		/// <summary>
		/// Looks up each parameter by its number anywhere in the settings. 1-00, 7-20 and 7-30
		/// become combo properties with choices from GetItemValues1, while 7-39, 7-33 and 7-34 are
		/// plain integers. The list order is the display order.
		/// </summary>
		protected virtual ObservableCollection<XmlProperty<int>> InitSettings()
		{
			var retVal = new ObservableCollection<XmlProperty<int>>();

			var itemNode = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='1-00']");
			retVal.Add(new XmlPropertyCombo(GetItemValues1(itemNode))
			{
				Title = DataFeeder.GetItemAttribute(itemNode, "name"),
				XmlElement = itemNode,
				Serializer = XmlSerializers.ComboSerializer,
				Deserializer = XmlSerializers.ComboDeserializer,
			});

			itemNode = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='7-20']");
			retVal.Add(new XmlPropertyCombo(GetItemValues1(itemNode))
			{
				Title = DataFeeder.GetItemAttribute(itemNode, "name"),
				XmlElement = itemNode,
				Serializer = XmlSerializers.ComboSerializer,
				Deserializer = XmlSerializers.ComboDeserializer,
			});

			itemNode = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='7-30']");
			retVal.Add(new XmlPropertyCombo(GetItemValues1(itemNode))
			{
				Title = DataFeeder.GetItemAttribute(itemNode, "name"),
				XmlElement = itemNode,
				Serializer = XmlSerializers.ComboSerializer,
				Deserializer = XmlSerializers.ComboDeserializer,
			});

			itemNode = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='7-39']");
			retVal.Add(new XmlProperty<int>
			{
				Title = DataFeeder.GetItemAttribute(itemNode, "name"),
				XmlElement = itemNode,
				Serializer = XmlSerializers.IntSerializer,
				Deserializer = XmlSerializers.IntDeserializer
			});

			itemNode = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='7-33']");
			retVal.Add(new XmlProperty<int>
			{
				Title = DataFeeder.GetItemAttribute(itemNode, "name"),
				XmlElement = itemNode,
				Serializer = XmlSerializers.IntSerializer,
				Deserializer = XmlSerializers.IntDeserializer
			});

			itemNode = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='7-34']");
			retVal.Add(new XmlProperty<int>
			{
				Title = DataFeeder.GetItemAttribute(itemNode, "name"),
				XmlElement = itemNode,
				Serializer = XmlSerializers.IntSerializer,
				Deserializer = XmlSerializers.IntDeserializer
			});

			return retVal;
		}

		/// <summary>
		/// The order 16-01, 16-52, 16-13 decides what UpdateTick plots: the first two feed the task
		/// and reference series, and the third is read but not plotted.
		/// </summary>
		protected virtual ObservableCollection<XmlProperty<double>> InitActualValues()
		{
			var retVal = new ObservableCollection<XmlProperty<double>>();

			var itemNode = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-01']");
			retVal.Add(new XmlProperty<double>
			{
				Title = DataFeeder.GetItemAttribute(itemNode, "name"),
				XmlElement = itemNode,
				Serializer = XmlSerializers.DoubleSerializer,
				Deserializer = XmlSerializers.DoubleDeserializer
			});

			itemNode = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-52']");
			retVal.Add(new XmlProperty<double>
			{
				Title = DataFeeder.GetItemAttribute(itemNode, "name"),
				XmlElement = itemNode,
				Serializer = XmlSerializers.DoubleSerializer,
				Deserializer = XmlSerializers.DoubleDeserializer
			});

			itemNode = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-13']");
			retVal.Add(new XmlProperty<double>
			{
				Title = DataFeeder.GetItemAttribute(itemNode, "name"),
				XmlElement = itemNode,
				Serializer = XmlSerializers.DoubleSerializer,
				Deserializer = XmlSerializers.DoubleDeserializer
			});

			return retVal;
		}

		/// <summary>
		/// SetupNumber selects both the attribute that values are deserialized from ("read" or
		/// "read1") and which setup ReadXmlData reads. Any exception, including cancellation,
		/// returns false before points are added. When no feeder opens, points are still appended
		/// from the unchanged current values, and the result is false.
		/// </summary>
		protected override bool UpdateTick(CancellationToken token)
		{
			bool retVal = false;
			var feeder = cfg.OpenFeeder(null, false);
			string setupTag = SetupNumber == SetupN.Setup1 ? "read" : "read1";
			if (feeder != null)
			{
				try
				{
					List<XmlElement> items = new List<XmlElement>();
					foreach (var item in ActualValues)
					{
						items.Add(item.XmlElement);
					}
					token.ThrowIfCancellationRequested();
					retVal = feeder.ReadXmlData(items.ToArray(), token, SetupNumber == SetupN.Setup1, false);
					foreach (var item in ActualValues)
					{
						item.Deserialize(setupTag);
					}
				}
				catch (OperationCanceledException)
				{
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

			uiThread?.Invoke(() =>
			{
				// Both points share one DateTime.Now timestamp, which AddPoint converts to the
				// OxyPlot axis value.
				AddPoint(TaskPoints, DateTime.Now, ActualValues[0].Value);
				AddPoint(ReferencePoints, DateTime.Now, ActualValues[1].Value);

				// Auto-scroll starts only once more than two points exist, and it moves the first
				// axis of the plot model.
				if (ChartSettings.IsAutoModeEnable)
				{
					if (TaskPoints.Count > 2)
					{
						AutoScroll(plot.ActualModel.Axes[0]);
					}
				}
			});
			return retVal;
		}

		void AddPoint(ObservableCollection<DataPoint> points, DateTime x, double y)
		{
			points.Add(new DataPoint(OxyPlot.Axes.DateTimeAxis.ToDouble(x), y));
		}

		/// <summary>
		/// Refreshes the settings from the attributes already stored in the XML for the current
		/// setup, without contacting the device.
		/// </summary>
		public void ReloadFromProject()
		{
			string setupTag = ParamWrite.SetupTag(SetupNumber == SetupN.Setup1);
			foreach (XmlProperty<int> prop in Settings)
			{
				prop.Deserialize(setupTag);
			}
		}

		protected override void VisibleChanged(bool visible)
		{
			if (visible)
			{
				// The settings are reloaded before the base class handles visibility, so the page
				// shows the stored values as soon as it appears.
				ReloadFromProject();
			}
			base.VisibleChanged(visible);
		}

		/// <summary>
		/// Reads live values and settings in one ReadXmlData call with progress reporting, then
		/// deserializes both from the setup's attribute. Failures are shown in a message window.
		/// Polling restarts in every case, and SetupNumber stays changed even if the read fails.
		/// </summary>
		public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
		{
			UpdaterStop();
			SetupNumber = setupNumber;
			var feeder = cfg.OpenFeeder(null, false);
			string setupTag = setupNumber == SetupN.Setup1 ? "read" : "read1";
			if (feeder != null)
			{
				try
				{
					List<XmlElement> items = new List<XmlElement>();
					foreach (var item in ActualValues)
					{
						items.Add(item.XmlElement);
					}
					foreach (var item in Settings)
					{
						items.Add(item.XmlElement);
					}
					feeder.ReadXmlData(items.ToArray(), progress, setupNumber == SetupN.Setup1, token, false);

					foreach (var item in ActualValues)
					{
						item.Deserialize(setupTag);
					}
					foreach (var item in Settings)
					{
						item.Deserialize(setupTag);
					}
				}
				catch (Exception ex)
				{
					MessageWindow.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
				}
				finally
				{
					feeder.Uninit();
				}
			}
			UpdaterStart(UpdateTime);
		}

		public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
		{
			UpdaterStop();
			SetupNumber = setupNumber;
			var feeder = cfg.OpenFeeder(null, false);
			string setupTag = setupNumber == SetupN.Setup1 ? "read" : "read1";
			if (feeder != null)
			{
				try
				{
					// When this returns true nothing is written: polling restarts at once, and the
					// finally block still releases the feeder.
					if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
					{
						UpdaterStart(UpdateTime);
						return;
					}

					List<XmlElement> items = new List<XmlElement>();
					foreach (var item in Settings)
					{
						items.Add(item.XmlElement);
						// Each setting is serialized into the setup's attribute before the list is
						// sent, so the XML passed to WriteXmlData carries the edited values.
						item.Serialize(setupTag);
					}
					feeder.WriteXmlData(items.ToArray(), progress, setupNumber == SetupN.Setup1, token, null);
				}
				catch (Exception ex)
				{
					MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				finally
				{
					feeder.Uninit();
				}
			}
			UpdaterStart(UpdateTime);
		}
	}

	/// <summary>
	/// An integer property whose Items give the choices for a combo box. Assigning the same Items
	/// reference raises no change notification.
	/// </summary>
	public class XmlPropertyCombo : XmlProperty<int>
	{
		ItemValue[] _items;
		public ItemValue[] Items
		{
			get
			{
				return _items;
			}
			set
			{
				if (Equals(_items, value))
				{
					return;
				}

				_items = value;
				RaisePropertyChanged("Items");
			}
		}

		public XmlPropertyCombo(ItemValue[] items)
		{
			Items = items;
		}
	}
}
