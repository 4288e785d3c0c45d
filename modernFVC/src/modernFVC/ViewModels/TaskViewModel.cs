/*
 * Shows reference-source parameters as lists of Source choices. Init finds each parameter's XML
 * element in the device settings and builds the choices from its value list. ReadData fills the
 * elements from the device for the chosen setup, deserializes them and marks the matching choice,
 * and WriteData goes the other way. Derived classes can replace the parameter numbers and the
 * value-to-choice mapping.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml;
using Configurator;
using modernFVC.Common;
using modernFVC.Views;
using modernFVC.Views.m01;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// Reference sources 1-3 (3-15, 3-16, 3-17): each parameter is shown as a list of sources with
    /// one selected, read from and written to the chosen setup through DataFeeder. The sources
    /// offered are the element's own value list; a device version can give its own list.
    /// </summary>
    public class TaskViewModel : BaseViewModel
    {
        protected Device cfg;
        /// <summary>
        /// Holds the value list of the last element Init processed, and the mapping methods use
        /// this one array for every task, so choice i of any task maps to items[i].Value.
        /// </summary>
        private ItemValue[] items = new ItemValue[0];

        public ObservableCollection<XmlPropertySource<int>> Tasks { get; } = new ObservableCollection<XmlPropertySource<int>>();

        public TaskViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            Title = "Задание";
        }

        public override void Init()
        {
            base.Init();
            Tasks.Clear();
            foreach (var number in TaskNumbers)
            {
                // Elements are found anywhere in the settings by their number attribute. A number
                // with no element is skipped, so Tasks can hold fewer than three entries.
                var item = cfg.settings.SelectSingleNode("//item[@number='" + number + "']") as XmlElement;
                if (item == null) continue;
                items = GetItemValues1(item);
                Tasks.Add(new XmlPropertySource<int>
                {
                    Title = DataFeeder.GetItemAttribute(item, "name"),
                    XmlElement = item,
                    Serializer = XmlSerializers.IntSerializer,
                    Deserializer = XmlSerializers.IntDeserializer,
                    Sources = InitSourceTypes(),
                });
            }
        }

        /// <summary>The reference-source parameters shown; a device version can name its own.</summary>
        protected virtual string[] TaskNumbers => new[] { "3-15", "3-16", "3-17" };

        protected virtual ObservableCollection<Source> InitSourceTypes()
        {
            return new ObservableCollection<Source>(items.Select(i => new Source { Title = i.Text }));
        }

        protected virtual ObservableCollection<Source> ValueToSource(int value, ObservableCollection<Source> sources)
        {
            for (int i = 0; i < sources.Count; i++)
                sources[i].IsSelected = items[i].Value == value;
            return sources;
        }

        protected virtual int SourceToValue(ObservableCollection<Source> sources)
        {
            var index = sources.IndexOf(sources.FirstOrDefault(x => x.IsSelected));
            // With nothing selected, IndexOf gives -1 and the value 0 is used.
            return index < 0 ? 0 : items[index].Value;
        }

        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            SetupNumber = setupNumber;
            // Setup 1 uses the "read" tag and any other setup uses "read1"; the same comparison
            // picks the setup in the feeder call.
            var tag = setupNumber == SetupN.Setup1 ? "read" : "read1";
            var feeder = cfg.OpenFeeder();
            if (feeder == null) return;
            try
            {
                // All elements are read in one call before any is deserialized, so a failed read
                // leaves every task's choices as they were.
                feeder.ReadXmlData(Tasks.Select(t => t.XmlElement).ToArray(), progress, setupNumber == SetupN.Setup1, token);
                foreach (var task in Tasks)
                {
                    task.Deserialize(tag);
                    task.ValueToSource(ValueToSource);
                }
            }
            catch (Exception ex)
            {
                MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                feeder.Uninit();
            }
        }

        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            SetupNumber = setupNumber;
            var tag = setupNumber == SetupN.Setup1 ? "read" : "read1";
            var feeder = cfg.OpenFeederEnableEeprom();
            if (feeder == null) return;
            try
            {
                if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder)) return;
                foreach (var task in Tasks)
                {
                    // Each selection is turned into a value and serialized under the setup's tag
                    // before the single write call sends all elements.
                    task.SourceToValue(SourceToValue);
                    task.Serialize(tag);
                }
                feeder.WriteXmlData(Tasks.Select(t => t.XmlElement).ToArray(), progress, setupNumber == SetupN.Setup1, token);
            }
            catch (Exception ex)
            {
                MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                feeder.Uninit();
            }
        }
    }
}
