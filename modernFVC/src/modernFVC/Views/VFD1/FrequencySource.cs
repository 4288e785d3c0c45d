/*
 * Models one selectable frequency option for a view, holding a raw integer, a display string and a
 * selection flag. Each property raises PropertyChanged only when its value really changes.
 * Executing an item's Command hands that same item to the selection callback given by whoever
 * built the list, and the callback's bool result is discarded. ParseList and ParseSeqList build
 * these items from XML value elements. ActionCommand is a small ICommand that wraps a delegate
 * with an executability flag fixed at construction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Xml;

namespace modernFVC.Views.VFD1 {
    public class FrequencySource : INotifyPropertyChanged {
        private int _rawValue;
        private string _displayValue;
        private bool _isSelected;
        private ICommand _command;

        public ICommand Command {
            get { return this._command; }
            set {
                // ActionCommand does not override Equals, so this is a reference check and only a
                // different command instance notifies.
                if (object.Equals(this._command, value)) return;
                this._command = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Command)));
            }
        }

        public int RawValue {
            get { return this._rawValue; }
            set {
                if (this._rawValue == value) return;
                this._rawValue = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(RawValue)));
            }
        }

        public string DisplayValue {
            get { return this._displayValue; }
            set {
                // The ordinal comparison treats strings that differ only in case as different, so
                // they still notify.
                if (string.Equals(this._displayValue, value, System.StringComparison.Ordinal)) return;
                this._displayValue = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayValue)));
            }
        }

        public bool IsSelected {
            get { return this._isSelected; }
            set {
                if (this._isSelected == value) return;
                this._isSelected = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters run here before anyone can subscribe, so no notifications reach listeners,
        /// and IsSelected starts false. The lambda captures this, so running the command passes
        /// this exact instance to selected.
        /// </summary>
        public FrequencySource(int rawValue, string displayValue, System.Func<FrequencySource, bool> selected) {
            RawValue = rawValue;
            DisplayValue = displayValue;
            Command = new ActionCommand(o => selected(this), true);
        }

        /// <summary>
        /// SelectNodes("value") finds direct children named value, in document order. For example,
        /// raw="50" with value="50 Hz" gives RawValue 50 and DisplayValue "50 Hz". A missing
        /// attribute makes .Value throw, and a non-integer raw makes int.Parse throw, so one bad
        /// node aborts the whole list.
        /// </summary>
        public static List<FrequencySource> ParseList(XmlElement element, System.Func<FrequencySource, bool> selected) {
            var list = new List<FrequencySource>();
            foreach (XmlNode node in element.SelectNodes("value")) {
                var raw = node.Attributes["raw"].Value;
                var val = node.Attributes["value"].Value;
                list.Add(new FrequencySource(int.Parse(raw), val, selected));
            }

            return list;
        }

        public static List<FrequencySource> ParseSeqList(XmlElement element, System.Func<FrequencySource, bool> selected) {
            var list = new List<FrequencySource>();
            // Only the first segment child is read and any later segments are ignored. Item(0)
            // gives null when there is none, which returns an empty list instead of throwing.
            var segment = element.SelectNodes("segment").Item(0) as XmlElement;
            if(segment == null) return list;
            foreach (XmlNode node in segment.SelectNodes("value")) {
                var raw = node.Attributes["raw"].Value;
                var val = node.Attributes["value"].Value;
                list.Add(new FrequencySource(int.Parse(raw), val, selected));
            }

            return list;
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) {
            // The local copy keeps a subscriber that detaches between the null check and the call
            // from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, eventArgs);
            }
        }
    }
}

namespace modernFVC {
    /// <summary>
    /// The flag is readonly, so CanExecute gives the same answer for the life of an instance,
    /// whatever the parameter.
    /// </summary>
    public class ActionCommand : ICommand
    {
        private readonly System.Action<object> _action;
        private readonly bool _canExecute;

        public ActionCommand(System.Action<object> action, bool canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public event System.EventHandler CanExecuteChanged;

        /// <summary>
        /// The parameter goes straight to the action, and the flag is not checked here.
        /// </summary>
        public void Execute(object parameter)
        {
            _action(parameter);
        }

        /// <summary>
        /// This is equivalent to the two-argument constructor with canExecute set to true.
        /// </summary>
        public ActionCommand(System.Action<object> action)
        {
            _action = action;
            _canExecute = true;
        }
    }
}
