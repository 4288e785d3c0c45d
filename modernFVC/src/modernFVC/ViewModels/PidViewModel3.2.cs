/*
 * Builds the editable settings list for a PID view from the device configuration XML, inheriting
 * everything else from PidViewModel. InitSettings finds six items by their number attribute. It
 * wraps the first three as combo choices and the last three as integers, giving each the matching
 * serializer pair so its value is read from and written to its own XML element.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Configurator;
using Unme.Common;
using modernFVC.Models;
using modernFVC.Common;
using OxyPlot.Wpf;
using System.Xml;

namespace modernFVC.ViewModels
{
    public class PidViewModel3 : PidViewModel
    {
        public PidViewModel3(Plot plot, Device cfg, UiThread uiThread) : base(plot, cfg, uiThread)
        {
        }

        /// <summary>
        /// Returns a new collection on each call, with items in the order they are added here.
        /// </summary>
        protected override ObservableCollection<XmlProperty<int>> InitSettings()
        {
            var settings = new ObservableCollection<XmlProperty<int>>();

            // The "//" XPath searches the whole settings document and takes the first item with
            // this number; with no match, SelectSingleNode returns null and the XmlElement cast
            // passes that null on without throwing.
            var e = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='1-00']");
            // The combo's choice list comes from GetItemValues1 on the same element the property
            // reads and writes.
            settings.Add(new XmlPropertyCombo(GetItemValues1(e))
            {
                Title = DataFeeder.GetItemAttribute(e, "name"),
                XmlElement = e,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer,
            });

            e = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='20-00']");
            settings.Add(new XmlPropertyCombo(GetItemValues1(e))
            {
                Title = DataFeeder.GetItemAttribute(e, "name"),
                XmlElement = e,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer,
            });

            e = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='20-81']");
            settings.Add(new XmlPropertyCombo(GetItemValues1(e))
            {
                Title = DataFeeder.GetItemAttribute(e, "name"),
                XmlElement = e,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer,
            });

            // From here on the items are plain integers, so they use XmlProperty<int> with the int
            // serializer pair and no choice list.
            e = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='20-84']");
            settings.Add(new XmlProperty<int>()
            {
                Title = DataFeeder.GetItemAttribute(e, "name"),
                XmlElement = e,
                Serializer = XmlSerializers.IntSerializer,
                Deserializer = XmlSerializers.IntDeserializer,
            });

            e = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='20-93']");
            settings.Add(new XmlProperty<int>()
            {
                Title = DataFeeder.GetItemAttribute(e, "name"),
                XmlElement = e,
                Serializer = XmlSerializers.IntSerializer,
                Deserializer = XmlSerializers.IntDeserializer,
            });

            e = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='20-94']");
            settings.Add(new XmlProperty<int>()
            {
                Title = DataFeeder.GetItemAttribute(e, "name"),
                XmlElement = e,
                Serializer = XmlSerializers.IntSerializer,
                Deserializer = XmlSerializers.IntDeserializer,
            });
            // Six entries result: 1-00, 20-00 and 20-81 as combos, then 20-84, 20-93 and 20-94 as
            // integers.
            return settings;
        }
    }
}
