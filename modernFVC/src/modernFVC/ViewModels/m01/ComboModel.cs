/*
 * Presents an integer XML setting as a drop-down choice. The options come from the element's value
 * children, and the selected option is kept in step with the stored integer Value. Deserialize
 * maps the Value it reads back to a matching option. Serialize copies the chosen option's Value
 * before the base class writes it, so on save the selection decides what is stored, and on load
 * the XML decides what is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using modernFVC.Common;

namespace modernFVC.ViewModels.m01
{
    public class ComboModel : XmlProperty<int>, INotifyPropertyChanged
    {
        public ItemValue[] Items { get; }

        private ItemValue currentItemValue;

        public ItemValue SelectedItem
        {
            get { return currentItemValue; }
            set
            {
                // When Equals reports the new option equal to the current one, no change notice is
                // raised.
                if (Equals(currentItemValue, value)) return;

                currentItemValue = value;

                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public bool HasOptions => Items != null && Items.Length > 0;

        public ComboModel(XmlElement element, Func<int, XmlElement, string, XmlElement> serializer, Func<XmlElement, string, int> deserializer)
        {
            this.XmlElement = element;
            this.Serializer = serializer;
            this.Deserializer = deserializer;

            // A null element gives an empty Items array and an empty Title, which leaves
            // SelectedItem null and Value untouched.
            this.Items = GetItemValues1(element);
            this.Title = element?.GetAttribute("name") ?? "";

            this.SelectedItem = this.Items.FirstOrDefault();

            if (this.SelectedItem != null)
            {
                this.Value = this.SelectedItem.Value;
            }
        }

        public override void Deserialize(string attribute)
        {
            base.Deserialize(attribute);

            // If no option carries the Value just read, SelectedItem becomes null.
            this.SelectedItem = this.Items.FirstOrDefault(x => x.Value == this.Value);
        }

        public override void Serialize(string writeTag)
        {
            // With nothing selected, the first option's Value is written instead; with no options
            // at all, First throws InvalidOperationException.
            this.Value = this.SelectedItem?.Value ?? this.Items.First().Value;

            base.Serialize(writeTag);
        }

        public static ItemValue[] GetItemValues1(XmlElement item)
        {

            if (item == null) return new ItemValue[] { };

            XmlNodeList list = item.SelectNodes("value");

            List<ItemValue> options = new List<ItemValue>();
            for (int i = 0; i < list.Count; i++)
            {
                // Each value child gives its raw attribute as the integer and its value attribute
                // as the label. For example, raw="2" value="High" gives Value 2 and Text "High"; a
                // raw that is not an integer makes Int32.Parse throw FormatException.
                string valueString = ((XmlElement)list[i]).GetAttribute("raw");
                string labelString = ((XmlElement)list[i]).GetAttribute("value");
                options.Add(new ItemValue { Value = Int32.Parse(valueString), Text = labelString });
            }
            return options.ToArray();
        }
    }
}
