/*
 * Edits a single parameter held as an XML element, in one of two modes chosen in the constructor.
 * If the element yields item values, the window shows a combo of named values. Otherwise it shows
 * a text box whose Param is checked by a step rule and, when the range has distinct bounds, by
 * minimum and maximum rules. OK validates, writes the new value into the element's attributes
 * through SaveToConfig, then sends the element via ParamDeviceWrite.Send, putting back the old
 * read and read1 attributes when the send fails. OK, Cancel and the close button each call
 * refreshTable before closing.
 */
using Configurator;
using FvcLcpLib.Common;
using modernFVC.Common;
using modernFVC.ViewModels;
using Updater;
using mcfvc.Models.Validation;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml;

namespace modernFVC.Views
{
    /// <summary>
    /// Interaction logic for ParamWindow.xaml
    /// </summary>
    public partial class ParamWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The selected named value in enum mode, read by SaveToConfig; like the other bound
        /// properties below, the setter raises no PropertyChanged when the same value is assigned
        /// again.
        /// </summary>
        public ItemValue SelectedItemValue
        {
            get { return selectedItemValue; }
            set
            {
                if (Equals(selectedItemValue, value))
                {
                    return;
                }

                selectedItemValue = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedItemValue)));
            }
        }

        /// <summary>
        /// Stays null unless the constructor finds two distinct bounds, and then holds the
        /// element's raw range text.
        /// </summary>
        public string Range
        {
            get => range;
            set
            {
                if (string.Equals(range, value, StringComparison.Ordinal))
                {
                    return;
                }

                range = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Range)));
            }
        }

        public string ParamName
        {
            get => paramName;
            set
            {
                if (string.Equals(paramName, value, StringComparison.Ordinal))
                {
                    return;
                }

                paramName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ParamName)));
            }
        }

        public string ParamDescription
        {
            get => paramDescription;
            set
            {
                if (string.Equals(paramDescription, value, StringComparison.Ordinal))
                {
                    return;
                }

                paramDescription = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ParamDescription)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// Null in numeric mode, because the constructor clears an empty array; ParamWindow_Loaded
        /// uses this to pick the text box over the combo.
        /// </summary>
        public ItemValue[] ItemValues
        {
            get => itemValues;
            set
            {
                if (Equals(itemValues, value))
                {
                    return;
                }

                itemValues = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ItemValues)));
            }
        }

        /// <summary>
        /// Null rather than empty when the element has no default text.
        /// </summary>
        public string DefaultValue
        {
            get => defaultValue;
            set
            {
                if (string.Equals(defaultValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                defaultValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DefaultValue)));
            }
        }

        public ValidatableObject<string> Param
        {
            get => param;
            set
            {
                if(Equals(param, value))
                {
                    return;
                }

                param = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Param)));
            }
        }

        private ValidatableObject<string> param = new ValidatableObject<string>( true );

        /// <summary>
        /// DataContext and the private fields are set first, because the property sets below raise
        /// PropertyChanged and later handlers read item, setupTag and dev.
        /// </summary>
        public ParamWindow(XmlElement item, string setupTag, Action refreshTable, Device dev = null)
        {
            InitializeComponent();
            DataContext = this;
            this.item = item;
            this.setupTag = setupTag;
            this.refreshTable = refreshTable;
            this.dev = dev;

            if (item.SelectNodes("value") == null)
            {
                return;
            }

            ItemValues = BaseViewModel.GetItemValues1(item);

            // No item values means numeric mode: the text starts from the attribute named by
            // setupTag, the value for the setup being edited.
            if (ItemValues.Length == 0)
            {
                ItemValues = null;
                Param.Value = item.GetAttribute(setupTag);

                // Passing dev lets a range bound that names another parameter be read from the
                // device settings (see GetRange).
                var range = GetRange(item, dev);

                NumberStyles style = NumberStyles.Any;
                IFormatProvider provider = CultureInfo.InvariantCulture;

                // When "mul" is missing or unreadable, mul stays 0, so MulValidationRule takes its
                // non-integer branch and accepts any number.
                double.TryParse(item.GetAttribute( "mul" ), style, provider, out double mul);

                Param.Validations.Add(new MulValidationRule(mul)
                {
                    ValidationMessage = "Некорректное значение",
                });

                // Bounds within 0.001 of each other count as no range: no range text is shown and
                // no bound rules are added.
                if (Math.Abs(range.Item1 - range.Item2) > 0.001)
                {
                    Range = $"Диапазон: {item.GetAttribute("range")}";

                    // true marks the minimum rule (value >= bound); the false rule below checks
                    // value <= bound, so both bounds are inclusive.
                    Param.Validations.Add(new RangeValidationRule(range.Item1, true)
                    {
                        ValidationMessage = string.Format("Значение не должно быть меньше {0}", range.Item1),
                    });

                    Param.Validations.Add(new RangeValidationRule(range.Item2, false)
                    {
                        ValidationMessage = string.Format("Значение не должно быть больше {0}", range.Item2),
                    });
                }
            }
            else
            {
                // Enum mode: the current value preselects the matching item. Text that is not an
                // integer parses as 0, so an item with value 0 is picked if there is one, and
                // nothing otherwise.
                isEnum = true;

                var readData = item.GetAttribute(setupTag);

                if (!string.IsNullOrEmpty(readData))
                {
                    int.TryParse(readData, out int writeInt);
                    SelectedItemValue = ItemValues?.FirstOrDefault(x => x.Value == writeInt);
                }
            }

            ParamName = item.GetAttribute("number") + " - " + item.GetAttribute("name");
            ParamDescription = item.GetAttribute("description");

            DefaultValue = item.GetAttribute("default");

            if(string.IsNullOrEmpty(DefaultValue))
            {
                DefaultValue = null;
            }

            // Enter anywhere in the window acts as OK.
            KeyDown += KeyDown_Event;
            Loaded += ParamWindow_Loaded;
        }

        /// <summary>
        /// Focuses the editor once the window is shown; in numeric mode the caret goes after the
        /// existing text so typing appends to it.
        /// </summary>
        private void ParamWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                if(ItemValues == null || ItemValues.Length == 0)
                {
                    textBox.Focus();
                    textBox.CaretIndex = textBox.Text.Length;
                    return;
                }

                comboBox.Focus();
            });
        }

        /// <summary>
        /// Marking Enter handled keeps the focused control from also processing it.
        /// </summary>
        private void KeyDown_Event(object sender, KeyEventArgs e)
        {
            if(e.Key != Key.Return)
            {
                return;
            }

            e.Handled = true;
            Ok_OnClick(sender, e);
        }

        private XmlElement item = null;

        private string setupTag = null;

        private Action refreshTable = null;

        private Configurator.Device dev = null;

        private ItemValue selectedItemValue;

        private string range;

        private string paramName = string.Empty;

        private string paramDescription;

        private ItemValue[] itemValues;

        private string defaultValue;

        /// <summary>
        /// Set only by the constructor; Default_OnClick and SaveToConfig use it to choose between
        /// the combo selection and Param.
        /// </summary>
        private bool isEnum = false;

        /// <summary>
        /// Closes without saving anything; the table is still refreshed.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            refreshTable.Invoke();
            Close();
        }

        /// <summary>
        /// Parses the element's range text into (min, max) via ParamRange.Parse. With a device and
        /// settings it also supplies a lookup that returns the "read" attribute of another
        /// parameter by number. The lookup tries the number as given and then with leading zeros
        /// removed, e.g. "007" and then "7", and any exception in it yields null. Without a device
        /// or settings the lookup passed is null.
        /// </summary>
        public static Tuple<double, double> GetRange(XmlElement item, Device dev = null)
        {
            Func<string, string> getParamRead = null;
            if (dev != null && dev.settings != null)
            {
                getParamRead = (number) =>
                {
                    try
                    {
                        var param = XmlConfigHelper.GetParam(dev.settings, number, 0)
                            ?? XmlConfigHelper.GetParam(dev.settings, number.TrimStart('0'), 0);
                        return param?.GetAttribute("read");
                    }
                    catch
                    {
                        return null;
                    }
                };
            }

            return ParamRange.Parse(item.GetAttribute("range"), getParamRead);
        }

        /// <summary>
        /// The order matters. Validation comes first, then the old read and read1 are captured
        /// before SaveToConfig overwrites them. Only then is the element sent, so a failed send can
        /// put those two attributes back. The window closes whether or not the send succeeded.
        /// </summary>
        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            if(!Param.Validate())
            {
                return;
            }

            string declaredRead = item.GetAttribute("read");
            string declaredRead1 = item.GetAttribute("read1");

            // Saving before the send is needed because Send writes the element with its current
            // attributes, not the text in the editor.
            SaveToConfig();

            if (!WriteToDevice())
            {
                DataFeeder.SetItemAttribute(item, "read", declaredRead);
                DataFeeder.SetItemAttribute(item, "read1", declaredRead1);
            }
            refreshTable.Invoke();
            Close();
        }

        private bool WriteToDevice()
        {
            return ParamDeviceWrite.Send(dev, item, setupTag,
                XmlConfigHelper.IsTwoSetups(item), IsLinked(item));
        }

        /// <summary>
        /// Only fills the editor with the element's default; nothing is saved until OK. In enum
        /// mode a non-integer default parses as 0, as in the constructor.
        /// </summary>
        private void Default_OnClick(object sender, RoutedEventArgs e)
        {
            string def = item.GetAttribute("default");

            if (string.IsNullOrEmpty(def))
            {
                return;
            }

            if (isEnum)
            {
                if (ItemValues != null && ItemValues.Length > 0)
                {
                    int.TryParse(def, out int defInt);
                    SelectedItemValue = ItemValues?.FirstOrDefault(x => x.Value == defInt);
                }
            }
            else
            {
                Param.Value = def;
            }
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            refreshTable.Invoke();
            Close();
        }

        /// <summary>
        /// Writes the edited value into the element. A single-setup element, or a two-setup element
        /// whose setups are linked, gets "read"; in the linked two-setup case it also gets "read1",
        /// so both setups match. An unlinked two-setup element gets only the attribute named by
        /// setupTag. No selection or empty text leaves the element unchanged, and
        /// ToggleGroupF3Visibility runs on every path.
        /// </summary>
        private void SaveToConfig()
        {
            if (isEnum)
            {
                if (SelectedItemValue != null)
                {
                    if (!XmlConfigHelper.IsTwoSetups(item) || IsLinked(item))
                    {
                        DataFeeder.SetItemAttribute(item, "read", SelectedItemValue.Value.ToString());
                        if (XmlConfigHelper.IsTwoSetups(item))
                        {
                            DataFeeder.SetItemAttribute(item, "read1", SelectedItemValue.Value.ToString());
                        }
                    }
                    else
                    {
                        DataFeeder.SetItemAttribute(item, setupTag, SelectedItemValue.Value.ToString());
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(Param.Value))
                {
                    // The number is rounded to the element's step before storing, e.g. text "2.3"
                    // with mul "0.5" is stored as "2.5".
                    var value = ConvertExtension.ToDouble(Param.Value);
                    var mul = ConvertExtension.ToDouble(item.GetAttribute("mul"));
                    var newVal = ToStringWithRound(value, mul);
                    if (!XmlConfigHelper.IsTwoSetups(item) || IsLinked(item))
                    {
                        DataFeeder.SetItemAttribute(item, "read", newVal);
                        if(XmlConfigHelper.IsTwoSetups(item))
                        {
                            DataFeeder.SetItemAttribute(item, "read1", newVal);
                        }
                    }
                    else
                    {
                        DataFeeder.SetItemAttribute(item, setupTag, newVal);
                    }
                }
            }
            MainWindow.ToggleGroupF3Visibility();
        }

        /// <summary>
        /// The value is rounded to a whole number of steps (mul) and shown with the step's
        /// decimals: for mul 0.5, 2.3 becomes "2.5"; for mul 0.01, 3.14159 becomes "3.14". Midpoints
        /// round away from zero. Without a step (mul 0) the value is kept as it is.
        /// </summary>
        public static string ToStringWithRound(double value, double mul)
        {
            // A negative step is treated like zero: the value is kept unrounded, in invariant
            // format.
            if (mul <= 0) return value.ToString(CultureInfo.InvariantCulture);
            // The decimals come from the step's own text: "0.##########" drops trailing zeros and
            // keeps up to ten places, so mul 0.25 gives "0.25" and n = 2, while mul 2 gives "2"
            // and n = 0.
            var step = mul.ToString("0.##########", CultureInfo.InvariantCulture);
            var n = step.Contains('.') ? step.Length - step.IndexOf('.') - 1 : 0;
            // Rounding to n places after multiplying removes float noise: 0.3 with mul 0.1 gives 3
            // steps, and 3 * 0.1 is 0.30000000000000004, which becomes 0.3 and prints as "0.3".
            value = Math.Round(Math.Round(value / mul, MidpointRounding.AwayFromZero) * mul, n, MidpointRounding.AwayFromZero);
            return value.ToString("F" + n, CultureInfo.InvariantCulture);
        }

        public static bool IsLinked(XmlElement item)
        {
            return XmlConfigHelper.IsLinked(item);
        }

        /// <summary>
        /// Judges the text as it would read after this keystroke, with the typed text replacing any
        /// selection. Empty text, a lone minus and a lone point pass so that a number can be
        /// started. Anything else passes only if it parses as an invariant-culture number;
        /// otherwise the keystroke is dropped.
        /// </summary>
        private void TextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var box = (TextBox)sender;
            string text = box.Text.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, e.Text);
            double parsed;

            // Only the partial-entry checks see commas as points; the parse at the end gets the
            // text with its commas.
            var value = text.Replace(',', '.');
            if (value == "" || value == "-")
            {
                e.Handled = false;
                return;
            }

            if (value == "." || value == ",")
            {
                e.Handled = false;
                return;
            }

            e.Handled = !double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out parsed);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    /// <summary>
    /// Checks the text against the step. With mul 1 or more it must be an integer with no point or
    /// comma, so "5" passes and "5.0" fails. With a smaller step any invariant-culture number
    /// passes, and empty or null text fails in both cases.
    /// </summary>
    public class MulValidationRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public double Mul { get; set; }

        public MulValidationRule(double mul)
        {
            Mul = mul;
        }

        public bool Check(string value)
        {
            string text = "";
            if (!string.IsNullOrEmpty(value))
            {
                text = value;
            }

            NumberStyles style = NumberStyles.Any;
            IFormatProvider provider = CultureInfo.InvariantCulture;

            if (Mul >= 1)
            {
                bool hasPoint = text.Contains('.') || text.Contains(',');
                bool isInt = int.TryParse(text, style, provider, out int parsedInt);
                return !hasPoint && isInt;
            }
            else
            {
                return double.TryParse(text, style, provider, out double parsedDouble);
            }
        }
    }

    public class RangeValidationRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public double RangeValue { get; set; }

        public bool IsMin { get; set; }

        public RangeValidationRule(double rangeValue, bool isMin)
        {
            RangeValue = rangeValue;
            IsMin = isMin;
        }

        public bool Check(string value)
        {
            var val = ConvertExtension.ToDouble(value);
            if(IsMin)
            {
                return val >= RangeValue;                
            }
            return val <= RangeValue;
        }
    }

    /// <summary>
    /// CheckNotContain is true when value matches none of Numbers exactly; with no numbers given it
    /// is true for any value.
    /// </summary>
    class SingleSetupFilter : IFilter
    {
        public string[] Numbers { get; private set; }

        public SingleSetupFilter(params string[] numbers)
        {
            Numbers = numbers;
        }

        public bool CheckNotContain(string value)
        {
            return !Numbers.Contains(value);
        }
    }
}
