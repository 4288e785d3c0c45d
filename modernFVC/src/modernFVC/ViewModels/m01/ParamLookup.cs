using System.Globalization;
using System.Xml;

namespace modernFVC.ViewModels.m01
{
    /// <summary>
    /// Finds items of the device map by parameter number or by register address (the "dec"
    /// attribute; on M01 drives parameter g.nn sits at register (g &lt;&lt; 8) + nn), and reads an
    /// item's stored value as a number.
    /// </summary>
    public static class ParamLookup
    {
        public static XmlElement ByNumber(XmlDocument settings, string number)
        {
            return settings?.SelectSingleNode("//item[@number='" + number + "']") as XmlElement;
        }

        public static XmlElement ByAddress(XmlDocument settings, int address)
        {
            return settings?.SelectSingleNode("//item[@dec='" + address.ToString(CultureInfo.InvariantCulture) + "']") as XmlElement;
        }

        /// <summary>
        /// The value under tag ("read"/"read1") as a number; null when the item is missing or the
        /// value is empty or not a number.
        /// </summary>
        public static double? ProjectNumber(XmlElement item, string tag)
        {
            if (item == null) return null;
            if (double.TryParse(item.GetAttribute(tag).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                return value;
            return null;
        }
    }
}
