/*
 * Lists the parameters whose read value for either setup differs from its default. ShowGroup walks
 * the group once and builds a display row for each differing parameter that is not marked hide or
 * owc. Each row holds both setups' values converted to text, and the method returns those same
 * elements in group order.
 */
using Configurator;
using modernFVC.Common;
using modernFVC.Pages;
using System.Collections.Generic;
using System.Xml;

namespace modernFVC.ViewModels
{
    public class ChangedParamsViewModel : ParamsViewModel
    {
        public ChangedParamsViewModel(Device dev, IOperations operations, XmlElement[] group = null) : base(dev, operations, group)
        {
            Title = "Измененные параметры";
        }
        /// <summary>
        /// group must not be null, because its Length is read first. An empty group adds no rows
        /// and returns an empty list.
        /// </summary>
        protected override List<XmlElement> ShowGroup(XmlElement[] group, IFilter writeFilter)
        {
            List<XmlElement> rsp = new List<XmlElement>();
            if (group.Length != 0)
            {
                foreach (XmlElement item in group)
                {
                    // A parameter qualifies when either setup differs. AreDifferent gives false
                    // for values that do not parse, so such items are left out.
                    if (AreDifferent(item, "read", "default") || AreDifferent(item, "read1", "default"))
                    {
                        
                            var data = new Data()
                            {
                                Number = DataFeeder.GetItemAttribute(item, "number"),
                                Name = DataFeeder.GetItemAttribute(item, "name"),
                                Setup1 = _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")),
                                Setup2 = _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read1")),
                                XmlElement = item,
                                IsDefault = !AreDifferent(item, "read", "default") && !AreDifferent(item, "read1", "default"),
                                Changable = DataFeeder.GetItemAttribute(item, "modify") != "НЕТ"                                
                            };
                            // Items with any hide or owc value are dropped even though they
                            // differ. The row built above is simply discarded for them.
                            if (item.GetAttribute("hide") == ""&& item.GetAttribute("owc") == "")
                            {
                                // When the modify text reads НЕТ, that marker is also written onto
                                // the element's own modify attribute.
                                if (!data.Changable)
                                    item.SetAttribute("modify", "НЕТ");
                                // Each row added here has a matching returned element, in the same
                                // order.
                                DataList.Add(data);
                                rsp.Add(item);
                               
                            }
                        
                      
                            
                    }
                }
            }
            return rsp;
        }

    }
}
