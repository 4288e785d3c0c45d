/*
 * Builds a view model of four double-valued settings, each bound to an item element looked up by
 * number in a device's settings XML. Create resolves the four elements through CreateXmlProperty.
 * Serialize, Deserialize and GetAllXmlElements then walk the same fixed property order that
 * GetAllProperties returns.
 */
using Configurator;
using modernFVC.Common;
using modernFVC.Debugger;
using modernFVC.Models;
using PropertyChanged;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace modernFVC.ViewModels.VFD1
{
    [AddINotifyPropertyChangedInterface]
    public class AISettingsM01 : INotifyPropertyChanged
    {
        public XmlProperty<double> LowerLimit { get; set; }

        public XmlProperty<double> LowerLimitSetting { get; set; }

        public XmlProperty<double> UpperLimit { get; set; }

        public XmlProperty<double> UpperLimitSetting { get; set; }

        public static AISettingsM01 Create(Device cfg, string paramNumber1, string paramNumber2, string paramNumber3, string paramNumber4)
        {
            var settings = new AISettingsM01
            {
                LowerLimit = CreateXmlProperty(cfg, paramNumber1),
                LowerLimitSetting = CreateXmlProperty(cfg, paramNumber2),
                UpperLimit = CreateXmlProperty(cfg, paramNumber3),
                UpperLimitSetting = CreateXmlProperty(cfg, paramNumber4)
            };

            return settings;
        }


        private static XmlProperty<double> CreateXmlProperty(Device cfg, string paramNumber)
        {
            // XPath with a leading // searches the whole settings document and takes the first
            // item whose number attribute matches. If there is no match, element is null and
            // reading its name attribute throws.
            var element = (XmlElement)cfg.settings.SelectSingleNode($"//item[@number='{paramNumber}']");
            return new XmlProperty<double>
            {
                XmlElement = element,
                Title = element.GetAttribute("name"),
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            };
        }

        public List<XmlProperty<double>> GetAllProperties()
        {
            // A new list is built on each call, in a fixed order: lower limit, lower limit
            // setting, upper limit, upper limit setting. Both bulk operations and the element list
            // follow this order.
            return new List<XmlProperty<double>>(4)
            {
                this.LowerLimit,
                this.LowerLimitSetting,
                this.UpperLimit,
                this.UpperLimitSetting
            };
        }

        public void Serialize()
        {
            foreach (var xmlProperty in this.GetAllProperties())
            {
                xmlProperty.Serialize(@"read");
            }
        }

        public void Deserialize()
        {
            foreach (var xmlProperty in this.GetAllProperties())
            {
                xmlProperty.Deserialize(@"read");
            }
        }

        public List<XmlElement> GetAllXmlElements()
        {
            var xmlElements = new List<XmlElement>();
            // Elements come out in the GetAllProperties order, so index 0 is always the lower
            // limit's element.
            foreach (var xmlProperty in this.GetAllProperties())
            {
                xmlElements.Add(xmlProperty.XmlElement);
            }
            return xmlElements;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
