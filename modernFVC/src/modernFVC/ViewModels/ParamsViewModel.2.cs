/*
 * Shows a device's parameters as Data rows in DataList, built from XmlElements in the device's
 * settings document, either for a given group or for every top-level item without an id.
 * _ShowParams rebuilds the rows and stores the displayed elements in listElements, which Read,
 * Write and the periodic UpdateTick then exchange with the device. Read and Write go through
 * IOperations, while UpdateTick polls through a DataFeeder under a mutex and redraws on the
 * dispatcher. Example mode starts when any group element has an "example" attribute: empty values
 * are filled from the selected device's settings, and reads also cover every item in that
 * document.
 */
using Configurator;
using FvcLcpLib.Common;
using modernFVC.Common;
using modernFVC.Pages;
using Jalmenex.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using modernFVC.Views;

namespace modernFVC.ViewModels
{
    public class ParamsViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound row collection; the setter notifies only when a different collection instance is
        /// assigned, while ShowItems clears and refills this same instance in place.
        /// </summary>
        public ObservableCollection<Data> DataList
        {
            get => dataList;
            set
            {
                if (Equals(dataList, value))
                {
                    return;
                }
                dataList = value;
                OnPropertyChanged(nameof(DataList));
            }
        }

        public System.Xml.XmlElement[] Group => group;

        public string Header => header;
        public IOperations Operations => operations;

        private ObservableCollection<Data> dataList = new ObservableCollection<Data>();

        /// <summary>
        /// Serializes UpdateTick passes so two device polls never overlap; a waiter gives up after
        /// UpdateTime.
        /// </summary>
        private Mutex locker = new Mutex();

        /// <summary>
        /// Elements currently shown as rows, in row order; rebuilt by every _ShowParams call and
        /// used as the read/write set by Read, Write and UpdateTick.
        /// </summary>
        private System.Xml.XmlElement[] listElements;

        /// <summary>
        /// Parameter numbers listed here are shown as not changeable, whatever their "modify"
        /// attribute says.
        /// </summary>
        private IFilter WriteFilter;

        private Device dev;

        private System.Xml.XmlElement[] group;

        private string header;

        private IOperations operations;

        /// <summary>
        /// Set only by ShowParams, so views built through the constructor alone start outside
        /// example mode.
        /// </summary>
        private bool isExample = false;

        public ParamsViewModel(Device dev, IOperations operations, System.Xml.XmlElement[] group = null, string header = null) :
            base(null)
        {
            this.operations = operations;
            Title = "Параметры";
            this.dev = dev;
            this.group = group;
            // The filter must exist before the first _ShowParams, because ShowGroup uses it to
            // compute Changable.
            WriteFilter = InitWriteFilter(dev.isMobile);
            _ShowParams(group, header);
            // The updater is not started here; ShowParams, Read and Write start it with this
            // interval.
            UpdateTime = TimeSpan.FromMilliseconds(1000);
        }

        /// <summary>
        /// Mobile devices get one more locked number than the others; both filters lock "0-11".
        /// </summary>
        IFilter InitWriteFilter(bool isMobile)
        {
            if (isMobile)
            {
                return new WriteFilter("0-50", "0-11");
            }
            return new WriteFilter("0-11");
        }

        /// <summary>
        /// Each time the view becomes visible, the rows are rebuilt from the current XML values so
        /// that edits made elsewhere show up.
        /// </summary>
        protected override void VisibleChanged(bool visible)
        {
            base.VisibleChanged(visible);
            if (visible)
            {
                _ShowParams(group, header);
            }
        }

        public override void Read()
        {
            // Hidden views skip reading entirely, and the updater is left as it was.
            if (Visible)
            {
                // Stops polling first so UpdateTick does not talk to the device during the manual
                // read.
                UpdaterStop();
                if (isExample)
                {
                    // Example mode reads from the main window's selected device settings, not
                    // dev.settings: it takes the item children of every root/item without an id,
                    // then appends the displayed elements.
                    System.Xml.XmlDocument devXml = (Application.Current.MainWindow as MainWindow).SelectedNode.Device.settings;
                    List<System.Xml.XmlElement> allElements = new List<System.Xml.XmlElement>();
                    System.Xml.XmlNodeList list = devXml.SelectNodes("root/item");
                    foreach (System.Xml.XmlElement node in list)
                    {
                        if (node.GetAttribute("id").Length != 0)
                        {
                            continue;
                        }
                        foreach (System.Xml.XmlElement item in node.SelectNodes("item"))
                        {
                            allElements.Add(item);
                        }
                    }
                    allElements.AddRange(listElements);
                    operations.Read(dev, allElements.ToArray());
                }
                else
                {
                    operations.Read(dev, listElements);
                }
                // Rebuilds the rows from the values just read before polling resumes.
                _ShowParams(group, header);
                MainWindow.ToggleGroupF3Visibility();
                UpdaterStart(UpdateTime);
            }
        }

