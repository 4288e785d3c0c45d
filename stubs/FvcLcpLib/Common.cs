// Part of the stand-in for the Wi-Fi panel link library (FvcLcpLib): its helpers for the
// parameter sets held as XML (root / group / parameter elements, parameters with the attributes
// "number", "regidx" and "write") and for numbers typed with either ',' or '.'.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace FvcLcpLib.Common
{
    public static class XmlConfig
    {
        /// <summary>All parameters of the set with this number, one per array index.</summary>
        public static IEnumerable<XElement> GetParams(string number, XDocument doc)
        {
            return doc.Root.Elements().Elements().Where(x => GetParamNumber(x) == number);
        }

        public static string GetParamNumber(XElement param)
        {
            return (string)param.Attribute("number") ?? "";
        }

        /// <summary>Array index as text, empty for a parameter that is no array.</summary>
        public static string GetIndexOfArray(XElement param)
        {
            return (string)param.Attribute("regidx") ?? "";
        }

        /// <summary>The parameter's value in this set, null when it has none.</summary>
        public static string GetParamValue(XElement param)
        {
            return (string)param.Attribute("write");
        }
    }

    public static class ConvertExtension
    {
        /// <summary>Reads "1,5" and "1.5" alike; text that is no number gives 0.</summary>
        public static double ToDouble(this string value)
        {
            double result;
            double.TryParse((value ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return result;
        }
    }
}
