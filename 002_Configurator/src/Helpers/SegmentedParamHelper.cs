using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Configurator.Helpers
{
    public static class SegmentedParamHelper
    {
        /// <summary>
        /// Only the first child is checked, so a leading comment node makes this return false.
        /// </summary>
        public static bool CheckSegmentedParameter(this XmlElement item)
        {
            if (item.ChildNodes.Count == 0)
            {
                return false;
            }

            return string.Equals(item.FirstChild.Name, "segment", StringComparison.CurrentCultureIgnoreCase);
        }

        public static bool CheckTwoSegmentsParameter(this XmlElement item)
        {
            return item.GetAttribute("valuetype") == "hex";
        }

        public static bool CheckTwoSegmentsHexParamParameter(this XmlElement item)
        {
            return item.GetAttribute("valuetype") == "hex1";
        }

        /// <summary>
        /// Unparsable or out-of-range input falls back to "0x0000". For example, "300" gives
        /// "0x012c", and negative values print eight hex digits.
        /// </summary>
        public static string ConvertDecToHexString(string decValue)
        {
            try
            {
                int val = int.Parse(decValue);
                var hex = val.ToString("x4");
                return "0x" + hex;
            }
            catch (Exception )
            {
                return "0x0000";
            }
        }

        /// <summary>
        /// Expects a two-character prefix such as "0x", for example "0x012c" gives "300". It throws
        /// on shorter or non-hex input.
        /// </summary>
        public static string HexToDecString(string hexStr)
        {
            return int.Parse(hexStr.Substring(2), System.Globalization.NumberStyles.HexNumber).ToString();
        }


    }
}
