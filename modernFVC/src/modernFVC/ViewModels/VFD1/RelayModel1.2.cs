/*
 * Holds one bindable relay row: its configuration element, the values it can take, the chosen
 * value, its live on/off state and optional plot settings. Each setter stores a new value and
 * raises a change notification only when it differs from the current one.
 */
using System.Xml;
using OxyPlot;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Configurator;

namespace modernFVC.ViewModels.VFD1
{
    public class RelayModel1 : BaseViewModel, INotifyPropertyChanged
    {
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value)) return;
                _title = value;
                OnPropertyChanged();
            }
        }

        private XmlElement _xmlElement;

        public XmlElement XmlElement
        {
            get => _xmlElement;
            set
            {
                if (Equals(_xmlElement, value)) return;
                _xmlElement = value;
                OnPropertyChanged();
            }
        }

        private bool _state;
        public bool State
        {
            get => _state;
            set
            {
                // Each poll writes State, but bound views are notified only when the bit actually
                // flips.
                if (_state == value) return;
                _state = value;
                OnPropertyChanged();
            }
        }
        
        private ItemValue[] _items;
        public ItemValue[] Items
        {
            get => _items;
            set
            {
                // Arrays compare by reference, so assigning a new array with the same contents
                // still notifies.
                if (Equals(_items, value)) return;
                _items = value;
                OnPropertyChanged();
            }
        }

        private ItemValue _selectedItem;
        public ItemValue SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value)) return;
                _selectedItem = value;
                OnPropertyChanged();
            }
        }
        
        private RelaySettings1 _extendedSettings;
        public RelaySettings1 ExtendedSettings
        {
            get => _extendedSettings;
            set
            {
                if (Equals(_extendedSettings, value)) return;
                _extendedSettings = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The base view model receives null in place of a UI thread.
        /// </summary>
        public RelayModel1() : base(null)
        {
        }
    }
}
