/*
 * Builds the settings list for a PID view on top of the base PidViewModel, which supplies the
 * plot, device configuration and UI thread. Each setting is found in the device's settings XML by
 * its number attribute and wrapped in a property object that reads and writes that element. The
 * first three become combo properties with choices from GetItemValues1, and the last three become
 * plain integer properties.
 */
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels;
using OxyPlot.Wpf;
using System.Collections.ObjectModel;
using System.Xml;

namespace modernFVC.ViewModels
{
    public class PidViewModel3 : PidViewModel
    {
        /// <summary>
        /// Adds no state of its own; the plot, device config and UI thread all go to the base
        /// class.
        /// </summary>
        public PidViewModel3(Plot plot, Device cfg, UiThread uiThread) : base(plot, cfg, uiThread)
        {
        }

        /// <summary>
        /// Each call builds a fresh collection, so no property object is shared between calls.
        /// </summary>
        protected override ObservableCollection<XmlProperty<int>> InitSettings()
        {
            var settingsCollection = new ObservableCollection<XmlProperty<int>>();
            // The "//" XPath searches the whole settings document and takes the first matching
            // item in document order; with no match, SelectSingleNode returns null and the cast
            // keeps it null.
            var item = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='1-00']");
            // The combo's choices come from GetItemValues1 on the same element that the property
            // is bound to.
            settingsCollection.Add(new XmlPropertyCombo(GetItemValues1(item))
            {
                Title = DataFeeder.GetItemAttribute(item, "name"),
                XmlElement = item,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer,
            });
            item = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='20-00']");
            settingsCollection.Add(new XmlPropertyCombo(GetItemValues1(item))
            {
                Title = DataFeeder.GetItemAttribute(item, "name"),
                XmlElement = item,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer,
            });
            item = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='20-81']");
            settingsCollection.Add(new XmlPropertyCombo(GetItemValues1(item))
            {
                Title = DataFeeder.GetItemAttribute(item, "name"),
                XmlElement = item,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer,
            });
            item = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='20-84']");
            // Integer settings use the int serializer pair and get no list of choices.
            settingsCollection.Add(new XmlProperty<int>
            {
                Title = DataFeeder.GetItemAttribute(item, "name"),
                XmlElement = item,
                Serializer = XmlSerializers.IntSerializer,
                Deserializer = XmlSerializers.IntDeserializer,
            });
            item = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='20-93']");
            settingsCollection.Add(new XmlProperty<int>
            {
                Title = DataFeeder.GetItemAttribute(item, "name"),
                XmlElement = item,
                Serializer = XmlSerializers.IntSerializer,
                Deserializer = XmlSerializers.IntDeserializer,
            });
            item = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='20-94']");
            settingsCollection.Add(new XmlProperty<int>
            {
                Title = DataFeeder.GetItemAttribute(item, "name"),
                XmlElement = item,
                Serializer = XmlSerializers.IntSerializer,
                Deserializer = XmlSerializers.IntDeserializer,
            });
            // The collection keeps the order of the Add calls: 1-00, 20-00, 20-81, 20-84, 20-93,
            // 20-94.
            return settingsCollection;
        }
    }
}
