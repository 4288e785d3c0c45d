/*
 * Holds one PLC block as a bindable model: a block number, an event and an action of type
 * PlcPropety, and an enable flag. Each setter stores a new value and raises PropertyChanged named
 * after the property, so bound views refresh only on real changes.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace modernFVC.Common.PLC
{
    public class PlcBlock : INotifyPropertyChanged
    {
        private int _number;
        private PlcPropety _event;
        private PlcPropety _action;
        private bool _isEnable;

        public int Number
        {
            get => _number;
            set
            {
                // Returning early on an equal value keeps a repeated assignment from firing a
                // PropertyChanged notification.
                if (_number == value) return;
                _number = value;
                OnPropertyChanged();
            }
        }

        public PlcPropety Event
        {
            get => _event;
            set
            {
                // The static object.Equals call tolerates null on either side, so clearing or
                // setting a null event never throws here.
                if (Equals(_event, value)) return;
                _event = value;
                OnPropertyChanged();
            }
        }

        public PlcPropety Action
        {
            get => _action;
            set
            {
                if (Equals(_action, value)) return;
                _action = value;
                OnPropertyChanged();
            }
        }

        public bool IsEnable
        {
            get => _isEnable;
            set
            {
                if (_isEnable == value) return;
                _isEnable = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, and the null-conditional invoke
        /// is a no-op when nothing has subscribed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
