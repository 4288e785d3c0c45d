/*
 * Holds one relay row for the digital view: its display title, the settings XML element it is
 * bound to, its live on/off state, the choices it offers, the chosen one and optional plot
 * settings. Each setter raises PropertyChanged only when the value actually changes.
 */
using System.Xml;
using Configurator;
using DataPoint = OxyPlot.DataPoint;

namespace modernFVC.ViewModels.VFD1
{
    public class RelayModel1 : BaseViewModel
    {
        #region Fields

        private string _title;
        private XmlElement _xmlElement;
        private bool _state;
        private ItemValue[] _items;
        private ItemValue _selectedItem;
        private RelaySettings1 _extendedSettings;

        #endregion Fields

         #region Properties
        
        public string Title
        {
            get => _title; 
            set
            {
                // Ordinal comparison means titles that differ only in letter case still count as a
                // change.
                if (string.Equals(_title, value, System.StringComparison.Ordinal)) 
                    return;
                _title = value;
                OnPropertyChanged();
            }
        }
        public XmlElement XmlElement
        {
            get => _xmlElement; 
            set
            {
                if (Equals(_xmlElement, value)) 
                    return;
                _xmlElement = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigned on every updater tick from a register bit, so the equality check keeps
        /// unchanged bits from raising notifications.
        /// </summary>
        public bool State
        {
            get => _state;
            set
            {
                if (_state == value)
                    return;
                _state = value;
                OnPropertyChanged();
            }
        }

        public ItemValue[] Items
        {
            get => _items;
            set
            {
                if (Equals(_items, value)) 
                    return;
                _items = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// DigitalViewModel sets this to the entry of Items whose Value matches the XML attribute,
        /// or to null when none matches.
        /// </summary>
        public ItemValue SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                _selectedItem = value;
                OnPropertyChanged();
            }
        }
        
        public RelaySettings1 ExtendedSettings
        {
            get => _extendedSettings; 
            set
            {
                if (Equals(_extendedSettings, value)) 
                    return;
                _extendedSettings = value;
                OnPropertyChanged();
            }
        }


        #endregion Properties

        /// <summary>
        /// The base class receives null as its UI thread.
        /// </summary>
        public RelayModel1() : base(null) { }
    }
}
