/*
 * Static helpers read and write one attribute of an XmlElement as an int, a double, a string or a
 * combo value, all through DataFeeder's get and set calls. Doubles are parsed and written with the
 * invariant culture. Parse failures fall back to 0. Combo values map between an index into the
 * element's item list and the stored real value, using BaseViewModel. Each serializer returns the
 * same element it was given.
 */
using Configurator;
using modernFVC.ViewModels;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace modernFVC.Common
{
    public static class XmlSerializers
    {
        public static int IntDeserializer(XmlElement element, string attribute)
        {
            var value = DataFeeder.GetItemAttribute(element, attribute);
            // The TryParse result is ignored, so a missing or non-numeric attribute yields 0,
            // while "12" yields 12.
            int.TryParse(value, out var result);
            return result;
        }

        public static XmlElement IntSerializer(int value, XmlElement element, string writeTag)
        {
            DataFeeder.SetItemAttribute(element, writeTag, value.ToString());
            return element;

        }

        public static double DoubleDeserializer(XmlElement element, string attribute)
        {
            var value = DataFeeder.GetItemAttribute(element, attribute);
            // With NumberStyles.Any and the invariant culture, "1.5" reads as 1.5 on any locale.
            // "1,5" reads as 15, because thousands separators are allowed. A bad value yields 0.
            double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var result);
            return result;
        }

        public static string StringDeserializer(XmlElement element, string attribute)
        {
            return DataFeeder.GetItemAttribute(element, attribute);
        }

        public static XmlElement StringSerializer(string value, XmlElement element, string writeTag)
        {
            DataFeeder.SetItemAttribute(element, writeTag, value);
            return element;

        }
        
        public static XmlElement DoubleSerializer(double value, XmlElement element, string writeTag)
        {
            DataFeeder.SetItemAttribute(element, writeTag, value.ToString(CultureInfo.InvariantCulture));
            return element;

        }

        public static int ComboDeserializer(XmlElement element, string attribute)
        {
            var txt = DataFeeder.GetItemAttribute(element, attribute);
            // The returned number comes from BaseViewModel.GetRealNumber applied to the stored
            // text, not from parsing the text directly.
            return BaseViewModel.GetRealNumber(element, txt);
        }

        public static XmlElement ComboSerializer(int value, XmlElement element, string writeTag)
        {
            var values = BaseViewModel.GetItemValues(element);
            // value is used as an index, so it must fall within the element's item list. The
            // chosen text is converted to its real value before it is stored.
            var valueText = values[value];
            var realValue = BaseViewModel.ConvertToReal(element, valueText);
            DataFeeder.SetItemAttribute(element, writeTag, realValue);
            return element;

        }
    }

  }
