/*
 * Holds one bindable relay row: the settings XML item it comes from, its title, the selectable
 * values and the chosen one, the live on/off state set by polling, and, for the plot model, the
 * curve settings. Each setter returns early when the new value equals the old one; otherwise it
 * stores the value and raises a change notification for that property.
 */
using System.ComponentModel;
using System.Xml;
using OxyPlot;

namespace modernFVC.ViewModels.m01
{
    public class RelayModel1 :BaseViewModel, INotifyPropertyChanged
    {
        private string title;
        private XmlElement xmlElement;
        private bool state;

        private ItemValue[] items;
        private ItemValue selectedItem;
        private RelaySettings1 extendedSettings;

        public RelayModel1() : base(null)
        {
        }

        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value, System.StringComparison.Ordinal)) return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public XmlElement XmlElement
        {
            get => xmlElement;
            set
            {
                if (Equals(xmlElement, value)) return;
                xmlElement = value;
                OnPropertyChanged(nameof(XmlElement));
            }
        }

        /// <summary>
        /// Set from polled register bits by DigitalViewModel; false until the first successful poll
        /// reports otherwise.
        /// </summary>
        public bool State
        {
            get => state;
            set
            {
                if (state == value) return;
                state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        public ItemValue[] Items
        {
            get => items;
            set
            {
                // Arrays compare by reference, so assigning a new array with the same values still
                // notifies.
                if (Equals(items, value)) return;
                items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public ItemValue SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value)) return;
                selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public RelaySettings1 ExtendedSettings
        {
            get => extendedSettings;
            set
            {
                if (Equals(extendedSettings, value)) return;
                extendedSettings = value;
                OnPropertyChanged(nameof(ExtendedSettings));
            }
        }
    }
}
