/*
 * Collects, across all given devices, the parameter items whose stored value for either setup is
 * reported different from its default. It shows them in a list grouped by a header. Each device's
 * settings are scanned group by group, and every child element becomes a ChangedData row holding
 * both setup values converted for display. Hidden items are skipped. The constructor builds the
 * list once and then wraps it in a grouped ListCollectionView.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Xml;
using Configurator;
using modernFVC.Common;

namespace modernFVC.ViewModels
{
    public class NewChangedParamsViewModel : BaseViewModel
    {
        private ObservableCollection<ChangedData> dataList = new ObservableCollection<ChangedData>();

        public ObservableCollection<ChangedData> DataList
        {
            get => dataList;
            set
            {
                if (Equals(dataList, value)) return;
                dataList = value;
                OnPropertyChanged(nameof(DataList));
            }
        }

        private ListCollectionView collection;

        public ListCollectionView Collection
        {
            get => collection;
            set
            {
                if (Equals(collection, value)) return;
                collection = value;
                OnPropertyChanged(nameof(Collection));
            }
        }
        
        private readonly List<Configurator.Device> devices;

        public NewChangedParamsViewModel(List<Device> devices) : base(null)
        {
            this.devices = devices;
            // A failure while scanning is only written to the console. Rows added before the
            // failure are still shown.
            try
            {
                UpdateGroupedParameters();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            Collection = new ListCollectionView(DataList);
            // Rows are grouped by ChangedData's GroupHeader property.
            Collection.GroupDescriptions.Add(new PropertyGroupDescription("GroupHeader"));
        }
        
        /// <summary>
        /// Only element children of each group are examined; text and comment nodes are ignored. A
        /// row is added when either read or read1 is reported different from default.
        /// </summary>
        private void UpdateGroupedParameters()
        {
            foreach (var device in devices)
            {
                foreach (var node in XmlConfigHelper.GetAllGroups(device.settings))
                {
                    foreach (var child in ((XmlElement)node).ChildNodes)
                    {
                        if (child is XmlElement item)
                        {
                            if (AreDifferent(item, "read", "default") || AreDifferent(item, "read1", "default"))
                            {
                                ChangedData data = new ChangedData(device.DevicetypeString, device.address)
                                {
                                    Number = DataFeeder.GetItemAttribute(item, "number"),
                                    Name = DataFeeder.GetItemAttribute(item, "name"),
                                    Setup1 = _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")),
                                    Setup2 = _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read1")),
                                    XmlElement = item,
                                    IsDefault = !AreDifferent(item, "read", "default") && !AreDifferent(item, "read1",
                                                    "default"),
                                    Changable = DataFeeder.GetItemAttribute(item, "modify") != "НЕТ"
                                };
                                // Items with a non-empty hide or owc attribute are left out of the
                                // list.
                                if (string.IsNullOrEmpty(item.GetAttribute("hide")) && 
                                    string.IsNullOrEmpty(item.GetAttribute("owc")))
                                {
                                    DataList.Add(data);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new list with the current rows, so changes to it do not affect DataList.
        /// </summary>
        public List<ChangedData> GetData()
        {
            return DataList.ToList();
        }
    }
}
