/*
 * Edits one numeric parameter of a device's XML configuration as two hex bytes, each chosen from a
 * list of 256 entries "00" to "FF". The constructor fills both lists, preselects them from the
 * item's attribute named by setupTag, and loads the header text from the item's number, name,
 * description and default attributes. OK or Return joins the two bytes into a 16-bit value and
 * writes it to that attribute as a decimal string. It then sends the item to the device through
 * ParamDeviceWrite, restoring the item's read and read1 attributes if the send fails. OK, Cancel
 * and the close button all call the refreshTable callback before closing.
 */
using Configurator;
using mcfvc.Models.Validation;
using modernFVC.Common;
using modernFVC.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace modernFVC.Views
{
    public partial class SegmentedParamWindow2 : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The XML element being edited; its attributes supply the header text and the current and
        /// default values, and SaveToConfig writes the new value back into it.
        /// </summary>
        XmlElement item;
        /// <summary>
        /// Name of the attribute on item that holds the edited value; prepare reads it and
        /// SaveToConfig overwrites it.
        /// </summary>
        string setupTag;
        /// <summary>
        /// Callback supplied by the caller, invoked just before the window closes from OK, Cancel
        /// or the close button, so the caller can redisplay its table.
        /// </summary>
        Action refreshTable;
        /// <summary>
        /// Device passed to ParamDeviceWrite.Send when OK is accepted.
        /// </summary>
        Configurator.Device dev;
        private ItemValue1 _selectedItemValue;
        /// <summary>
        /// Selected high byte from ItemValues; Ok_OnClick and SaveToConfig require it to be
        /// non-null. Like every property here, the setter raises PropertyChanged only when the
        /// value actually changes.
        /// </summary>
        public ItemValue1 SelectedItemValue
        {
            get => _selectedItemValue; set
            {
                if (Equals(_selectedItemValue, value))
                    return;
                _selectedItemValue = value;
                OnPropertyChanged(nameof(SelectedItemValue));
            }
        }
        private ItemValue1 _selectedItemValue1;

        /// <summary>
        /// Selected low byte from ItemValues1, the second half of the saved value.
        /// </summary>
        public ItemValue1 SelectedItemValue1
        {
            get => _selectedItemValue1; set
            {
                if (Equals(_selectedItemValue1, value))
                    return;
                _selectedItemValue1 = value;
                OnPropertyChanged(nameof(SelectedItemValue1));
            }
        }
        private ItemValue _selectedItemValue2;

        public ItemValue SelectedItemValue2
        {
            get => _selectedItemValue2; set
            {
                if (Equals(_selectedItemValue2, value))
                    return;
                _selectedItemValue2 = value;
                OnPropertyChanged(nameof(SelectedItemValue2));
            }
        }
        private ItemValue _selectedItemValue3;

        public ItemValue SelectedItemValue3
        {
            get => _selectedItemValue3; set
            {
                if (Equals(_selectedItemValue3, value))
                    return;
                _selectedItemValue3 = value;
                OnPropertyChanged(nameof(SelectedItemValue3));
            }
        }
        private string _range;
        public string Range
        {
            get => _range;
            set
            {
                if (string.Equals(_range, value, StringComparison.Ordinal))
                    return;

                _range = value;
                OnPropertyChanged(nameof(Range));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private string _paramName;
        public string ParamName
        {
            get => _paramName;
            set
            {
                if (string.Equals(_paramName, value, StringComparison.Ordinal))
                    return;

                _paramName = value;
                OnPropertyChanged(nameof(ParamName));
            }
        }
        private string _paramDescription;
        public string ParamDescription
        {
            get => _paramDescription;
            set
            {
                if (string.Equals(_paramDescription, value, StringComparison.Ordinal))
                    return;

                _paramDescription = value;
                OnPropertyChanged(nameof(ParamDescription));
            }
        }

        private string _segmentName;
        public string SegmentName
        {
            get => _segmentName;
            set
            {
                if (string.Equals(_segmentName, value, StringComparison.Ordinal))
                    return;

                _segmentName = value;
                OnPropertyChanged(nameof(SegmentName));
            }
        }

        private string _segmentName1;
        public string SegmentName1
        {
            get => _segmentName1;
            set
            {
                if (string.Equals(_segmentName1, value, StringComparison.Ordinal))
                    return;

                _segmentName1 = value;
                OnPropertyChanged(nameof(SegmentName1));
            }
        }
        private string _segmentName2;
        public string SegmentName2
        {
            get => _segmentName2;
            set
            {
                if (string.Equals(_segmentName2, value, StringComparison.Ordinal))
                    return;

                _segmentName2 = value;
                OnPropertyChanged(nameof(SegmentName2));
            }
        }
        private string _segmentName3;
        public string SegmentName3
        {
            get => _segmentName3;
            set
            {
                if (string.Equals(_segmentName3, value, StringComparison.Ordinal))
                    return;

                _segmentName3 = value;
                OnPropertyChanged(nameof(SegmentName3));
            }
        }

        /// <summary>
        /// Holds the 256 high-byte choices added by prepare. The setter compares by Equals, so
        /// adding to the existing list in place raises no PropertyChanged.
        /// </summary>
        List<ItemValue1> itemValues = new List<ItemValue1>();
        public List<ItemValue1> ItemValues
        {
            get => itemValues;
            set
            {
                if (Equals(itemValues, value))
                    return;
                itemValues = value;
                OnPropertyChanged(nameof(ItemValues));
            }
        }
        /// <summary>
        /// The matching 256 low-byte choices, kept as a separate list with its own entries.
        /// </summary>
        List<ItemValue1> itemValues1 = new List<ItemValue1>();
        public List<ItemValue1> ItemValues1
        {
            get => itemValues1;
            set
            {
                if (Equals(itemValues1, value))
                    return;
                itemValues1 = value;
                OnPropertyChanged(nameof(ItemValues1));
            }
        }
        private ItemValue[] itemValues2 = new ItemValue[] { };
        public ItemValue[] ItemValues2
        {
            get => itemValues2;
            set
            {
                if (Equals(itemValues2, value))
                    return;
                itemValues2 = value;
                OnPropertyChanged(nameof(ItemValues2));
            }
        }

        private ItemValue[] itemValues3 = new ItemValue[] { };
        public ItemValue[] ItemValues3
        {
            get => itemValues3;
            set
            {
                if (Equals(itemValues3, value))
                    return;
                itemValues3 = value;
                OnPropertyChanged(nameof(ItemValues3));
            }
        }
        /// <summary>
        /// Set from the item's default attribute in the constructor, with an empty attribute stored
        /// as null.
        /// </summary>
        private string _defaultValue;
        public string DefaultValue
        {
            get => _defaultValue;
            set
            {
                if (string.Equals(_defaultValue, value, StringComparison.Ordinal))
                    return;

                _defaultValue = value;
                OnPropertyChanged(nameof(DefaultValue));
            }
        }
        /// <summary>
        /// Ok_OnClick saves and sends only while this object reports IsValid.
        /// </summary>
        private ValidatableObject<string> _param = new ValidatableObject<string>(true);
        public ValidatableObject<string> Param
        {
            get => _param;
            set
            {
                if (Equals(_param, value))
                    return;

                _param = value;
                OnPropertyChanged(nameof(Param));
            }

        }

        /// <summary>
        /// Runs from the constructor before the header properties are set. Both loops format with
        /// "X2", so text and value are the same uppercase two-digit string, e.g. 10 becomes "0A".
        /// </summary>
        void prepare(XmlElement item)
        {
            for (int i = 0; i < 256; i++)
            {
                ItemValues.Add(new ItemValue1 { Text = i.ToString("X2"), Value = i.ToString("X2") });
            }
            for (int i = 0; i < 256; i++)
            {
                ItemValues1.Add(new ItemValue1 { Text = i.ToString("X2"), Value = i.ToString("X2") });
            }
            // The current value of the edited setup is preselected, e.g. 4660 picks "12" and "34".
            if (int.TryParse(item.GetAttribute(setupTag), out int current))
            {
                // DecToHexString pads to four digits, so for values 0 to 65535 the two substrings
                // below are exactly the high and low bytes; an attribute that does not parse as an
                // int leaves both selections null.
                var hex = DecToHexString(current).Replace("0x", "");
                SelectedItemValue = ItemValues.FirstOrDefault(x => x.Value == hex.Substring(0, 2));
                SelectedItemValue1 = ItemValues1.FirstOrDefault(x => x.Value == hex.Substring(2, 2));
            }
        }
        bool isEnum = false;
        private bool _IsSegmentedParameter;
        public bool IsSegmentedParameter
        {
            get => _IsSegmentedParameter;
            private set
            {
                if (_IsSegmentedParameter == value) return;
                _IsSegmentedParameter = value;
                OnPropertyChanged(nameof(IsSegmentedParameter));
            }
        }

        /// <summary>
        /// DataContext is set to the window itself before prepare, so bindings resolve against
        /// these properties. The Return key and Loaded handlers are attached only inside the check
        /// below.
        /// </summary>
        public SegmentedParamWindow2(Configurator.Device dev, XmlElement item, string setupTag, Action refreshTable)
        {
            this.dev = dev;
            this.InitializeComponent();
            this.DataContext = this;
            this.item = item;
            this.setupTag = setupTag;
            this.refreshTable = refreshTable;
            this.prepare(item);

            if (item.SelectNodes("value") != null)
            {
                // Number "12" and name "Speed" give the header "12 - Speed".
                ParamName = item.GetAttribute("number") + " - " + item.GetAttribute("name");
                this.ParamDescription = item.GetAttribute("description");
                DefaultValue = item.GetAttribute("default");
                if (string.IsNullOrEmpty(DefaultValue))
                    DefaultValue = null;
                this.KeyDown += KeyDown_Event;
                this.Loaded += ParamWindow_Loaded;
            }
        }
        /// <summary>
        /// Builds a list from the device's groups. Each group's number comes from its first child;
        /// a four-character number gets a leading "0" and only the part before the first '.' is
        /// kept, so "1.05" becomes "01.05" and then "01". Only groups whose name contains "F" are
        /// returned, each carrying its XmlNode in Group.
        /// </summary>
        private List<ItemValue1> getGroups(Device dev)
        {
            var result = new List<ItemValue1>();
            foreach (XmlNode grp in XmlConfigHelper.GetAllGroups(dev.settings))
            {
                var name = grp.Attributes["name"].Value;
                var number = grp.FirstChild.Attributes["number"].Value;
                if (number.Length == 4)
                    number = "0" + number;
                number = number.Split('.').First();
                if (name.Contains("F"))
                    result.Add(new ItemValue1() { Value = number, Text = name, Group = grp });
            }
            return result;
        }
        /// <summary>
        /// Uses the same padding as getGroups but keeps the part after the last '.', so a child
        /// numbered "1.05" yields "05"; one entry is added per child node of the group.
        /// </summary>
        private List<ItemValue1> getVariables(XmlNode group)
        {
            List<ItemValue1> result = new List<ItemValue1>();
            foreach (XmlNode node in group)
            {
                var name = node.Attributes["name"].Value;
                var number = node.Attributes["number"].Value;
                if (number.Length == 4)
                    number = "0" + number;
                number = number.Split('.').Last();

                result.Add(new ItemValue1() { Value = number, Text = name });
            }
            return result;
        }


        /// <summary>
        /// Moves keyboard focus to the combo box once the window has loaded; Loaded fires on the UI
        /// thread, so Dispatcher.Invoke runs the focus call at once.
        /// </summary>
        void ParamWindow_Loaded(object sender, RoutedEventArgs e)
        {
            System.Action myMethod = delegate ()
            {

                this.comboBox.Focus();

            };

            this.Dispatcher.Invoke(myMethod);
        }

        /// <summary>
        /// Return is marked handled and treated as OK, so it passes the same validity check as the
        /// button; other keys pass through.
        /// </summary>
        private void KeyDown_Event(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                Ok_OnClick(sender, e);
            }
        }

        /// <summary>
        /// Closes without saving, though refreshTable still runs first.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            refreshTable();
            this.Close();
        }

        /// <summary>
        /// Parses a range attribute such as "0-100" into (min, max). Hex ranges and ranges
        /// containing ';' give (0, 0), and any bound that fails to parse is 0.
        /// </summary>
        public static Tuple<double, double> GetRange(XmlElement item)
        {
            string range = item.GetAttribute("range");
            if ((range.IndexOf("0x", StringComparison.OrdinalIgnoreCase) >= 0) || (range.Contains(";")))
                return new Tuple<double, double>(0, 0);

            //normalizing symbols
            range = range.Replace('–', '-').Replace('—', '-');
            range = range.Replace(',', '.');
            // A leading minus produces an empty first part, so "-10-20" splits into "", "10", "20"
            // and becomes min "-10", max "20". A single part with no dash leaves both strings
            // empty and both bounds 0.
            var parts = range.Split('-'); //parts[0]  parts[1] - min, parts[2] - max
            var minString = "";
            var maxString = "";
            if (parts.Length == 2)
            {
                minString = parts[0];
                maxString = parts[1];
            }
            else if (parts.Length >= 3) //wrong splitting of '-1:0'
            {
                minString = "-" + parts[1];
                maxString = parts[2];
            }
            // Trailing units or text are cut off, so "100 Hz" becomes "100".
            minString = NumbersOnly(minString);
            maxString = NumbersOnly(maxString);


            double.TryParse(minString, NumberStyles.Any, CultureInfo.InvariantCulture, out var min);
            double.TryParse(maxString, NumberStyles.Any, CultureInfo.InvariantCulture, out var max);
            return new Tuple<double, double>(min, max);
        }
        /// <summary>
        /// Returns the leading signed number of the trimmed input, with an optional fraction after
        /// a dot. Null, empty or whitespace input comes back unchanged, and input with no leading
        /// number is returned as is, which then fails to parse in GetRange.
        /// </summary>
        private static string NumbersOnly(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return s;
            var m = Regex.Match(s.Trim(), @"^[+-]?\d+(\.\d+)?");
            return m.Success ? m.Value : s;
        }
        private Tuple<double, double> GetRangeByRegex(XmlElement item)
        {
            string rx = @"(?<min>[+-]?""d{0,7}[.,]?""d{0,7})[-](?<max>""d{0,7}[.,]?""d{0,7})";
            Regex regex = new Regex(rx);
            var match = regex.Match(rx);
            string minString = "";
            string maxString = "";
            if (match.Success)
            {
                minString = match.Groups["min"]?.Value;
                maxString = match.Groups["max"]?.Value;
            }
            double.TryParse(minString, NumberStyles.Any, CultureInfo.InvariantCulture, out var min);
            double.TryParse(maxString, NumberStyles.Any, CultureInfo.InvariantCulture, out var max);
            return new Tuple<double, double>(min, max);
        }

        /// <summary>
        /// Does nothing unless Param is valid and both bytes are selected, so the window stays
        /// open. Otherwise the table is refreshed and the window closed whether or not the device
        /// accepted the write.
        /// </summary>
        void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            if (Param.IsValid && SelectedItemValue != null && SelectedItemValue1 != null)
            {
                // Both attributes are captured before SaveToConfig overwrites one of them, so a failed
                // device write can put the item back as it was.
                string oldRead = item.GetAttribute("read");
                string oldRead1 = item.GetAttribute("read1");
                SaveToConfig();

                // The item's two-setup and linked flags are passed along with the name of the
                // setup attribute.
                if (!ParamDeviceWrite.Send(dev, item, setupTag, XmlConfigHelper.IsTwoSetups(item), XmlConfigHelper.IsLinked(item)))
                {
                    DataFeeder.SetItemAttribute(item, "read", oldRead);
                    DataFeeder.SetItemAttribute(item, "read1", oldRead1);
                }
                this.refreshTable();
                this.Close();
            }
        }
        /// <summary>
        /// Selects the bytes of the item's default value; a missing or empty default leaves the
        /// selections unchanged. A "0x" default is first converted to decimal so both forms take
        /// the same path: "0x00FF" becomes "255", then hex "00FF", whose first two characters give
        /// high "00" and next two low "FF". A byte not found in its list falls back to the first
        /// entry, "00".
        /// </summary>
        void Default_OnClick(object sender, RoutedEventArgs e)
        {
            var defaultRaw = item.GetAttribute("default");
            if (string.IsNullOrEmpty(defaultRaw))
                return;
            if (defaultRaw.Contains("0x"))
                defaultRaw = Convert.ToInt32(defaultRaw, 16).ToString();
            var hex = DecToHexString(int.Parse(defaultRaw)).Replace("0x", "");
            var highByte = String.Join("", Enumerable.Take(hex, 2));
            var lowByte = String.Join("", Enumerable.Take(Enumerable.Skip(hex, 2), 2));
            this.SelectedItemValue = this.ItemValues.FirstOrDefault(x => x.Value == highByte) ?? this.ItemValues.First();
            this.SelectedItemValue1 = this.ItemValues1.FirstOrDefault(x => x.Value == lowByte) ?? this.ItemValues1.First();
        }
        /// <summary>
        /// Formats as uppercase hex padded to at least four digits with a "0x" prefix, e.g. 255
        /// gives "0x00FF"; values above 0xFFFF give more digits.
        /// </summary>
        private string DecToHexString(int value)
        {
            var hex = value.ToString("X4");
            return "0x" + hex;
        }


        /// <summary>
        /// Discards the selection: nothing is written to the item, but refreshTable still runs.
        /// </summary>
        void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            refreshTable();
            this.Close();
        }
        void SaveToConfig()
        {
            // Both combo boxes must have a selection here. The two bytes are joined high then low,
            // so "12" and "34" give 0x1234, stored in the edited setup's attribute as the decimal string "4660".
            var answer = Convert.ToInt32("0x" + SelectedItemValue.Value + SelectedItemValue1.Value, 16);
            Console.WriteLine(answer);
            DataFeeder.SetItemAttribute(item, setupTag, answer.ToString());
        }

        #region prepare data
        /// <summary>
        /// Builds one ItemValue per child node, with the raw attribute parsed as an int for Value
        /// and the value attribute as the display Text.
        /// </summary>
        private ItemValue[] GetValuesFromSegment(XmlNode segment)
        {
            var values = new List<ItemValue>();
            //fill values to parameter values
            foreach (XmlNode xnode in segment.ChildNodes)
            {
                var raw = xnode.Attributes["raw"].Value;
                var rawText = xnode.Attributes["value"].Value;
                values.Add(new ItemValue { Value = int.Parse(raw), Text = rawText });
            }
            return values.ToArray();
        }
        /// <summary>
        /// Maps the position mask to a digit index counted from the right, where "000x" is 0 and
        /// "x000" is 3; an unrecognised mask also gives 0.
        /// </summary>
        private int GetIndexFromLeft(XmlNode segment)
        {
            switch (segment.Attributes["position"].Value)
            {
                case "000x":
                    return 0;
                case "00x0":
                    return 1;
                case "0x00":
                    return 2;
                case "x000":
                    return 3;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Joins the position mask and the segment name with a space, e.g. "00x0 Mode".
        /// </summary>
        private string GetNameFromSegment(XmlNode segment)
        {
            return segment.Attributes["position"].Value + " " + segment.Attributes["name"].Value;
        }
        #endregion
        public static bool IsLinked(XmlElement item)
        {
            return XmlConfigHelper.IsLinked(item);
        }
        /// <summary>
        /// Compares the first child's element name to "segment", ignoring case.
        /// </summary>
        public static bool CheckSegmentedParameter(XmlElement item)
        {
            return item.FirstChild.Name.ToLower() == "segment";
        }

        /// <summary>
        /// Builds the text as it would read with the typed characters inserted at the caret, and
        /// blocks the input when that text does not parse as a double under NumberStyles.Any with
        /// the invariant culture.
        /// </summary>
        private void TextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textBox = sender as System.Windows.Controls.TextBox;
            var newText = textBox.Text.Insert(textBox.SelectionStart, e.Text);

            newText.Replace(',', '.');
            e.Handled = !double.TryParse(newText, NumberStyles.Any, CultureInfo.InvariantCulture, out _);
        }
        /// <summary>
        /// Turns each hex digit left after removing "0x" into its value 0 to 15, then pads with
        /// leading zeros to at least four entries, e.g. "0x1A" gives [0, 0, 1, 10].
        /// </summary>
        public static int[] HexToDecArray(string hexString)
        {
            hexString = hexString.Replace("0x", "");
            var result = new List<int>();
            foreach (var c in hexString)
            {
                var dec = Convert.ToInt16("0" + c, 16);
                result.Add(dec);
            }
            while (result.Count < 4)
            {
                result.Insert(0, 0);
            }
            return result.ToArray();
        }
        /// <summary>
        /// Reverses HexToDecArray: each entry is formatted as two hex digits and only the last is
        /// kept, so only its low four bits count; [0, 0, 1, 10] gives "0x001A".
        /// </summary>
        public static string DecArrayToHex(int[] decArray)
        {
            var part = string.Concat(decArray.Select(d => d.ToString("X2").Last()));
            return "0x" + part;
        }

        /// <summary>
        /// Called by every property setter; both overloads end in the same PropertyChanged raise,
        /// which does nothing when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
