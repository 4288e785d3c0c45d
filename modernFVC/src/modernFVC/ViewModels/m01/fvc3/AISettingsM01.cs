/*
 * Groups four double-valued device parameters, a lower and an upper limit each paired with a
 * setting, into one bindable object. Create1 looks up parameters 5.50 to 5.53 and Create2 looks up
 * 5.55 to 5.58 in the device's settings document, wrapping each in an XmlProperty that uses the
 * shared double serializers. GetAllProperties fixes a single order, and Serialize, Deserialize and
 * GetAllXmlElements all walk that list, so every bulk operation handles the four properties in the
 * same sequence.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;
using Configurator;
using System.Collections.Generic;
using modernFVC.Common;

namespace modernFVC.ViewModels.m01.fvc3
{
    public class AISettingsM01 : INotifyPropertyChanged
    {
        private XmlProperty<double> lowerLimit;
        private XmlProperty<double> lowerLimitSetting;
        private XmlProperty<double> upperLimit;
        private XmlProperty<double> upperLimitSetting;

        public XmlProperty<double> LowerLimit
        {
            get { return lowerLimit; }
            set
            {
                // Assigning a value that Equals reports equal to the current one is ignored and
                // raises no PropertyChanged; the other three setters follow the same rule.
                if (Equals(lowerLimit, value)) return;

                lowerLimit = value;

                OnPropertyChanged(Property.LowerLimit);
            }
        }

        public XmlProperty<double> LowerLimitSetting
        {
            get { return lowerLimitSetting; }
            set
            {
                if (Equals(lowerLimitSetting, value)) return;

                lowerLimitSetting = value;

                OnPropertyChanged(Property.LowerLimitSetting);
            }
        }

        public XmlProperty<double> UpperLimit
        {
            get { return upperLimit; }
            set
            {
                if (Equals(upperLimit, value)) return;

                upperLimit = value;

                OnPropertyChanged(Property.UpperLimit);
            }
        }

        public XmlProperty<double> UpperLimitSetting
        {
            get { return upperLimitSetting; }
            set
            {
                if (Equals(upperLimitSetting, value)) return;

                upperLimitSetting = value;

                OnPropertyChanged(Property.UpperLimitSetting);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static AISettingsM01 Create1(Device cfg)
        {
            return new AISettingsM01
            {
                LowerLimit = CreateXmlProperty(cfg, "5.50"),
                LowerLimitSetting = CreateXmlProperty(cfg, "5.51"),
                UpperLimit = CreateXmlProperty(cfg, "5.52"),
                UpperLimitSetting = CreateXmlProperty(cfg, "5.53")
            };
        }
        public static AISettingsM01 Create2(Device cfg)
        {
            return new AISettingsM01
            {
                LowerLimit = CreateXmlProperty(cfg, "5.55"),
                LowerLimitSetting = CreateXmlProperty(cfg, "5.56"),
                UpperLimit = CreateXmlProperty(cfg, "5.57"),
                UpperLimitSetting = CreateXmlProperty(cfg, "5.58")
            };
        }

        private static XmlProperty<double> CreateXmlProperty(Device cfg, string paramNumber)
        {
            // The XPath matches the first item with this number attribute anywhere in the
            // document. If there is none, SelectSingleNode returns null and the GetAttribute call
            // below throws NullReferenceException; a match that is not an element fails the cast
            // instead.
            var item = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='" + paramNumber + "']");
            return new XmlProperty<double>()
            {
                XmlElement = item,
                Title = item.GetAttribute("name"),
                Serializer = XmlSerializers.DoubleSerializer,
                Deserializer = XmlSerializers.DoubleDeserializer
            };
        }

        public List<XmlProperty<double>> GetAllProperties()
        {
            // The order is lower limit, lower setting, upper limit, upper setting, and
            // GetAllXmlElements inherits it, so its i-th element belongs to the i-th property.
            return new List<XmlProperty<double>> { LowerLimit, LowerLimitSetting, UpperLimit, UpperLimitSetting };
        }
        public void Serialize()
        {
            foreach (var p in this.GetAllProperties())
            {
                // Writing and reading both use the "read" tag, so Serialize and Deserialize work
                // on the same attribute of each element.
                p.Serialize("read");
            }
        }

        public void Deserialize()
        {
            foreach (var p in this.GetAllProperties())
            {
                p.Deserialize("read");
            }
        }
        public List<XmlElement> GetAllXmlElements()
        {
            var list = new List<XmlElement>();

            foreach (var p in this.GetAllProperties())
            {
                list.Add(p.XmlElement);
            }

            return list;
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