        public override void Write()
        {
            if (Visible)
            {
                UpdaterStop();
                // Both branches write the displayed elements; example mode then re-reads through
                // Read, which also refreshes the rows and restarts the updater itself.
                if (isExample)
                {
                    operations.Write(dev, listElements);
                    Read();
                }
                else
                {
                    operations.Write(dev, listElements);
                }
                _ShowParams(group, header);
                UpdaterStart(UpdateTime);
            }
        }

        private List<System.Xml.XmlElement> UpdateOriginParameterIfNoErrors(System.Xml.XmlElement[] group)
        {
            MainWindow mW = Application.Current.MainWindow as MainWindow;
            System.Xml.XmlDocument devXml = mW.SelectedNode.Device.settings;
            List<System.Xml.XmlElement> originElements = new List<System.Xml.XmlElement>();
            foreach (System.Xml.XmlElement element in group)
            {
                System.Xml.XmlElement originElement = mW.GetElementByTags(devXml, element, "number", "regidx");
                if (!element.HasAttribute("error_read") && !element.HasAttribute("error_write"))
                {
                    if (element.HasAttribute("read_preset"))
                    {
                        originElement.SetAttribute("read", element.GetAttribute("read_preset"));
                    }
                    else
                    {
                        originElement.SetAttribute("read", element.GetAttribute("read"));
                    }
                }
                originElements.Add(originElement);
            }
            return originElements;
        }

        /// <summary>
        /// For each element, finds its counterpart in the selected device's settings, matched by
        /// the "number" and "regidx" tags, and copies that counterpart's "read" value only when the
        /// element's own "read" is empty or absent.
        /// </summary>
        private List<System.Xml.XmlElement> FetchParamsFromOriginIfNotEmpy(System.Xml.XmlElement[] group)
        {
            MainWindow mW = Application.Current.MainWindow as MainWindow;
            System.Xml.XmlDocument devXml = mW.SelectedNode.Device.settings;
            List<System.Xml.XmlElement> originElements = new List<System.Xml.XmlElement>();
            foreach (System.Xml.XmlElement element in group)
            {
                System.Xml.XmlElement originElement = mW.GetElementByTags(devXml, element, "number", "regidx");
                if (element.GetAttribute("read") == "")
                {
                    element.SetAttribute("read", originElement.GetAttribute("read"));
                }
                originElements.Add(originElement);
            }
            return originElements;
        }

        /// <summary>
        /// Public entry point for switching groups: it decides example mode, fills empty values,
        /// rebuilds the rows and restarts polling. A null group shows all items.
        /// </summary>
        public void ShowParams(System.Xml.XmlElement[] group, string header)
        {
            UpdaterStop();
            if (group != null)
            {
                // A single marked element is enough; for example, a group of three with one
                // "example" attribute switches example mode on.
                isExample = group.Any(x => x.HasAttribute("example"));
                if (isExample)
                    FetchParamsFromOriginIfNotEmpy(group);
            }
            else
            {
                isExample = false;
            }
            _ShowParams(group, header);

            UpdaterStart(UpdateTime);
        }

        /// <summary>
        /// Walks every root/item without an id. Only the first group clears DataList and the later
        /// ones append, so groups with 3 and 2 visible items give 5 rows and a 5-element array.
        /// </summary>
        public System.Xml.XmlElement[] ShowAllItems()
        {
            List<System.Xml.XmlElement> elements = new List<System.Xml.XmlElement>();
            System.Xml.XmlNodeList list = dev.settings.SelectNodes("root/item");
            bool firstEntry = false;
            foreach (System.Xml.XmlElement node in list)
            {
                if (node.GetAttribute("id").Length != 0)
                {
                    continue;
                }
                System.Xml.XmlNodeList sublist = node.SelectNodes("item");
                elements.AddRange(ShowItems(MainWindow.NodeToArray(sublist), WriteFilter, !firstEntry));
                firstEntry = true;
            }
            return elements.ToArray();
        }

        /// <summary>
        /// Stores the group and header used by later refreshes; a null or empty group falls back to
        /// showing all items.
        /// </summary>
        private void _ShowParams(System.Xml.XmlElement[] group, string header)
        {
            this.group = group;
            this.header = header;
            if (group != null && group.Length > 0)
            {
                listElements = ShowItems(this.group, WriteFilter).ToArray();
            }
            else
            {
                listElements = ShowAllItems();
            }
        }

        /// <summary>
        /// Clears the rows first unless told not to, then appends the group's visible rows.
        /// </summary>
        private List<System.Xml.XmlElement> ShowItems(System.Xml.XmlElement[] group, IFilter filter, bool needClear = true)
        {
            if (needClear) DataList.Clear();

            return ShowGroup(group, filter);
        }

