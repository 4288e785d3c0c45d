/*
 * Builds the parameter rows shown for a device, either from one group of XML items or from every
 * group in its settings, and keeps read-only rows refreshed while the view is visible. ShowParams
 * rebuilds DataList and listElements, then recomputes the polled subset. StartRefresh and
 * StopRefresh bracket each device Read or Write, so the poller is stopped while those run. Each
 * UpdateTick reads the polled items from the device, and ShowFreshValues copies the converted
 * values into the matching rows on the WPF dispatcher. WriteFilter lists parameter numbers that
 * are never offered for editing.
 */
using Configurator;
using FvcLcpLib.Common;
using modernFVC.Common;
using modernFVC.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Xml;

namespace modernFVC.ViewModels
{
	public class ParamsViewModel : BaseViewModel
	{
		/// <summary>
		/// The rebuild path clears this collection in place rather than replacing it, so bindings
		/// keep the same instance.
		/// </summary>
		ObservableCollection<Data> _dataList = new ObservableCollection<Data>();
		public ObservableCollection<Data> DataList
		{
			get { return _dataList; }
			set
			{
				if (Equals(_dataList, value))
				{
					return;
				}

				_dataList = value;
				OnPropertyChanged("DataList");
			}
		}

		/// <summary>
		/// Holds the elements currently shown, in row order. Read and Write pass exactly these to
		/// operations, so hidden or skipped items are neither read nor written.
		/// </summary>
		XmlElement[] listElements;
		IFilter WriteFilter;
		bool pollingInProgress;
		/// <summary>
		/// Holds the subset of listElements that is polled. It starts empty so the length checks
		/// work before ShowParams first runs.
		/// </summary>
		XmlElement[] observed = new XmlElement[0];

		public XmlElement[] Group
		{
			get
			{
				return group;
			}
		}

		/// <summary>
		/// The polling period is 40 ms per observed item, raised to MinimumPeriod when smaller. For
		/// example, 30 items give 1200 ms, so 2 s is used, while 100 items give 4 s.
		/// </summary>
		static readonly TimeSpan UnitStep = TimeSpan.FromMilliseconds(40);
		static readonly TimeSpan MinimumPeriod = TimeSpan.FromSeconds(2);

		Device dev;
		XmlElement[] group;

		public IOperations Operations
		{
			get
			{
				return operations;
			}
		}

		IOperations operations;

		public ParamsViewModel(Device dev, IOperations operations, XmlElement[] group = null) : base(null)
		{
			this.operations = operations;
			Title = "Параметры";
			this.dev = dev;
			this.group = group;
			WriteFilter = InitWriteFilter(dev.isMobile);
			ShowParams(group);
		}

		/// <summary>
		/// Mobile devices keep numbers "0-50" and "0-11" read-only; other devices keep only "0-11".
		/// </summary>
		IFilter InitWriteFilter(bool isMobile)
		{
			if (isMobile)
			{
				return new WriteFilter("0-50", "0-11");
			}
			else
			{
				return new WriteFilter("0-11");
			}
		}

		protected override void VisibleChanged(bool visible)
		{
			if (visible)
			{
				ShowParams(group);
				StartRefresh();
			}
			else
			{
				StopRefresh();
			}
		}

		bool HasConnection
		{
			get
			{
				return dev != null && dev.port != null && !dev.port.isOffline;
			}
		}

		void StartRefresh()
		{
			// Stopping first leaves a single updater running when StartRefresh is called
			// repeatedly, as VisibleChanged, Read and Write all do.
			StopRefresh();
			observed = ObservedValues();
			if (!HasConnection || observed.Length == 0)
			{
				return;
			}

			TimeSpan period = TimeSpan.FromMilliseconds(UnitStep.TotalMilliseconds * observed.Length);
			if (period < MinimumPeriod)
			{
				period = MinimumPeriod;
			}

			UpdaterStart(period);
			// The flag lets StopRefresh skip UpdaterStop when nothing was started, for example
			// when the device is offline or nothing is observed.
			pollingInProgress = true;
		}

		void StopRefresh()
		{
			if (!pollingInProgress)
			{
				return;
			}

			UpdaterStop();
			pollingInProgress = false;
		}

