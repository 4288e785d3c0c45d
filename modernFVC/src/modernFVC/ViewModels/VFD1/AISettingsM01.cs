/*
 * Groups four double-valued device settings, two lower and two upper limits, each bound to an item
 * element of the device's settings XML. Create looks up each item by its number attribute and
 * wraps it in an XmlProperty with the shared double serializer and deserializer. GetAllProperties
 * returns the four in a fixed order, and Serialize, Deserialize and GetAllXmlElements iterate that
 * list. Each property setter raises PropertyChanged only when the value changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;
using Configurator;
using modernFVC.Common;

namespace modernFVC.ViewModels.VFD1
{
    public class AISettingsM01 : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// All four fields start null and are filled only through the property setters, normally
        /// once by Create.
        /// </summary>
        private XmlProperty<double> _lowerLimit;
        private XmlProperty<double> _lowerLimitSetting;
        private XmlProperty<double> _upperLimit;
        private XmlProperty<double> _upperLimitSetting;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Нижний предел измерения, частота (Гц)
        /// </summary>
        public XmlProperty<double> LowerLimit
        {
            get => _lowerLimit;
            set
            {
                // object.Equals decides sameness here, so assigning the instance already held
                // raises no notification.
                if (Equals(_lowerLimit, value)) return;
                _lowerLimit = value;
                OnPropertyChanged();
            }
        }
        

        /// <summary>
        /// Нижний предел уставки, частота (Гц)
        /// </summary>
        public XmlProperty<double> LowerLimitSetting
        {
            get => _lowerLimitSetting;
            set
            {
                if (Equals(_lowerLimitSetting, value)) return;
                _lowerLimitSetting = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Верхний предел измерения, частота (Гц)
        /// </summary>
        public XmlProperty<double> UpperLimit
        {
            get => _upperLimit;
            set
            {
                if (Equals(_upperLimit, value)) return;
                _upperLimit = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Верхний предел уставки, частота (Гц)
        /// </summary>
        public XmlProperty<double> UpperLimitSetting
        {
            get => _upperLimitSetting;
            set
            {
                if (Equals(_upperLimitSetting, value)) return;
                _upperLimitSetting = value;
                OnPropertyChanged();
            }
        }
        
        #endregion Properties

        #region Events

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// The four parameter numbers map by position: the first to LowerLimit, the second to
        /// LowerLimitSetting, the third to UpperLimit and the fourth to UpperLimitSetting.
        /// </summary>
        public static AISettingsM01 Create(Device cfg,
            string paramNumber1,
            string paramNumber2,
            string paramNumber3,
            string paramNumber4 )
        {
            return new AISettingsM01
            {
                LowerLimit = CreateXmlProperty(cfg, paramNumber1),
                LowerLimitSetting = CreateXmlProperty(cfg, paramNumber2),
                UpperLimit = CreateXmlProperty(cfg, paramNumber3),
                UpperLimitSetting = CreateXmlProperty(cfg, paramNumber4)
            };
        }

        private static XmlProperty<double> CreateXmlProperty(Device cfg, string paramNumber)
        {
            // The leading // makes the XPath search the whole settings document and take the first
            // item whose number attribute equals paramNumber; if none matches, element is null and
            // the GetAttribute call below throws NullReferenceException.
            var element = (XmlElement) cfg.settings.SelectSingleNode($"//item[@number='{paramNumber}']");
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
            // A new list is built on every call, in the same order as Create's parameters, so
            // adding to or reordering it does not touch the properties themselves.
            return new List<XmlProperty<double>>(4)
            {
                LowerLimit,
                LowerLimitSetting,
                UpperLimit,
                UpperLimitSetting
            };
        }
        
        public void Serialize()
        {
            // Each property receives the same "read" argument, in GetAllProperties order.
            foreach (var property in GetAllProperties())
                property.Serialize("read");
        }
        
        public void Deserialize()
        {
            foreach (var property in GetAllProperties())
                property.Deserialize("read");
        }

        public List<XmlElement> GetAllXmlElements()
        {
            // Element references are collected in GetAllProperties order, so the result lines up
            // index for index with that list.
            var list = new List<XmlElement>();
            foreach (var property in GetAllProperties())
                list.Add(property.XmlElement);
            return list;
        }

        #endregion Methods

        #region Event Invocators
        
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        #endregion Event Invocators

    }
}