        /// <summary>
        /// Builds one row per visible element and returns only the elements that actually got a
        /// row, so listElements stays aligned with DataList.
        /// </summary>
        protected virtual List<System.Xml.XmlElement> ShowGroup(System.Xml.XmlElement[] group, IFilter writeFilter)
        {
            List<System.Xml.XmlElement> triedElements = new List<System.Xml.XmlElement>();
            if (group.Length > 0)
            {
                foreach (System.Xml.XmlElement element in group)
                {
                    // A row is default when both setups equal "default". It is changeable only if
                    // "modify" is not "НЕТ", its number is not in the filter, and it has no
                    // "preset" attribute. It is two-setup unless "setups" is "1".
                    var item = new Data
                    {
                        Number = DataFeeder.GetItemAttribute(element, "number"),
                        Name = DataFeeder.GetItemAttribute(element, "name"),
                        Setup1 = _ConvertToWorld(element, DataFeeder.GetItemAttribute(element, "read")),
                        Setup2 = _ConvertToWorld(element, DataFeeder.GetItemAttribute(element, "read1")),
                        XmlElement = element,
                        IsDefault = !AreDifferent(element, "read", "default") && !AreDifferent(element, "read1", "default"),
                        Changable = (DataFeeder.GetItemAttribute(element, "modify") != "НЕТ") && writeFilter.CheckNotContain(element.GetAttribute("number")) && element.HasAttribute("preset") == false,
                        IsTwoSetups = DataFeeder.GetItemAttribute(element, "setups") != "1"
                    };

                    // On an FVC8_3 device that MainWindow.IsOnePhase reports as one-phase,
                    // parameters numbered "3." are left out altogether.
                    if (!(dev.DeviceType == DeviceType.FVC8_3 && item.Number.StartsWith("3.") && MainWindow.IsOnePhase(dev)))
                    {
                        // These two numbers skip _ConvertToWorld and show the raw setup values
                        // rounded to two decimals, with midpoints rounded away from zero and
                        // invariant formatting; for example, 1.125 is shown as "1.13".
                        if (element.GetAttribute("number") == "6-96" || element.GetAttribute("number") == "6-76")
                        {
                            item.Setup1 = Math.Round(element.GetRead0().ToDouble(), 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
                            item.Setup2 = Math.Round(element.GetRead1().ToDouble(), 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
                        }

                        // Elements with a non-empty "hide" or "owc" attribute get no row and are
                        // left out of listElements.
                        if (string.IsNullOrEmpty(element.GetAttribute("hide")) && string.IsNullOrEmpty(element.GetAttribute("owc")))
                        {
                            // Writes the read-only state back into the shared XML, so later passes
                            // see "modify" as "НЕТ" even without the filter; example elements
                            // marked "ДА" are spared.
                            if (!item.Changable && element.GetAttribute("example") != "ДА")
                            {
                                element.SetAttribute("modify", "НЕТ");
                            }
                            DataList.Add(item);
                            triedElements.Add(element);
                        }
                    }
                }
            }
            return triedElements;
        }

        System.Xml.XmlElement[] GetAllParameters()
        {
            List<System.Xml.XmlElement> outElements = new List<System.Xml.XmlElement>();
            if (dev.settings != null)
            {

                System.Xml.XmlNodeList list = dev.settings.SelectNodes("root/item");
                foreach (System.Xml.XmlElement node in list)
                {
                    if (!String.IsNullOrEmpty(node.GetAttribute("id")))
                    {
                        continue;
                    }
                    foreach (System.Xml.XmlElement item in node.SelectNodes("item"))
                    {
                        outElements.Add(item);
                    }
                }
            }
            return outElements.ToArray();
        }

        /// <summary>
        /// Polls the displayed values only for views whose header contains the given phrase,
        /// compared in lower case. A null header counts as success without any device access.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            if (header == null)
                return true;

            if (!header.ToLower().Contains("контролируемые параметры"))
                return false;

            // If another tick still holds the lock after UpdateTime, this tick returns false
            // without reading.
            if (!locker.WaitOne(UpdateTime))
                return false;

            bool success = false;
            Result<DataFeeder> r_df = dev.OpenFeeder();
            if (r_df.IsError)
            {
                // The mutex is released on every exit path below, including failure to open the
                // feeder.
                locker.ReleaseMutex();
                return success;
            }
            DataFeeder df = r_df.Data;
            if (df != null)
            {
                try
                {
                    // FVC8_3, FVC8_4 and FVC8_5 are read for one setup only; every other device
                    // type also gets a second pass.
                    var isTwoSetupDevice = dev.DeviceType switch
                    {
                        DeviceType.FVC8_3 or DeviceType.FVC8_4 or DeviceType.FVC8_5 => false,
                        _ => true,
                    };
                    // The boolean selects the first setup (true) or the second (false); for
                    // two-setup devices, success reflects only the second read.
                    success = df.ReadXmlData(listElements, null, true, token);
                    if (isTwoSetupDevice)
                    {
                        success = df.ReadXmlData(listElements, null, false, token);
                    }
                    // DataList is bound to the UI, so the rows are rebuilt on the dispatcher;
                    // Invoke is synchronous, so the feeder is not closed until the rows are
                    // redrawn.
                    Application.Current.Dispatcher.Invoke(
                        delegate
                        {
                            _ShowParams(group, header);
                            MainWindow.ToggleGroupF3Visibility();
                        });
                }
                catch (OperationCanceledException)
                {
                    df.Uninit();
                    locker.ReleaseMutex();
                    return false;
                }
                catch (Exception)
                {
                    df.Uninit();
                    locker.ReleaseMutex();
                    return false;
                }
                df.Uninit();
            }
            locker.ReleaseMutex();

            return success;
        }
    }
}