		/// <summary>
		/// Polls only items marked "НЕТ" for modify that also carry a non-empty "dec" attribute.
		/// ShowGroup sets that mark on every shown row that is not changeable, so rows blocked by
		/// WriteFilter are polled too.
		/// </summary>
		XmlElement[] ObservedValues()
		{
			if (listElements == null)
			{
				return new XmlElement[0];
			}

			return listElements
				.Where(item => DataFeeder.GetItemAttribute(item, "modify") == "НЕТ")
				.Where(item => item.GetAttribute("dec").Length != 0)
				.ToArray();
		}

		/// <summary>
		/// Returns false only on cancellation. Any other read failure is ignored for that tick and
		/// true is returned, and the feeder is released once it has been opened. Ticks that run
		/// while hidden, offline or with nothing to poll return true without touching the device.
		/// </summary>
		protected override bool UpdateTick(CancellationToken token)
		{
			if (!Visible || !HasConnection || observed.Length == 0)
			{
				return true;
			}

			DataFeeder feeder = dev.OpenFeeder(null, true);
			if (feeder == null)
			{
				return true;
			}

			try
			{
				token.ThrowIfCancellationRequested();
				feeder.ReadXmlData(observed, token, true, true);
				ShowFreshValues();
			}
			catch (OperationCanceledException)
			{
				return false;
			}
			catch (Exception)
			{
			}
			finally
			{
				feeder.Uninit();
			}

			return true;
		}

		void ShowFreshValues()
		{
			// Values are converted on the polling thread, and only plain strings are handed to the
			// dispatcher. Rows are matched by XmlElement reference, so rows outside observed keep
			// their values.
			var fresh = new Dictionary<XmlElement, string[]>();
			foreach (XmlElement item in observed)
			{
				fresh[item] = new string[]
				{
					_ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")),
					_ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read1"))
				};
			}

			System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
			{
				foreach (Data item in DataList)
				{
					string[] row;
					if (item.XmlElement != null && fresh.TryGetValue(item.XmlElement, out row))
					{
						item.Setup1 = row[0];
						item.Setup2 = row[1];
					}
				}
			});
		}

		public override void Read()
		{
			if (Visible)
			{
				StopRefresh();
				// Polling stops before the device operation and restarts after the rows are
				// rebuilt, so observed reflects the refreshed modify marks.
				operations.Read(dev, listElements);
				ShowParams(group);
				MainWindow.ToggleGroupF3Visibility();
				StartRefresh();
			}
		}

		public override void Write()
		{
			if (Visible)
			{
				StopRefresh();
				operations.Write(dev, listElements);
				ShowParams(group);
				StartRefresh();
			}
		}

		public void ShowParams(XmlElement[] group)
		{
			this.group = group;

			// A null or empty group means every group in the settings is shown.
			if (group != null && group.Length > 0)
			{
				listElements = ShowItems(this.group, WriteFilter).ToArray();
			}
			else
			{
				listElements = ShowAllItems();
			}
			observed = ObservedValues();
		}

		public XmlElement[] ShowAllItems()
		{
			List<XmlElement> list = new List<XmlElement>();
			var items = dev.settings.SelectNodes("root/item");
			// Only the first group clears DataList; later groups append, giving one flat list in
			// document order.
			bool cleared = false;
			foreach (XmlElement item in items)
			{
				// Top-level items without an id act as groups, and their child items are the
				// parameters.
				if (item.GetAttribute("id").Length == 0)
				{
					var groupItems = item.SelectNodes("item");
					list.AddRange(ShowItems(MainWindow.NodeToArray(groupItems), WriteFilter, !cleared));
					cleared = true;
				}
			}

			return list.ToArray();
		}

		List<XmlElement> ShowItems(XmlElement[] group, IFilter filter, bool needClear = true)
		{
			if (needClear)
			{
				DataList.Clear();
			}
			return ShowGroup(group, filter);
		}

