/*
 * Gathers, across all given devices, every settings item whose setup 1 or setup 2 value differs
 * from its default. The rows are exposed both as a flat list and as a view grouped by each row's
 * GroupHeader. The constructor does all the gathering once, so later changes to the devices' XML
 * show up only in a new instance. SaveTo then writes one CSV and one XLSX report per device from
 * the gathered rows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Xml;
using FvcLcpLib;
using Configurator;
using modernFVC.Common;

namespace modernFVC.ViewModels
{
    public class NewChangedParamsViewModel : BaseViewModel
    {
        private ObservableCollection<ChangedData> _dataList = new ObservableCollection<ChangedData>();
        private ListCollectionView _collection;
        private List<Device> devices;

        public ObservableCollection<ChangedData> DataList
        {
            get => _dataList;
            set
            {
                if (Equals(_dataList, value))
                    return;
                _dataList = value;
                OnPropertyChanged();
            }
        }
        public ListCollectionView Collection
        {
            get => _collection;
            set
            {
                if (Equals(_collection, value))
                    return;
                _collection = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Any exception while gathering is printed to the console and swallowed, so the list may
        /// hold only the rows found before the failure; the grouped view is still created.
        /// </summary>
        public NewChangedParamsViewModel(List<Device> devices): base(null)
        {
            this.devices = devices;
            
            try
            {
                UpdateGroupedParameters();
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
            }
            // Groups by the GroupHeader property of each ChangedData row.
            Collection = new ListCollectionView(DataList);
            Collection.GroupDescriptions.Add(new PropertyGroupDescription("GroupHeader"));
            
        }
        /// <summary>
        /// Returns the paths of the created files, a CSV then an XLSX for each device. Rows without
        /// a Device are left out, and with no rows it creates nothing and returns an empty list.
        /// </summary>
        public List<string> SaveTo(string folder)
        {
            var created = new List<string>();
            var byDevice = DataList.Where(x => x.Device != null).GroupBy(x => x.Device);
            foreach (var group in byDevice)
            {
                var cfg = group.Key;
                // Each device's header is stamped with the current time and filled from that
                // device's own settings.
                var header = new ReportHeader
                {
                    Moment = System.DateTime.Now,
                    Address = cfg.address,
                    Model = cfg.DevicetypeString,
                    Firmware = ParamsReportSource.FindFirmware(cfg.settings),
                    Comment = cfg.Comment
                };

                var rows = group.Select(x => new ReportRow
                {
                    Number = x.Number,
                    Name = x.Name,
                    Setup1 = x.Setup1,
                    Setup2 = x.Setup2,
                    Default = DataFeeder.GetItemAttribute(x.XmlElement, "default"),
                    Description = DataFeeder.GetItemAttribute(x.XmlElement, "description"),
                }).ToList();

                foreach (var format in new[] { "csv", "xlsx" })
                {
                    var path = Path.Combine(folder, ParamsReport.FileName(header, format));
                    if (format == "csv") ParamsReport.WriteCsv(path, header, rows);
                    else ParamsReport.WriteXlsx(path, header, rows);
                    created.Add(path);
                }
            }
            return created;
        }
        /// <summary>
        /// Walks each device's groups and their child elements and skips non-element children such
        /// as comments. An item is kept when either setup value differs from the default and it
        /// carries neither a hide nor an owc attribute.
        /// </summary>
        private void UpdateGroupedParameters()
        {
            foreach (var device in devices)
            {
                var groups = XmlConfigHelper.GetAllGroups(device.settings);
                foreach (var node in groups)
                {
                    var el = node as XmlElement;
                    foreach (var child in el.ChildNodes)
                    {
                        if (child is XmlElement item)
                        {
                            if(AreDifferent(item, "read", "default") || AreDifferent(item, "read1", "default"))
                            {
                                // Setup1 and Setup2 are converted from the raw read and read1
                                // attributes through _ConvertToWorld.
                                var data = new ChangedData(device.DevicetypeString, device.address)
                                {
                                    Device = device,
                                    Number = DataFeeder.GetItemAttribute(item, "number"),
                                    Name = DataFeeder.GetItemAttribute(item, "name"),
                                    Setup1 = _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")),
                                    Setup2 = _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read1")),
                                    XmlElement = item,
                                    IsDefault = !AreDifferent(item, "read", "default") && !AreDifferent(item, "read1", "default"),
                                    Changable = DataFeeder.GetItemAttribute(item, "modify") != "НЕТ"
                                
                                };
                                // An absent attribute reads as an empty string, so only items with
                                // a non-empty hide or owc value are left out.
                                if(string.IsNullOrEmpty(item.GetAttribute("hide")) && string.IsNullOrEmpty(item.GetAttribute("owc")))
                                    DataList.Add(data);
                            }
                        }
                    }
                }
            } 
        }

        /// <summary>
        /// Returns a new list holding the same ChangedData objects, so adding to it or removing
        /// from it leaves DataList unchanged.
        /// </summary>
        public List<ChangedData> GetData()
        {
            return DataList.ToList();
        }
    }
}
