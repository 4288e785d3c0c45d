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

        /// <summary>
        /// A default written as "0x..." in the form the value is read: its digits as they stand for
        /// a decimal-segment parameter ("0x0012" gives "12"), else the hex number ("0x0012" gives "18").
        /// </summary>
        public static string NormalizeSegmentedDefault(string hexStr, bool isDec)
        {
            return isDec ? int.Parse(hexStr.Substring(2)).ToString() : HexToDecString(hexStr);
        }

        /// <summary>The value with leading zeros to one digit per segment: "12" and 4 give "0012".</summary>
        public static string FormatDecToDigits(string decValue, int digits)
        {
            return int.Parse(decValue).ToString("D" + digits);
        }


    }
}
