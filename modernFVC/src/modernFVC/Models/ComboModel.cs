/*
 * Models a combo-box setting read from an XML element, whose child "value" elements become
 * selectable items, each pairing an integer with display text. The selected item and the inherited
 * integer Value are kept in step. Deserialize picks the item matching the value it read, and
 * Serialize copies the selection back into Value before the base class writes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using modernFVC.ViewModels;

namespace modernFVC.Models
{
    public class ComboModel : XmlProperty<int>, INotifyPropertyChanged
    {
        public ItemValue[] Items { get; }

        private ItemValue _selectedItem;

        public ItemValue SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Assigning the same item again skips the change notification.
                if (Equals(_selectedItem, value)) return;
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public ComboModel(XmlElement element,
            Func<int, XmlElement, string, XmlElement> serializer,
            Func<XmlElement, string, int> deserializer)
        {
            XmlElement = element;
            Serializer = serializer;
            Deserializer = deserializer;

            // Items are parsed before the selection is set. A new model then starts on the first
            // option, with Value matching it. With no "value" children, both stay at their
            // defaults.
            Items = GetItemValues1(element);

            Title = element.GetAttribute("name");
            SelectedItem = Items.FirstOrDefault();
            if (SelectedItem != null)
            {
                Value = SelectedItem.Value;
            }
        }

        public override void Deserialize(string attribute)
        {
            base.Deserialize(attribute);
            // SelectedItem becomes null when the read Value matches no item.
            SelectedItem = Items.FirstOrDefault(x => x.Value == Value);
        }

        public override void Serialize(string writeTag)
        {
            // Falls back to the first item's value when nothing is selected. With an empty Items
            // array, First throws InvalidOperationException.
            Value = SelectedItem?.Value ?? Items.First().Value;
            base.Serialize(writeTag);
        }

        public static ItemValue[] GetItemValues1(XmlElement item)
        {
            var valueNodes = item.SelectNodes("value");
            var lst = new List<ItemValue>();
            for (var i = 0; i < valueNodes.Count; i++)
            {
                // raw must parse as an int or int.Parse throws. For example, raw="3" value="High"
                // gives Value 3 and Text "High".
                var raw = ((XmlElement) valueNodes[i]).GetAttribute("raw");
                var value = ((XmlElement) valueNodes[i]).GetAttribute("value");
                lst.Add(new ItemValue()
                {
                    Value = int.Parse(raw),
                    Text = value
                });
            }

            int index = 0;
            ItemValue[] items = new ItemValue[lst.Count];
            foreach (ItemValue itemValue in lst)
            {
                items[index] = itemValue;
                ++index;
            }

            return items;
        }
    }
}
