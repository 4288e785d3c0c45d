/*
 * Lists only the parameters whose read or read1 value differs from the default. Each such element
 * in the group becomes a Data row in DataList and is also returned, unless it carries a hide or
 * owc attribute. Rows that cannot be changed are marked on the element itself.
 */
using Configurator;
using modernFVC.Common;
using modernFVC.Pages;
using System.Collections.Generic;
using System.Windows;
using System.Xml;

namespace modernFVC.ViewModels
{
    public class ChangedParamsViewModel : ParamsViewModel
    {
        public ChangedParamsViewModel(Device dev, IOperations operations, XmlElement[] group = null) : base(dev, operations, group, null)
        {
            Title = "Измененные параметры";
        }

        protected override List<XmlElement> ShowGroup(XmlElement[] group, IFilter writeFilter)
        {
            var items = new List<XmlElement>();

            // An empty group returns an empty list and adds nothing to DataList.
            if (group.Length != 0)
            {
                foreach (XmlElement el in group)
                {
                    // A parameter counts as changed if either of its two setup values differs from
                    // its default.
                    if (AreDifferent(el, "read", "default") || AreDifferent(el, "read1", "default"))
                    {
                        // Setup1 and Setup2 hold the read and read1 values passed through
                        // _ConvertToWorld; Changable is false only when modify reads exactly НЕТ.
                        var data = new Data
                        {
                            Number = DataFeeder.GetItemAttribute(el, "number"),
                            Name = DataFeeder.GetItemAttribute(el, "name"),
                            Setup1 = _ConvertToWorld(el, DataFeeder.GetItemAttribute(el, "read")),
                            Setup2 = _ConvertToWorld(el, DataFeeder.GetItemAttribute(el, "read1")),
                            XmlElement = el,
                            IsDefault = !AreDifferent(el, "read", "default") && !AreDifferent(el, "read1", "default"),
                            Changable = DataFeeder.GetItemAttribute(el, "modify") != "НЕТ",
                        };

                        // Elements with hide or owc pass the changed test but are left out of both
                        // DataList and the returned list.
                        if (string.IsNullOrEmpty(el.GetAttribute("hide")) && string.IsNullOrEmpty(el.GetAttribute("owc")))
                        {
                            if (!data.Changable)
                            {
                                // Writes the flag onto the element so that its own attribute
                                // matches the row, whatever GetItemAttribute returned.
                                el.SetAttribute("modify", "НЕТ");
                            }

                            // Each kept element goes into both DataList and the returned list.
                            DataList.Add(data);
                            items.Add(el);
                        }
                    }
                }
            }

            return items;
        }
    }
}
