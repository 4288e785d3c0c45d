/*
 * Presents an int-valued XmlProperty as a choice list. The options come from the element's "value"
 * children: each "raw" attribute is parsed as the int and each "value" attribute is the display
 * text. The selection and Value are kept in step: loading picks the matching item, and saving
 * takes the value from the selected item.
 */
using modernFVC.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace modernFVC.ViewModels.m01
{
    public class ComboModel : XmlProperty<int>, INotifyPropertyChanged
    {
        public ItemValue[] Items { get; }

        ItemValue selectedItem;

        public ComboModel(XmlElement element, Func<int, XmlElement, string, XmlElement> serializer, Func<XmlElement, String, Int32> deserializer)
        {
            XmlElement = element;
            Serializer = serializer;
            Deserializer = deserializer;

            // Options are parsed before anything else; a missing or non-integer raw attribute
            // makes int.Parse throw, so construction fails.
            Items = GetItemValues1(element);
            Title = element.GetAttribute("name");

            // With no options, SelectedItem stays null and Value keeps the default 0.
            SelectedItem = Items.FirstOrDefault();
            if (SelectedItem != null)
                Value = SelectedItem.Value;
        }

        public ItemValue SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(selectedItem, value))
                    return;
                selectedItem = value;
                OnPropertyChanged(hd.SelectedItem);
            }
        }

        public override void Deserialize(String attribute)
        {
            base.Deserialize(attribute);
            // A loaded value with no matching option clears the selection, e.g. value 5 against
            // raws 1 and 2 gives null.
            SelectedItem = Items.FirstOrDefault(x => x.Value == Value);
        }

        public override void Serialize(String writeTag)
        {
            // A null selection falls back to the first option; First throws if the list is empty.
            Value = SelectedItem?.Value ?? Items.First().Value;
            base.Serialize(writeTag);
        }

        public static ItemValue[] GetItemValues1(XmlElement item)
        {
            var values = item.SelectNodes("value");
            var list = new List<ItemValue>();
            for (int i = 0; i < values.Count; i++)
            {
                var raw = ((XmlElement)(values[i])).GetAttribute("raw");
                var val = ((XmlElement)(values[i])).GetAttribute("value");
                list.Add(new ItemValue { Value = int.Parse(raw), Text = val });
            }

            return list.ToArray();
        }
    }
}
