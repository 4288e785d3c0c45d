/*
 * Builds a view model for one analog-output parameter group from a device's XML settings map:
 * either the main group or the expansion-board group, plus a formatted live value. Create is the
 * single construction path. It returns null when the group's mode parameter is absent. Otherwise
 * it wraps each parameter element it finds and leaves missing ones as null properties.
 * GetSettingsElements, Deserialize and Serialize walk the same five properties in one fixed order
 * and skip nulls, so callers only ever touch elements present in the map. RefreshActualValue turns
 * a tagged attribute of the actual-value element into display text, and each property setter
 * raises PropertyChanged only on a change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels.m01;
using System.Xml;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// Модель группы параметров аналогового выхода (6.00-6.04 или 6.10-6.14) с текущим значением.
    /// </summary>
    public class AnalogOutputM01 : INotifyPropertyChanged
    {
        private string title;
        private ComboModel mode;
        private ComboModel source;
        private XmlProperty<double> gain;
        private XmlProperty<double> offset;
        private XmlProperty<double> filter;
        /// <summary>
        /// Found by register address rather than by parameter number. When that address is absent
        /// from the map it stays null, and RefreshActualValue shows a fixed text instead of a
        /// value.
        /// </summary>
        private XmlElement actualValueEl;
        private string actualValue;

        /// <summary>Адрес текущего значения для группы 6.00.</summary>
        public const int MainValueAddress = 0x2114;
        /// <summary>Адрес текущего значения для группы 6.10.</summary>
        public const int ExpansionValueAddress = 0x2115;

        public string Title
        {
            get { return title; }
            // Setters compare before assigning, so bindings are notified only when the stored
            // value differs; every property below follows the same pattern.
            set { if (!object.Equals(title, value)) { title = value; OnPropertyChanged(nameof(Title)); } }
        }

        public ComboModel Mode
        {
            get { return mode; }
            set { if (!object.Equals(mode, value)) { mode = value; OnPropertyChanged(nameof(Mode)); } }
        }

        public ComboModel Source
        {
            get { return source; }
            set { if (!object.Equals(source, value)) { source = value; OnPropertyChanged(nameof(Source)); } }
        }

        public XmlProperty<double> Gain
        {
            get { return gain; }
            set { if (!object.Equals(gain, value)) { gain = value; OnPropertyChanged(nameof(Gain)); } }
        }

        public XmlProperty<double> Offset
        {
            get { return offset; }
            set { if (!object.Equals(offset, value)) { offset = value; OnPropertyChanged(nameof(Offset)); } }
        }

        public XmlProperty<double> Filter
        {
            get { return filter; }
            set { if (!object.Equals(filter, value)) { filter = value; OnPropertyChanged(nameof(Filter)); } }
        }

        /// <summary>XmlElement actual-значения в карте прибора (для отображения после чтения).</summary>
        public XmlElement ActualValueEl
        {
            get { return actualValueEl; }
            set { if (!object.Equals(actualValueEl, value)) { actualValueEl = value; OnPropertyChanged(nameof(ActualValueEl)); } }
        }

        /// <summary>Отформатированное текущее значение для UI.</summary>
        public string ActualValue
        {
            get { return actualValue; }
            // Uses an ordinal comparison, so any difference in characters counts as a change and
            // raises the notification.
            set { if (!string.Equals(actualValue, value, StringComparison.Ordinal)) { actualValue = value; OnPropertyChanged(nameof(ActualValue)); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Создаёт модель основного AO, если 6.00 есть в карте. Null — группа скрывается.</summary>
        public static AnalogOutputM01 CreateMain(Device cfg)
        {
            // Argument order matters: Create takes the mode, source, gain, offset and filter
            // numbers in exactly that order, followed by the value address.
            return Create(cfg, "Аналоговый выход", "6.00", "6.01", "6.02", "6.03", "6.04", MainValueAddress);
        }

        /// <summary>Создаёт модель AO платы расширения, если 6.10 есть в карте. Null — группа скрывается.</summary>
        public static AnalogOutputM01 CreateExpansion(Device cfg)
        {
            return Create(cfg, "Аналоговый выход платы расширения", "6.10", "6.11", "6.12", "6.13", "6.14", ExpansionValueAddress);
        }

        /// <summary>
        /// Only the mode parameter decides whether the group exists. If mode is present but another
        /// number is missing, that property stays null, and the other methods skip it.
        /// </summary>
        private static AnalogOutputM01 Create(Device cfg, string title, string mode, string source, string gain, string offset, string filter, int valueAddress)
        {
            // A null result tells the caller not to show the group at all.
            if (ParamLookup.ByNumber(cfg.settings, mode) == null)
                return null; // группы нет в карте прибора.
            return new AnalogOutputM01
            {
                Title = title,
                Mode = Combo(cfg, mode),
                Source = Combo(cfg, source),
                Gain = Number(cfg, gain),
                Offset = Number(cfg, offset),
                Filter = Number(cfg, filter),
                ActualValueEl = ParamLookup.ByAddress(cfg.settings, valueAddress)
            };
        }

        private static ComboModel Combo(Device cfg, string number)
        {
            XmlElement el = ParamLookup.ByNumber(cfg.settings, number);
            // Mode and source values go through the integer serializer pair.
            return el == null ? null : new ComboModel(el, XmlSerializers.IntSerializer, XmlSerializers.IntDeserializer);
        }

        private static XmlProperty<double> Number(Device cfg, string number)
        {
            XmlElement el = ParamLookup.ByNumber(cfg.settings, number);
            // Gain, offset and filter go through the double serializer pair. The title falls back
            // to an empty string when the name attribute yields null.
            return el == null
                ? null
                : new XmlProperty<double> { XmlElement = el, Title = el?.GetAttribute("name") ?? "", Serializer = XmlSerializers.DoubleSerializer, Deserializer = XmlSerializers.DoubleDeserializer };
        }

        /// <summary>XmlElement элементы, которые реально присутствуют в карте прибора.</summary>
        public List<XmlElement> GetSettingsElements()
        {
            // Keeps the order mode, source, gain, offset, filter, which Deserialize and Serialize
            // also use. A group with only mode present yields a one-element list.
            var result = new List<XmlElement>();
            if (Mode != null) result.Add(Mode.XmlElement);
            if (Source != null) result.Add(Source.XmlElement);
            if (Gain != null) result.Add(Gain.XmlElement);
            if (Offset != null) result.Add(Offset.XmlElement);
            if (Filter != null) result.Add(Filter.XmlElement);
            return result;
        }

        /// <summary>Загрузить значения параметров из указанного тега.</summary>
        public void Deserialize(string tag)
        {
            // The tag names the XML attribute each parameter loads from, so one element can hold
            // separate value sets under different tags.
            if (Mode != null) Mode.Deserialize(tag);
            if (Source != null) Source.Deserialize(tag);
            if (Gain != null) Gain.Deserialize(tag);
            if (Offset != null) Offset.Deserialize(tag);
            if (Filter != null) Filter.Deserialize(tag);
        }

        /// <summary>Записать UI-модель обратно в XmlElement под указанный тег.</summary>
        public void Serialize(string tag)
        {
            // Writes each present property's UI value into the attribute named by the tag; nothing
            // is sent to the device here.
            if (Mode != null) Mode.Serialize(tag);
            if (Source != null) Source.Serialize(tag);
            if (Gain != null) Gain.Serialize(tag);
            if (Offset != null) Offset.Serialize(tag);
            if (Filter != null) Filter.Serialize(tag);
        }

        /// <summary>
        /// Обновляет отображаемое "актуальное значение" из XmlElement-атрибута.
        /// </summary>
        public void RefreshActualValue(string tag)
        {
            // There are three fallbacks before formatting: no element, an empty attribute, or text
            // that does not parse as a number, which is shown as it stands.
            if (ActualValueEl == null)
            {
                ActualValue = "нет в карте прибора";
                return;
            }
            string text = ActualValueEl.GetAttribute(tag);
            if (string.IsNullOrEmpty(text))
            {
                ActualValue = "не прочитано";
                return;
            }
            // Commas become dots so both decimal separators parse under the invariant culture; for
            // example, "12,5" parses as 12.5.
            if (!double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                ActualValue = text;
                return;
            }
            // Shows at most two decimals in the user's culture. For example, 3.14159 becomes
            // "3.14", 12.5 becomes "12.5" and 5 becomes "5".
            ActualValue = value.ToString("0.##", CultureInfo.CurrentCulture);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Raises PropertyChanged only when at least one handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