		protected virtual List<XmlElement> ShowGroup(XmlElement[] group, IFilter writeFilter)
		{
			List<XmlElement> retVal = new List<XmlElement>();
			if (group.Length > 0)
			{
				foreach (XmlElement item in group)
				{
					var newItem = new Data
					{
						Number = DataFeeder.GetItemAttribute(item, "number"),
						Name = DataFeeder.GetItemAttribute(item, "name"),
						Setup1 = _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")),
						Setup2 = _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read1")),
						XmlElement = item,
						IsDefault = !AreDifferent(item, "read", "default") && !AreDifferent(item, "read1", "default"),

						Changable = DataFeeder.GetItemAttribute(item, "modify") != "НЕТ" &&
						writeFilter.CheckNotContain(item.GetAttribute("number")),

						IsTwoSetups = DataFeeder.GetItemAttribute(item, "setups") != "1"
					};

					// For TMTSV8 and ToroidaSV8 devices, parameters numbered "3." are omitted
					// unless MainWindow.IsVectorControl reports vector control.
					if (((dev.DeviceType == DeviceType.TMTSV8) || (dev.DeviceType == DeviceType.ToroidaSV8)) &&
					    (newItem.Number.StartsWith("3.") && (!MainWindow.IsVectorControl(dev))))
					{
						continue;
					}

					// These two parameters are rounded to the precision implied by their "mul"
					// step and formatted with the invariant culture, replacing the converted
					// values.
					if (item.GetAttribute("number") == "6-96" || item.GetAttribute("number") == "6-76")
					{
						int decimals = DecimalsPerStep(item.GetAttribute("mul"));
						newItem.Setup1 = Math.Round(XmlConfigHelper.GetRead0(item).ToDouble(), decimals, MidpointRounding.AwayFromZero)
							.ToString(System.Globalization.CultureInfo.InvariantCulture);
						newItem.Setup2 = Math.Round(XmlConfigHelper.GetRead1(item).ToDouble(), decimals, MidpointRounding.AwayFromZero)
							.ToString(System.Globalization.CultureInfo.InvariantCulture);
					}

					// Items with a non-empty "hide" or "owc" attribute are built but neither shown
					// nor returned. Shown items that are not changeable get modify set to "НЕТ" on
					// the XML element itself, so the mark stays in dev.settings.
					if (string.IsNullOrEmpty(item.GetAttribute("hide")) && string.IsNullOrEmpty(item.GetAttribute("owc")))
					{
						if (!newItem.Changable)
						{
							item.SetAttribute("modify", "НЕТ");
						}

						DataList.Add(newItem);
						retVal.Add(item);
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Derives decimal places from a step. For example, mul 0.05 gives -log10 ≈ 1.30, whose
		/// ceiling is 2; 0.001 gives 3; 0.5 gives 1. Unparseable steps, or steps outside (0,1),
		/// give 2, and every result is clamped to 1..6.
		/// </summary>
		private static int DecimalsPerStep(string mulStr)
		{
			double mul;
			if (!double.TryParse(mulStr, System.Globalization.NumberStyles.Float,
				System.Globalization.CultureInfo.InvariantCulture, out mul))
			{
				return 2;
			}
			if (mul <= 0 || mul >= 1)
			{
				return 2;
			}
			return Math.Min(Math.Max((int)Math.Ceiling(-Math.Log10(mul)), 1), 6);
		}

		/// <summary>
		/// Collects the child items of every id-less top-level item with no hide or device
		/// filtering. Returns an empty array when settings is null.
		/// </summary>
		XmlElement[] GetAllParameters()
		{
			List<XmlElement> list = new List<XmlElement>();
			if (dev.settings != null)
			{
				var items = dev.settings.SelectNodes("root/item");
				foreach (XmlElement item in items)
				{
					if (string.IsNullOrEmpty(item.GetAttribute("id")))
					{
						var groupItems = item.SelectNodes("item");
						foreach (XmlElement groupItem in groupItems)
						{
							list.Add(groupItem);
						}
					}
				}
			}
			return list.ToArray();
		}
	}

	public class WriteFilter : IFilter
	{
		public string[] Numbers { get; private set; }

		public WriteFilter(params string[] numbers)
		{
			Numbers = numbers;
		}

		/// <summary>
		/// Uses exact string equality against Numbers, so "0-11" matches only that exact text.
		/// </summary>
		public bool CheckNotContain(string value)
		{
			return !Numbers.Contains(value);
		}
	}
}
