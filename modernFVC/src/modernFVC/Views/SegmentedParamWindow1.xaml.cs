/*
 * A WPF dialog that edits one XML parameter item whose stored decimal value encodes two hex codes:
 * the high two digits pick a group and the low two digits pick a variable inside that group. The
 * constructor loads the groups from the device settings, and prepare selects the pair that matches
 * the current value. Choosing a group rebuilds the variable list. OK joins both codes back into a
 * decimal, writes it to the item under setupTag, sends it to the device, then refreshes the
 * caller's table and closes. Static helpers parse range text and split or join hex digit arrays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Configurator;
using Configurator.Annotations;
using mcfvc.Models.Validation;
using modernFVC.Common;
using modernFVC.ViewModels;

namespace modernFVC.Views
{
	public partial class SegmentedParamWindow1 : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// The parameter element being edited; prepare and Default_OnClick read its "default"
		/// attribute, and SaveToConfig writes the attribute named by setupTag.
		/// </summary>
		private readonly System.Xml.XmlElement item;
		/// <summary>
		/// Name of the attribute on item that holds the stored value; prepare reads it and
		/// SaveToConfig overwrites it.
		/// </summary>
		private readonly string setupTag;
		/// <summary>
		/// Caller-supplied callback run before every close path (OK, close button, Cancel) so the
		/// owning table shows current values.
		/// </summary>
		private readonly Action refreshTable;

		public ItemValue1 SelectedItemValue
		{
			get { return _selectedItemValue; }
			set
			{
				// ItemValue1 does not override Equals, so this is a reference check; reassigning
				// the same instance neither raises events nor rebuilds the variable list.
				if (Equals(_selectedItemValue, value))
				{
					return;
				}

				_selectedItemValue = value;
				OnPropertyChanged();
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedItemValue)));
				// Clearing the group leaves ItemValues1 and SelectedItemValue1 as they were.
				if (_selectedItemValue == null)
				{
					return;
				}
				// Every entry built by getGroups carries its group node. First() throws
				// InvalidOperationException if that group yields no variables.
				ItemValues1 = getVariables(_selectedItemValue.Group);
				SelectedItemValue1 = ItemValues1.First();
			}
		}

		/// <summary>
		/// The variable code; its Value supplies the low two hex digits in SaveToConfig. OK stays
		/// inactive while this is null.
		/// </summary>
		public ItemValue1 SelectedItemValue1
		{
			get { return _selectedItemValue1; }
			set
			{
				if (Equals(_selectedItemValue1, value))
				{
					return;
				}

				_selectedItemValue1 = value;
				OnPropertyChanged();

			}
		}


		public ItemValue SelectedItemValue2
		{
			get { return _selectedItemValue2; }
			set
			{
				if (Equals(_selectedItemValue2, value))
				{
					return;
				}

				_selectedItemValue2 = value;
				OnPropertyChanged();
			}
		}

		public ItemValue SelectedItemValue3
		{
			get { return _selectedItemValue3; }
			set
			{
				if (Equals(_selectedItemValue3, value))
				{
					return;
				}

				_selectedItemValue3 = value;
				OnPropertyChanged();
			}
		}

		public string Range
		{
			get { return _range; }
			set
			{
				if (string.Equals(_range, value, StringComparison.Ordinal))
				{
					return;
				}

				_range = value;
				OnPropertyChanged();
			}
		}

		public string ParamName
		{
			get { return _paramName; }
			set
			{
				if (string.Equals(_paramName, value, StringComparison.Ordinal))
				{
					return;
				}

				_paramName = value;
				OnPropertyChanged();
			}
		}

		public string ParamDescription
		{
			get { return _paramDescription; }
			set
			{
				if (string.Equals(_paramDescription, value, StringComparison.Ordinal))
				{
					return;
				}

				_paramDescription = value;
				OnPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public string SegmentName
		{
			get { return _segmentName; }
			set
			{
				if (string.Equals(_segmentName, value, StringComparison.Ordinal))
				{
					return;
				}

				_segmentName = value;
				OnPropertyChanged();
			}
		}

		public string SegmentName1
		{
			get { return _segmentName1; }
			set
			{
				if (string.Equals(_segmentName1, value, StringComparison.Ordinal))
				{
					return;
				}

				_segmentName1 = value;
				OnPropertyChanged();
			}
		}

		public string SegmentName2
		{
			get { return _segmentName2; }
			set
			{
				if (string.Equals(_segmentName2, value, StringComparison.Ordinal))
				{
					return;
				}

				_segmentName2 = value;
				OnPropertyChanged();
			}
		}

		public string SegmentName3
		{
			get { return _segmentName3; }
			set
			{
				if (string.Equals(_segmentName3, value, StringComparison.Ordinal))
				{
					return;
				}

				_segmentName3 = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Group entries, filled once by prepare and never rebuilt afterwards.
		/// </summary>
		public List<ItemValue1> ItemValues
		{
			get { return _itemValues; }
			set
			{
				if (Equals(_itemValues, value))
				{
					return;
				}

				_itemValues = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Variables of the selected group, replaced by a new list each time the group changes, so
		/// the reference check in the setter always passes.
		/// </summary>
		public List<ItemValue1> ItemValues1
		{
			get { return _itemValues1; }
			set
			{
				if (Equals(_itemValues1, value))
				{
					return;
				}

				_itemValues1 = value;
				OnPropertyChanged();
			}
		}

		public ItemValue[] ItemValues2
		{
			get { return _itemValues2; }
			set
			{
				if (Equals(_itemValues2, value))
				{
					return;
				}

				_itemValues2 = value;
				OnPropertyChanged();
			}
		}

		public ItemValue[] ItemValues3
		{
			get { return _itemValues3; }
			set
			{
				if (Equals(_itemValues3, value))
				{
					return;
				}

				_itemValues3 = value;
				OnPropertyChanged();
			}
		}

		public string DefaultValue
		{
			get { return _defaultValue; }
			set
			{
				if (string.Equals(_defaultValue, value, StringComparison.Ordinal))
				{
					return;
				}

				_defaultValue = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// OK only proceeds while Param.IsValid is true.
		/// </summary>
		public ValidatableObject<string> Param
		{
			get { return _param; }
			set
			{
				if (Equals(_param, value))
				{
					return;
				}

				_param = value;
				OnPropertyChanged();
			}
		}

		public bool IsSegmentedParameter
		{
			get { return _isSegmentedParameter; }
			private set
			{
				if (_isSegmentedParameter == value)
				{
					return;
				}

				_isSegmentedParameter = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Falls back to "default" when the setup's value is empty, converting a hex default to decimal first.
		/// The decimal value is split into four hex digits: the first two select the group and the
		/// last two the variable. For example, 2565 gives "0A05", so the group is "0A" and the
		/// variable is "05".
		/// </summary>
		private void prepare(System.Xml.XmlElement item)
		{
			// The group list must exist before the stored code can be matched against it.
			ItemValues = getGroups(dev);
			var attrib = item.GetAttribute(setupTag);
			// XmlElement.GetAttribute returns an empty string for a missing attribute, so the
			// empty check is the case that triggers the fallback.
			if (attrib == null || attrib == "")
			{
				attrib = item.GetAttribute("default");
				// The check is case-sensitive; Convert.ToInt32 with base 16 accepts the "0x"
				// prefix, so "0x0A05" becomes "2565".
				if(attrib.Contains("0x"))
				{
					attrib = Convert.ToInt32(attrib, 16).ToString();
				}
			}
			
			// A value that is not an integer selects the first group and then the first variable
			// of whatever list ItemValues1 holds.
			if (int.TryParse(attrib, out int value))
			{
				var hex = DecToHexString(value).Replace("0x","");
				// With more than four hex digits the split shifts: 70000 becomes "11170", giving
				// group "11" and variable "17".
				var groupCode = string.Join("", hex.Take(2));
				var variableCode = string.Join("", hex.Skip(2).Take(2));
				// Setting the group first matters: the setter rebuilds ItemValues1, which the next
				// line searches. If no group matches, the setter returns early, ItemValues1 keeps
				// its previous (initially empty) list, and the variable usually ends up null.
				SelectedItemValue = ItemValues.FirstOrDefault(x => x.Value == groupCode);
				SelectedItemValue1 = ItemValues1.FirstOrDefault(x => x.Value == variableCode);
				return;
			}
			SelectedItemValue = ItemValues.FirstOrDefault();
			SelectedItemValue1 = ItemValues1.FirstOrDefault();
		}
		private string DecToHexString(int value)
		{
            // X4 pads to at least four upper-case digits, for example 5 gives "0x0005".
            return "0x" + value.ToString("X4");
        }

		private modernFVC.ViewModels.ItemValue[] GetValuesFromSegment(System.Xml.XmlNode segment)
		{
			// Builds one entry per child node, taking Value from its integer "raw" attribute and
			// Text from its "value" attribute. int.Parse throws if raw is not an integer.
			var values = new List<modernFVC.ViewModels.ItemValue>();
			
			foreach (System.Xml.XmlNode value in segment.ChildNodes)
			{
				var raw = value.Attributes["raw"].Value;
				var text = value.Attributes["value"].Value;
				values.Add(new modernFVC.ViewModels.ItemValue() { Value = int.Parse(raw), Text = text });
			}

			return values.ToArray();
		}

		private int GetIndexFromLeft(System.Xml.XmlNode segment)
		{
			// Returns the index of the 'x' counted from the right end, so "000x" gives 0 and
			// "x000" gives 3; any other text gives 0.
			switch(segment.Attributes["position"].Value)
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

		private string GetNameFromSegment(System.Xml.XmlNode segment)
		{
			return segment.Attributes["position"].Value + " " + segment.Attributes["name"].Value;
		}

		private List<ItemValue1> _itemValues = new List<ItemValue1>();
		private ItemValue1 _selectedItemValue;

		private List<ItemValue1> _itemValues1 = new List<ItemValue1>();
		private ItemValue1 _selectedItemValue1;

		private ItemValue[] _itemValues2 = new ItemValue[0];
		private ItemValue _selectedItemValue2;

		private ItemValue[] _itemValues3 = new ItemValue[0];
		private ItemValue _selectedItemValue3;

		private string _range;
		private string _paramName;
		private string _paramDescription;
		private string _segmentName;
		private string _segmentName1;
		private string _segmentName2;
		private string _segmentName3;
		private string _defaultValue;
		private ValidatableObject<string> _param = new ValidatableObject<string>(true);
		private bool _isSegmentedParameter;
		private readonly Device dev;

		public SegmentedParamWindow1(Device dev, System.Xml.XmlElement item, string setupTag,
			Action refreshTable)
		{
			// dev must be set before prepare, because getGroups reads dev.settings.
			this.dev = dev;
			InitializeComponent();
			DataContext = this;

			this.item = item;
			this.setupTag = setupTag;
			this.refreshTable = refreshTable;

			prepare(item);

			if (item.SelectNodes("value") == null)
			{
				return;
			}

			// Shown as "number - name".
			ParamName = item.GetAttribute("number") + " - " + item.GetAttribute("name");
			ParamDescription = item.GetAttribute("description");
			DefaultValue = item.GetAttribute("default");
			if (string.IsNullOrEmpty(DefaultValue))
			{
				// Null rather than empty, so bindings see no default.
				DefaultValue = null;
			}

			// Handlers are attached after prepare, so the initial selection does not pass through
			// them.
			KeyDown += KeyDown_Event;

			Loaded += ParamWindow_Loaded;
		}

		private List<ItemValue1> getGroups(Device dev)
		{
			List<ItemValue1> result = new List<ItemValue1>();

			System.Xml.XmlNodeList groups = XmlConfigHelper.GetAllGroups(dev.settings);

			foreach (System.Xml.XmlNode group in groups)
			{
				string name = group.Attributes["name"].Value;
				// The group's code comes from its first child's number. A four-character number
				// gains a leading zero and keeps the part before the dot: "1.05" becomes "01.05"
				// and then "01".
				string number = group.FirstChild.Attributes["number"].Value;
				if (number.Length == 4)
				{
					number = "0" + number;
				}

				number = number.Split('.').First();
				// The match is case-sensitive; groups whose name lacks an upper-case F are left
				// out of the list.
				if (name.Contains("F"))
				{
					result.Add(new ItemValue1 { Value = number, Text = name, Group = group });
				}
			}
			return result;
		}

		private List<ItemValue1> getVariables(System.Xml.XmlNode group)
		{
			List<ItemValue1> result = new List<ItemValue1>();
			// Each child needs "name" and "number" attributes. The code is the part after the last
			// dot: "1.05" becomes "01.05" and then "05". A number without a dot is kept whole.
			foreach (System.Xml.XmlNode param in group)
			{
				string name = param.Attributes["name"].Value;
				string number = param.Attributes["number"].Value;
				if (number.Length == 4)
				{
					number = "0" + number;
				}

				number = number.Split('.').Last();
				result.Add(new ItemValue1() { Value = number, Text = name });
			}
			return result;
		}

		private void ParamWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// Set the focus on an interactive component when the window is loaded
			Dispatcher.Invoke(new Action(() => this.comboBox.Focus()));
		}

		private void KeyDown_Event(object sender, KeyEventArgs e)
		{
			// Only Enter is intercepted; other keys reach the focused control.
			if (e.Key != Key.Return) return;
			// Marked handled so the focused control does not also act on Enter.
			e.Handled = true;
			Ok_OnClick(sender, e);
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			refreshTable();
			Close();
		}

		public static Tuple<double, double> GetRange(System.Xml.XmlElement item)
		{
			// Parses text such as "lo-hi" into (min, max); any side that fails to parse is 0.
			string range = item.GetAttribute("range");

			// ignore if the range is hex values or uses ';'
			if (range.IndexOf("0x", StringComparison.OrdinalIgnoreCase) >= 0 || range.Contains(";"))
			{
				return new Tuple<double, double>(0, 0);
			}

			//Replace en-dash with regular '-'
			range = range.Replace('–', '-').Replace('—', '-');
			// We have erroneous ','s instead of '.'s in some param definitions
			// This fixes that.
			range = range.Replace(',', '.');

			// A leading minus produces an empty first element: "-10 - 20" splits into "", "10 ", "
			// 20", so lo becomes "-10 " and hi " 20". Text without a dash leaves both sides empty,
			// which gives (0, 0).
			var rangeArray = range.Split('-');
			string lo = "";
			string hi = "";
			if (rangeArray.Length == 2)
			{
				lo = rangeArray[0];
				hi = rangeArray[1];
			}
			else if (rangeArray.Length >= 3)
			{
				lo = "-" + rangeArray[1];
				hi = rangeArray[2];
			}

			lo = NumbersOnly(lo);
			hi = NumbersOnly(hi);

			// TryParse leaves the out value at 0 when parsing fails.
			double.TryParse(lo, NumberStyles.Any, CultureInfo.InvariantCulture, out var min);
			double.TryParse(hi, NumberStyles.Any, CultureInfo.InvariantCulture, out var max);

			return new Tuple<double, double>(min, max);
		}

		private static string NumbersOnly(string s)
		{
			if (string.IsNullOrWhiteSpace(s)) return s; // nothing to do
			// Keeps only the leading number, so "12.5 V" gives "12.5"; text with no leading number
			// is returned unchanged and later fails to parse.
			var match = Regex.Match(s.Trim(), @"^[+-]?\d+(\.\d+)?"); // leading sign + digits [+ decimals]
			return match.Success ? match.Value : s;                   // return the parsed prefix, or original if none
		}

		private Tuple<double, double> GetRangeByRegex(System.Xml.XmlElement item)
		{
			string pattern = @"(?<min>[+-]?""d{0,7}[.,]?""d{0,7})[-](?<max>""d{0,7}[.,]?""d{0,7})";

			Regex r = new Regex(pattern);
			string s = "(?<min>[+-]?\"d{0,7}[.,]?\"d{0,7})[-](?<max>\"d{0,7}[.,]?\"d{0,7})";
			Match m = r.Match(s);
			string lo = "";
			string hi = "";
			if (m.Success)
			{
				lo = m.Groups["min"]?.Value;
				hi = m.Groups["max"]?.Value;
			}

			double.TryParse(lo, NumberStyles.Any, CultureInfo.InvariantCulture, out var min);
			double.TryParse(hi, NumberStyles.Any, CultureInfo.InvariantCulture, out var max);

			return new Tuple<double, double>(min, max);
		}
		
		private void Ok_OnClick(object sender, RoutedEventArgs e)
		{
			// Both attributes are captured before SaveToConfig overwrites one of them, so a failed
			// device write can restore them. The table refresh and close run whether or not the
			// write succeeds. While Param is invalid or a code has no selection, OK does nothing
			// and the window stays open.
			if (Param.IsValid && SelectedItemValue != null && SelectedItemValue1 != null)
			{
				string attribVal = item.GetAttribute("read");
				string attribVal1 = item.GetAttribute("read1");
				// Save value to machine configuration XML in memory.
				SaveToConfig();
				// Send new value device.

				if (!ParamDeviceWrite.Send(dev, item, setupTag, XmlConfigHelper.IsTwoSetups(item),
					XmlConfigHelper.IsLinked(item)))
				{
					Configurator.DataFeeder.SetItemAttribute(item, "read", attribVal);
					Configurator.DataFeeder.SetItemAttribute(item, "read1", attribVal1);
				}

				// Close this ParamForm.
				refreshTable();
				Close();
			}
		}

		private void Default_OnClick(object sender, RoutedEventArgs e)
		{
			// Unlike prepare, there is no fallback when default is empty; the current selection
			// stays. int.Parse below throws on a default that is neither decimal nor "0x" hex.
			var defaultRaw = item.GetAttribute("default");
			if (string.IsNullOrEmpty(defaultRaw)) return;
			if (defaultRaw.Contains("0x"))
			{
				defaultRaw = Convert.ToInt32(defaultRaw, 16).ToString();
			}
			var hex = DecToHexString(int.Parse(defaultRaw)).Replace("0x", "");
			var groupCode = string.Join("", hex.Take(2));
			var variableCode = string.Join("", hex.Skip(2).Take(2));
			// If no group matches, the first group is taken, and its setter rebuilds ItemValues1
			// before the next line searches it. First() throws on an empty list.
			SelectedItemValue = ItemValues.FirstOrDefault(x => x.Value == groupCode) ?? ItemValues.First();
			SelectedItemValue1 = ItemValues1.FirstOrDefault(x => x.Value == variableCode) ?? ItemValues1.First();
		}

		private void Cancel_OnClick(object sender, RoutedEventArgs e)
		{
			// Close without saving value
			refreshTable();
			Close();
		}

		private void SaveToConfig()
		{
			// Inverse of prepare: group "0A" plus variable "05" parses as 0x0A05, which is stored
			// as "2565".
			var storedValue = System.Convert.ToInt32("0x" + SelectedItemValue.Value + SelectedItemValue1.Value, 16);
			Console.WriteLine(storedValue);
			// Only the in-memory attribute named by setupTag changes here; Ok_OnClick sends it to
			// the device.
			Configurator.DataFeeder.SetItemAttribute(item, setupTag, storedValue.ToString());
		}

		public static bool IsLinked(System.Xml.XmlElement item)
		{
			return XmlConfigHelper.IsLinked(item);
		}

		public static bool CheckSegmentedParameter(System.Xml.XmlElement item)
		{
			// Compares the lower-cased name of the first child node, so "Segment" also matches.
			// Throws if item has no children.
			return item.FirstChild.Name.ToLower() == "segment";
		}

		//Only allow numeric input
		private void TextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Checks the text as it would be after the keystroke; the input is rejected if that
			// text does not parse as a double in the invariant culture.
			var tb = sender as TextBox;
			var text = tb.Text.Insert(tb.SelectionStart, e.Text);
			text.Replace(',', '.');
			e.Handled = !double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out _);
		}

		public static int[] HexToDecArray(string hexString)
		{
			// Each hex character becomes one digit value, left-padded with zeros to four entries:
			// "0xA5" gives [0, 0, 10, 5]. Longer strings give more entries, and a non-hex
			// character makes Convert throw.
			hexString = hexString.Replace("0x", "");

			List<int> result = new List<int>();

			foreach (char c in hexString)
			{
				int d = Convert.ToInt16("0" + c.ToString(), 16);
				result.Add(d);
			}

			while (result.Count < 4)
				result.Insert(0, 0);

			return result.ToArray();
		}

		public static string DecArrayToHex(int[] decArray)
		{
			// Keeps only the last character of each two-digit hex form, so 10 becomes 'A' but 17
			// ("11") becomes '1'. [0, 0, 10, 5] gives "0x00A5".
			var s = string.Concat(decArray
				.Select(d => d.ToString("X2").Last()));
			return "0x" + s;
		}

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// The handler is copied before the null check, and CallerMemberName supplies the name
			// of the property whose setter called this.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
