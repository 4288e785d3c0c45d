/*
 * A view model for a dialog where the user picks which trends to chart from the items under the
 * device settings' charts node. Init rebuilds Trands from that XML and carries over color, enabled
 * flag and data points from each matching entry in EnabledTrands; unmatched items get a color from
 * the supplied list or a random one. The apply and cancel commands set their flag and then call
 * the delegate the caller assigned to Apply or Cancel, so those delegates must be set before
 * either command runs. IsChanged compares the trends now enabled with EnabledTrands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Configurator;
using modernFVC.Common;
using OxyPlot;

namespace modernFVC.ViewModels
{
    public class ChartsParamsSelectorViewModel : BaseViewModel
    {
        private readonly Random _rand = new Random();

        /// <summary>
        /// Keeps the device configuration that InitTrands reads and the trends shown so far; Trands
        /// is only built later by Init.
        /// </summary>
        public ChartsParamsSelectorViewModel(Device cfg, IEnumerable<Trand<double>> trands, UiThread uiThread) : base(
            uiThread)
        {
            this.cfg = cfg;
            EnabledTrands = trands;
            Title = "Выбор графиков";
            Applied = false;
            Canceled = false;
        }

        private IEnumerable<Trand<double>> enabledTrands;

        public IEnumerable<Trand<double>> EnabledTrands
        {
            get => enabledTrands;
            set
            {
                if (Equals(enabledTrands, value)) return;
                enabledTrands = value;
                OnPropertyChanged("EnabledTrands");
            }
        }

        private ObservableCollection<Trand<double>> trands;

        public ObservableCollection<Trand<double>> Trands
        {
            get => trands;
            set
            {
                if (Equals(trands, value)) return;
                trands = value;
                OnPropertyChanged("Trands");
            }
        }

        private int rowCount;

        public int RowCount
        {
            get => rowCount;
            set
            {
                if (rowCount == value) return;
                rowCount = value;
                OnPropertyChanged("RowCount");
            }
        }

        private int _writePeriod;

        /// <summary>
        /// Setting this also sets UpdateTime to the same number of seconds before the change is
        /// raised, so a value of 5 gives five seconds.
        /// </summary>
        public int WritePeriod
        {
            get => _writePeriod;
            set
            {
                if (_writePeriod == value) return;
                _writePeriod = value;
                UpdateTime = TimeSpan.FromSeconds(value);
                OnPropertyChanged("WritePeriod");
            }
        }

        private ICommand applyCommand;

        public ICommand ApplyCommand
        {
            get => applyCommand;
            set
            {
                if (Equals(applyCommand, value)) return;
                applyCommand = value;
                OnPropertyChanged("ApplyCommand");
            }
        }

        private Action apply;

        public Action Apply
        {
            get => apply;
            set
            {
                if (Equals(apply, value)) return;
                apply = value;
                OnPropertyChanged("Apply");
            }
        }

        /// <summary>
        /// Only the apply command sets this to true; nothing shown resets it, so it stays true once
        /// applied.
        /// </summary>
        private bool applied;

        public bool Applied
        {
            get => applied;
            private set
            {
                if (applied == value) return;
                applied = value;
                OnPropertyChanged("Applied");
            }
        }

        private ICommand cancelCommand;

        public ICommand CancelCommand
        {
            get => cancelCommand;
            set
            {
                if (Equals(cancelCommand, value)) return;
                cancelCommand = value;
                OnPropertyChanged("CancelCommand");
            }
        }

        private Action cancel;

        public Action Cancel
        {
            get => cancel;
            set
            {
                if (Equals(cancel, value)) return;
                cancel = value;
                OnPropertyChanged("Cancel");
            }
        }

        /// <summary>
        /// Only the cancel command sets this to true, and nothing shown resets it.
        /// </summary>
        private bool canceled;

        public bool Canceled
        {
            get => canceled;
            private set
            {
                if (canceled == value) return;
                canceled = value;
                OnPropertyChanged("Canceled");
            }
        }

        List<Color> Colors;

        private Device cfg;

        /// <summary>
        /// Runs base.Init first and then builds Trands from cfg and EnabledTrands, so EnabledTrands
        /// must already be set; the base timer then ticks once per second.
        /// </summary>
        public override void Init()
        {
            base.Init();
            Trands = InitTrands(Colors);
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            ApplyCommand = InitApplyCommand();
            CancelCommand = InitCancelCommand();
        }

        /// <summary>
        /// Returns true if the enabled count differs from EnabledTrands, or if any enabled trend
        /// has no entry with the same Title and Code, or that entry differs in Enable or Color.
        /// With A and B shown before and A and C enabled now, the counts match but C has no match,
        /// so the result is true.
        /// </summary>
        public bool IsChanged()
        {
            var applied = Trands.Where(it => it.Enable).ToList();
            if (EnabledTrands.Count() != applied.Count)
                return true;
            for (var i = 0; i < applied.Count; i++)
            {
                var now = applied[i];
                var prev = EnabledTrands.FirstOrDefault(it => it.Title == now.Title && it.Code == now.Code);
                if (prev == null || now.Enable != prev.Enable || now.Color != prev.Color)
                    return true;
            }

            return false;
        }

        protected virtual ObservableCollection<Trand<double>> InitTrands(List<Color> Colors)
        {
            var res = new ObservableCollection<Trand<double>>();
            var charts = cfg.settings.SelectSingleNode("//item[@id='charts']") as XmlElement;
            var xnl = charts?.SelectNodes("item");
            // A fresh random color is made for each item when the passed list is null or its
            // length differs from the item count; the new list replaces only the parameter.
            if (Colors?.Count != xnl.Count)
            {
                Colors = new List<Color>();
                for (var i = 0; i < xnl.Count; i++)
                    Colors.Add(Color.FromRgb((byte) _rand.Next(256), (byte) _rand.Next(256), (byte) _rand.Next(256)));
            }

            // Integer division plus one: 7 items give 3 rows and 6 items also give 3.
            RowCount = xnl.Count / 3 + 1;
            for (var i = 0; i < xnl.Count; i++)
            {
                var xn = xnl[i] as XmlElement;
                var title = DataFeeder.GetItemAttribute(xn, "name");
                var xcode = DataFeeder.GetItemAttribute(xn, "hex");
                // Matches the earlier trend by both name and hex code; when found, its color,
                // enabled flag and its DataPoints collection object are reused, so already
                // collected points stay with the new entry.
                var enabled = EnabledTrands.FirstOrDefault(it => it.Title == title && it.Code == xcode);
                res.Add(new Trand<double>
                {
                    Title = title,
                    XmlElement = xn,
                    Value = 0,
                    Code = xcode,
                    Deserializer = XmlSerializers.DoubleDeserializer,
                    Color = enabled?.Color ?? Colors[i],
                    Enable = enabled?.Enable ?? false,
                    DataPoints = enabled?.DataPoints ?? new ObservableCollection<DataPoint>()
                });
            }

            return res;
        }

        private ICommand InitApplyCommand()
        {
            // Applied is set before Apply is called, so the delegate already sees the flag as
            // true.
            return new ActionCommand(v =>
            {
                Applied = true;
                Apply();
            }, true);
        }

        private ICommand InitCancelCommand()
        {
            // Canceled is set before Cancel is called, so the delegate already sees the flag as
            // true.
            return new ActionCommand(v =>
            {
                Canceled = true;
                Cancel();
            }, true);
        }
    }
}
